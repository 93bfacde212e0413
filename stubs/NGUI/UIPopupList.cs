// Stand-in for NGUI's UIPopupList: a list of items and the chosen one; choosing another runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	// The popup list whose onChange delegates are running.
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mSelectedItem;
	bool mExecuting;

	public void AddItem(string text)
	{
		items.Add(text);
	}

	// Setting a different item (not null) runs onChange.
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (mSelectedItem == null || mExecuting) return;
			mExecuting = true;
			UIPopupList before = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = before;
				mExecuting = false;
			}
		}
	}
}
