// Stand-in for PUN's demo PlayerVariables: one colour, and one material made from it, per player number.
using UnityEngine;

public static class PlayerVariables
{
	static Color[] playerColors = { new Color(1f, 0f, 0f), new Color(0f, 1f, 1f), new Color(1f, 1f, 0f), new Color(0f, 1f, 0f), new Color(1f, 0f, 1f), new Color(0f, 0f, 1f) };
	static Material[] playerMaterials = new Material[playerColors.Length];

	/// <summary>The material for this player: a copy of the original in the player's colour, made once.</summary>
	public static Material GetMaterial (Material original, int playerId)
	{
		int i = (playerId % playerColors.Length + playerColors.Length) % playerColors.Length;
		if (playerMaterials[i] == null)
		{
			playerMaterials[i] = new Material(original);
			playerMaterials[i].color = playerColors[i];
		}
		return playerMaterials[i];
	}
}
