// Stand-in for NGUI's UITextList: keeps the last 100 lines added and shows them, one a line, in its label.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	const int paragraphHistory = 100;

	// The label that shows the lines: when not set, the first UILabel on this object or under it.
	public UILabel textLabel;

	List<string> mParagraphs = new List<string>();

	public void Add(string text)
	{
		mParagraphs.Add(text ?? "");
		if (mParagraphs.Count > paragraphHistory) mParagraphs.RemoveAt(0);
		UpdateVisibleText();
	}

	public void Clear()
	{
		mParagraphs.Clear();
		UpdateVisibleText();
	}

	void UpdateVisibleText()
	{
		if (textLabel == null) textLabel = GetComponentInChildren<UILabel>();
		if (textLabel != null) textLabel.text = string.Join("\n", mParagraphs);
	}
}
