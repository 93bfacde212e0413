/*
 * Sends OnClick to this object's scripts whenever Escape is pressed.
 */
using UnityEngine;

public class BackButton : MonoBehaviour {
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.gameObject.SendMessage("OnClick");
        }
    }
}
