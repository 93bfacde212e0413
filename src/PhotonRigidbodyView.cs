/*
 * Copies a Rigidbody's velocity and angular velocity from the owning client to remote copies
 * through Photon's serialization callback. Awake caches the body. OnPhotonSerializeView writes on
 * the sending side and reads on the receiving side, in the same fixed order.
 */
using UnityEngine;


/// <summary>
/// Synchronizes velocity and angularVelocity,
/// when attached to a GameObject with a PhotonView and a RigidBody.
/// </summary>
/// <remarks>
/// We strongly recommend the use of this component via the PhotonView's ObservedComponent property.
///
/// To synchronize the position of a Rigidbody, use PhotonTransformView instead.
/// This component only synchronizes the body's values, not the position.
/// </remarks>
/// <seealso cref="PhotonTransformView"/>
[AddComponentMenu("Photon Networking/Photon Rigidbody View")]
[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(Rigidbody))]

public class PhotonRigidbodyView : MonoBehaviour
{
    /// <summary>
    /// Both sides must use the same two flags, because values are read back by position. A mismatch
    /// makes the reader take the wrong item.
    /// </summary>
    [SerializeField]
    private bool m_SynchronizeVelocity = true;

    [SerializeField]
    private bool m_SynchronizeAngularVelocity = true;

    Rigidbody m_Body;

    void Awake()
    {
        m_Body = GetComponent<Rigidbody>();
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            if (m_SynchronizeVelocity)
            {
                stream.SendNext(m_Body.velocity);
            }

            if (m_SynchronizeAngularVelocity)
            {
                stream.SendNext(m_Body.angularVelocity);
            }
        }
        else
        {
            if (m_SynchronizeVelocity)
            {
                m_Body.velocity = (Vector3)stream.ReceiveNext();
            }

            if (m_SynchronizeAngularVelocity)
            {
                // In 3D, angularVelocity is a Vector3 in radians per second, unlike the float used
                // by the 2D view.
                m_Body.angularVelocity = (Vector3)stream.ReceiveNext();
            }
        }
    }
}
