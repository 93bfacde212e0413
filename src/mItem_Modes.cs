/*
 * Shows the mode1 objects for mode 1 and the mode2 objects for mode 2; any other value hides both.
 */
using UnityEngine;

public class mItem_Modes : MonoBehaviour
{
	public GameObject[] mode1;

	public GameObject[] mode2;

	public void SwitchMenuMode(int mode)
	{
		for (int i = 0; i < mode1.Length; i++)
		{
			mode1[i].SetActive(mode == 1);
			mode2[i].SetActive(mode == 2);
		}
	}
}
