// Stand-in for NGUI's UIToggle: a checkbox or, with a group number, one of a set of radio buttons; runs onChange when its value changes.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	// The enabled toggles, among which a group keeps one on.
	static List<UIToggle> list = new List<UIToggle>();

	// The toggle whose onChange delegates are running.
	public static UIToggle current;

	// Toggles sharing a non-zero group number are exclusive: turning one on turns the others off, and clicking
	// the one that is on leaves it on.
	public int group;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mValue;
	bool mStarted;

	// Before the toggle has started (its object never active yet) a new value is only kept; after, a change
	// turns the group's other toggles off and runs onChange. Turning a grouped toggle off by hand is ignored.
	public bool value
	{
		get { return mValue; }
		set
		{
			if (!mStarted) mValue = value;
			else if (group == 0 || value) Set(value);
		}
	}

	void Set(bool state)
	{
		if (mValue == state) return;
		if (state && group != 0)
		{
			foreach (UIToggle other in list.ToArray())
			{
				if (other != null && other != this && other.group == group) other.Set(false);
			}
		}
		mValue = state;
		UIToggle before = current;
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

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void OnDestroy()
	{
		list.Remove(this);
	}

	// A toggle that starts on turns the rest of its group off.
	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		if (mValue && group != 0)
		{
			foreach (UIToggle other in list.ToArray())
			{
				if (other != null && other != this && other.group == group) other.Set(false);
			}
		}
	}

	// A click flips the value, unless the toggle is disabled or its collider is.
	void OnClick()
	{
		if (!enabled) return;
		Collider col = GetComponent<Collider>();
		if (col != null && !col.enabled) return;
		value = !mValue;
	}
}
