/*
 * Clicking steps the colour from red to green to blue and back to red, with any other colour
 * giving red. The new colour is sent as a saved TNet call to every client.
 */
using UnityEngine;
using TNet;

[RequireComponent(typeof(TNObject))]
public class ColoredObject : MonoBehaviour
{
	[RFC]void OnColor (Color c)
	{
		GetComponent<Renderer>().material.color = c;
	}

	void OnClick()
	{
		Color c = Color.red;
		if (GetComponent<Renderer>().material.color == Color.red) c = Color.green;
		else if (GetComponent<Renderer>().material.color == Color.green) c = Color.blue;

		TNObject tno = GetComponent<TNObject>();
		tno.Send("OnColor", Target.AllSaved, c);
	}
}
