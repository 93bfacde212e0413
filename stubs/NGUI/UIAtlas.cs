// Stand-in for NGUI's UIAtlas and UISpriteData: an atlas as its list of sprite names.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteData
{
	public string name;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	// The sprite of that exact name if the atlas has it, else a random one of the sprites whose name starts so; null when none does.
	public string GetRandomSprite(string startsWith)
	{
		List<string> choices = new List<string>();
		foreach (UISpriteData sd in spriteList)
		{
			if (sd == null || sd.name == null) continue;
			if (sd.name == startsWith) return startsWith;
			if (sd.name.StartsWith(startsWith)) choices.Add(sd.name);
		}
		return choices.Count > 0 ? choices[Random.Range(0, choices.Count)] : null;
	}
}
