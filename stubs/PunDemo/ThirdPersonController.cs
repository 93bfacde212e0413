// Stand-in for Unity's sample ThirdPersonController that PUN's demos use: only its animation state.
using UnityEngine;

public enum CharacterState
{
	Idle = 0,
	Walking = 1,
	Trotting = 2,
	Running = 3,
	Jumping = 4,
}

public class ThirdPersonController : MonoBehaviour
{
	public CharacterState _characterState;
}
