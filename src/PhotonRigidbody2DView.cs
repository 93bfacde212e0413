/*
 * Copies a Rigidbody2D's velocity and angular velocity from the owning client to remote copies
 * through Photon's serialization callback. Awake caches the body. OnPhotonSerializeView writes on
 * the sending side and reads on the receiving side, in the same fixed order.
 */
using UnityEngine;


/// <summary>
/// Synchronizes velocity and angularVelocity,
/// when attached to a GameObject with a PhotonView and a RigidBody2D.
/// </summary>
/// <remarks>
/// We strongly recommend the use of this component via the PhotonView's ObservedComponent property.
///
/// To synchronize the position of a Rigidbody2D, use PhotonTransformView instead.
/// This component only synchronizes the body's values, not the position.
/// </remarks>
/// <seealso cref="PhotonTransformView"/>
[AddComponentMenu("Photon Networking/Photon Rigidbody 2D View")]
[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(Rigidbody2D))]
public class PhotonRigidbody2DView : MonoBehaviour
{
    /// <summary>
    /// Both sides must use the same two flags, because values are read back by position. If only
    /// the sender includes angularVelocity, the reader casts the wrong item.
    /// </summary>
    [SerializeField]
    private bool m_SynchronizeVelocity = true;

    [SerializeField]
    private bool m_SynchronizeAngularVelocity = true;

    Rigidbody2D m_Body;

    void Awake()
    {
        m_Body = GetComponent<Rigidbody2D>();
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
                m_Body.velocity = (Vector2)stream.ReceiveNext();
            }

            if (m_SynchronizeAngularVelocity)
            {
                // A 2D body's angular velocity is a single float in degrees per second, hence the
                // float cast.
                m_Body.angularVelocity = (float)stream.ReceiveNext();
            }
        }
    }
}
