using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class CubeExtra : Photon.MonoBehaviour
{
    float lastTime;
    Vector3 latestCorrectPos = Vector3.zero;
    Vector3 lastMovement = Vector3.zero;

    public void Awake()
    {
        // Only the remote copies run Update and extrapolate.
        if (photonView.isMine)
        {
            enabled = false;
        }

        this.latestCorrectPos = this.transform.position;
    }


    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // We own this player: send the others our data
            Vector3 myPos = this.transform.localPosition;
            Quaternion myRot = this.transform.localRotation;

            // importent to keep the ordering
            stream.Serialize(ref myPos);
            stream.Serialize(ref myRot);
        }
        else
        {
            // Network player, receive data
            Vector3 receivedPosition = Vector3.zero;
            Quaternion receivedRotation = Quaternion.identity;

            // importent to keep the ordering
            stream.Serialize(ref receivedPosition);
            stream.Serialize(ref receivedRotation);

            // Velocity is the displacement over the time since the last update: 2 units in 0.5 s
            // gives 4 units per second. A second update in the same frame keeps the last velocity.
            if (Time.time > lastTime)
                this.lastMovement = (receivedPosition - latestCorrectPos) / (Time.time - lastTime);
            lastTime = Time.time;

            this.latestCorrectPos = receivedPosition;

            // Snaps to the received position, then Update moves on at the last velocity until the
            // next update.
            this.transform.position = this.latestCorrectPos;
        }

    }

    public void Update()
    {

        this.transform.localPosition += this.lastMovement * Time.deltaTime;
    }
}
