/*
 * Draws a small Photon connection panel: the detailed connection state and a Connect or Disconnect
 * button, depending on whether the client is connected.
 */
using UnityEngine;


public class DemoBoxesGui : MonoBehaviour
{
    public bool HideUI;

    void OnGUI()
    {
        if (this.HideUI)
        {
            return; // Do not display UI if the flag is set in the inspector
        }

        GUILayout.Label(PhotonNetwork.connectionStateDetailed.ToString());

        if (!PhotonNetwork.connected)
        {
            if (GUILayout.Button("Connect"))
            {
                // Connects using the project's saved Photon settings.
                PhotonNetwork.ConnectUsingSettings(null);
            }
        }
        else
        {           
            if (GUILayout.Button("Disconnect"))
            {
                PhotonNetwork.Disconnect();
            }
        }
    }
}
