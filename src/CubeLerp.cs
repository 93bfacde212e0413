/*
 * Smooths a networked object on remote clients. Each received update sets a new target position
 * and restarts a lerp from where the object is now, while rotation is applied at once.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class CubeLerp : Photon.MonoBehaviour
{
  private Vector3 latestCorrectPos;
  private Vector3 onUpdatePos;
  private float fraction;
  
    public void Awake()
    {
        // The owning client only writes its transform, so its Update interpolation is switched
        // off.
        if (photonView.isMine)
        {
            enabled = false;
        }

        this.latestCorrectPos = this.transform.position;
        this.onUpdatePos = this.transform.position;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // We own this player: send the others our data
            Vector3 myPos = this.transform.localPosition;
            Quaternion myRot = this.transform.localRotation;

            stream.Serialize(ref myPos);
            stream.Serialize(ref myRot);
        }
        else
        {
            // Network player, receive data
            Vector3 receivedPosition = Vector3.zero;
            Quaternion receivedRotation = Quaternion.identity;

            stream.Serialize(ref receivedPosition);
            stream.Serialize(ref receivedRotation);

            this.latestCorrectPos = receivedPosition;
            this.onUpdatePos = this.transform.localPosition;
            this.fraction = 0; // reset the fraction so we start over
            this.transform.localRotation = receivedRotation;
        }
    }

    public void Update()
    {
        // Fraction grows by 9 per second, so the lerp reaches the target in about 0.11 s (about 7
        // frames at 60 fps). It then stays there, since Lerp clamps at 1.
        this.fraction = this.fraction + Time.deltaTime * 9;
        this.transform.localPosition = Vector3.Lerp(this.onUpdatePos, this.latestCorrectPos, this.fraction);
    }
}
