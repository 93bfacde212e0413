/*
 * Recolors the renderer whenever the PhotonView's owner changes, using PlayerVariables to get the
 * material for the new owner ID.
 */
using UnityEngine;

    [RequireComponent(typeof(PhotonView))]
    public class MaterialPerOwner : Photon.MonoBehaviour
    {
        /// <summary>
        /// Starts at 0, so no material is applied until the owner ID becomes something other than
        /// 0.
        /// </summary>
        int assignedColorForUserId = 0;
        Renderer m_Renderer;

        // Use this for initialization
        void Start()
        {
            m_Renderer = GetComponent<Renderer>();
        }

        // Update is called once per frame
        void Update()
        {
            // Checked every frame, so an ownership transfer is picked up without relying on an
            // event.
            if (photonView.ownerId != assignedColorForUserId)
            {
                m_Renderer.material = PlayerVariables.GetMaterial(m_Renderer.material, photonView.ownerId);
                assignedColorForUserId = photonView.ownerId;
            }
        }

    }
