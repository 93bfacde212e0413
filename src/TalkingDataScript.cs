/*
 * Exposes a public productId string on a Unity component.
 */
using UnityEngine;

public class TalkingDataScript : MonoBehaviour {

    public string productId;

}
