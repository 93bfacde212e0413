// Stand-in for NGUI's UIWidget: the base of labels and sprites; holds colour, alpha and size (nothing is drawn).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;
	int mWidth = 100;
	int mHeight = 100;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	// The alpha of the widget's own colour.
	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	// Width and height in the widget's own space.
	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}
}
