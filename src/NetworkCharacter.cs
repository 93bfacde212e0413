/*
 * Syncs a networked character through Photon. The owner writes position, rotation and controller
 * state each serialization tick, and other clients read them in that order. Remote copies ease
 * toward the received pose each frame.
 */
using UnityEngine;

public class NetworkCharacter : Photon.MonoBehaviour
{
	private Vector3 correctPlayerPos = Vector3.zero;
    private Quaternion correctPlayerRot = Quaternion.identity;
	
	void Update()
	{
		if (photonView.isMine == true)
        {
        }
        else
        {
            // At 60 fps the factor is about 0.083, so each frame closes roughly 8% of the
            // remaining gap.
            transform.position = Vector3.Lerp(transform.position, this.correctPlayerPos, Time.deltaTime * 5);
            transform.rotation = Quaternion.Lerp(transform.rotation, this.correctPlayerRot, Time.deltaTime * 5);
        }
	}

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);

            myThirdPersonController controller = GetComponent<myThirdPersonController>();
            stream.SendNext((int)controller._characterState);

        }
        else
        { 
            // Reads must match the write order, with the int-cast state read last.
            this.correctPlayerPos = (Vector3)stream.ReceiveNext();
            this.correctPlayerRot = (Quaternion)stream.ReceiveNext();

            myThirdPersonController controller = GetComponent<myThirdPersonController>();
            controller._characterState = (CharacterState)stream.ReceiveNext();
        }
	}
}
