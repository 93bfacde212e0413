// Stand-in for NGUI's UIInput: a text field whose label shows what was typed; runs onChange when the text changes and onSubmit on Submit (NGUI calls it on Enter).
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	// The input whose onChange or onSubmit delegates are running.
	public static UIInput current;

	// The label showing the text; its text when the input first needs it is the hint shown while the input is empty.
	public UILabel label;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	string mValue = "";
	string mDefaultText;
	bool mInit;

	void Init()
	{
		if (mInit) return;
		mInit = true;
		mDefaultText = label != null ? label.text : "";
	}

	public string value
	{
		get { return mValue; }
		set
		{
			Init();
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			UpdateLabel();
			UIInput before = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = before;
			}
		}
	}

	void UpdateLabel()
	{
		if (label != null) label.text = mValue.Length > 0 ? mValue : mDefaultText;
	}

	// What Enter does: runs onSubmit, when the input is active and no input's delegates are already running.
	public void Submit()
	{
		if (!enabled || !gameObject.activeInHierarchy || current != null) return;
		current = this;
		try
		{
			EventDelegate.Execute(onSubmit);
		}
		finally
		{
			current = null;
		}
	}
}
