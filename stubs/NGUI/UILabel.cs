// Stand-in for NGUI's UILabel: a widget holding its text, font and effect colour.
using UnityEngine;

public class UILabel : UIWidget
{
	string mText = "";

	public UIFont bitmapFont;
	public Color effectColor = new Color(0f, 0f, 0f, 1f);

	// Null is kept as an empty text, as NGUI does.
	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
