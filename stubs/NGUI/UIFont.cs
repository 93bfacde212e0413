// Stand-in for NGUI's UIFont: a bitmap font asset that labels refer to (no glyphs: nothing is drawn).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
