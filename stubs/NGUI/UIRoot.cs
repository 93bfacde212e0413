// Stand-in for NGUI's UIRoot: the top of an NGUI hierarchy (the scaling it does has nothing to act on here).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
