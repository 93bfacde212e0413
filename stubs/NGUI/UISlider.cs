// Stand-in for NGUI's UISlider: a value from 0 to 1 (in steps when numberOfSteps > 1); runs onChange when the value changes while the slider is active.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	// More than 1: the value snaps to that many evenly spaced positions.
	public int numberOfSteps;

	float mValue = 1f;
	bool mNotifying;

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			float before = this.value;
			mValue = val;
			if (before == this.value || mNotifying || !enabled || !gameObject.activeInHierarchy) return;
			mNotifying = true;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				mNotifying = false;
			}
		}
	}
}
