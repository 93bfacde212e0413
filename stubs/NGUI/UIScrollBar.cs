// Stand-in for NGUI's UIScrollBar: a slider whose thumb also has a size (the visible part of the content, 0 to 1).
using UnityEngine;

public class UIScrollBar : UISlider
{
	float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
