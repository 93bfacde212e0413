using UnityEngine;

/// <summary>
/// Engine core slot held by ChessManager.engineCore. Nothing calls into it; moves come from
/// ValilManager, so the component only has to exist on the game object.
/// </summary>
public class c0_converted : MonoBehaviour
{
}
