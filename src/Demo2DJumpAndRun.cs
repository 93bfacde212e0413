/*
 * Fills the room with six shared physics boxes when the master client joins it.
 */
using UnityEngine;

public class Demo2DJumpAndRun : MonoBehaviour
{
    void OnJoinedRoom()
    {
        // Only the master client spawns the shared physics boxes.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Two stacks of three boxes, one unit apart at y 5.5, 4.5 and 3.5, one at x -4.5 and the
        // other mirrored at x 4.5. As scene objects they belong to the room rather than to the
        // client that spawned them.
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(-4.5f, 5.5f, 0.0f), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(-4.5f, 4.5f, 0.0f), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(-4.5f, 3.5f, 0.0f), Quaternion.identity, 0, null);

        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(4.5f, 5.5f, 0.0f), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(4.5f, 4.5f, 0.0f), Quaternion.identity, 0, null);
        PhotonNetwork.InstantiateSceneObject("Physics Box", new Vector3(4.5f, 3.5f, 0.0f), Quaternion.identity, 0, null);
    }
}
