/*
 * Defines only a constant key string for the player score property.
 */
using UnityEngine;

public class PunPlayerScores : MonoBehaviour
{
    public const string PlayerScoreProp = "score";
}
