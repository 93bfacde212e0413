using UnityEngine;

public class DemoRPGMovement : MonoBehaviour
{

	public RPGCamera Camera; // Need a reference to the camera to follow it with this character movement

    void OnJoinedRoom()
    {
        // Photon calls this once the local client is in a room, so the player spawns only then.
        this.CreatePlayerObject();
    }

    private void CreatePlayerObject()
    {
        Vector3 pos = new Vector3(33.5f, 1.5f, 20.5f);
        var playerObject = PhotonNetwork.Instantiate("Robot Kyle RPG", pos, Quaternion.identity, 0);
        // The camera only follows the player after it has been spawned.
        Camera.Target = playerObject.transform;
    }
}
