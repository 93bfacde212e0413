// Stand-in for NGUI's UIButton: runs its onClick delegates when it receives OnClick while enabled; keeps its state colours and tints the widget on its object.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	// The button whose onClick delegates are running.
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public Color hover;
	public Color pressed;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	Color mDefaultColor = Color.white;
	bool mInitDone;

	// Until set, the default colour is the colour the widget had when first asked.
	void OnInit()
	{
		if (mInitDone) return;
		mInitDone = true;
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) mDefaultColor = w.color;
	}

	public Color defaultColor
	{
		get { OnInit(); return mDefaultColor; }
		set { OnInit(); mDefaultColor = value; UpdateColor(true); }
	}

	// Enabled when the component is enabled and its collider (if it has one) is enabled; setting it switches the
	// collider, or the component when there is no collider, and shows the matching colour.
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
			UpdateColor(true);
		}
	}

	// Gives the widget on this object the default colour, or the disabled colour when the button is disabled.
	public void UpdateColor(bool instant)
	{
		OnInit();
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = isEnabled ? mDefaultColor : disabledColor;
	}

	void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}
