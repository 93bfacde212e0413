/*
 * Extension methods that keep an integer score in a PhotonPlayer's custom properties under the
 * PunPlayerScores.PlayerScoreProp key. AddScore reads the current value through GetScore, adds to
 * it and writes the total back, the same way SetScore writes a value.
 */
using ExitGames.Client.Photon;
using UnityEngine;

internal static class ScoreExtensions
{
	public static void SetScore(this PhotonPlayer player, int newScore)
	{
		Hashtable playerscore = new Hashtable();
		playerscore[PunPlayerScores.PlayerScoreProp] = newScore;

		player.SetCustomProperties(playerscore);
	}

	public static void AddScore(this PhotonPlayer player, int scoreToAddToCurrent)
	{
		// The base value is whatever GetScore returns, so a player with no stored score starts
		// from 0.
		int current = player.GetScore();
		current = current + scoreToAddToCurrent;

		Hashtable playerscore = new Hashtable();
		playerscore[PunPlayerScores.PlayerScoreProp] = current;
		player.SetCustomProperties(playerscore);
	}

	public static int GetScore(this PhotonPlayer player)
	{
		object score;
		if (player.customProperties.TryGetValue(PunPlayerScores.PlayerScoreProp, out score))
		{
			// The unboxing cast throws if the stored value is anything other than a boxed int.
			return (int)score;
		}

		return 0;
	}
}
