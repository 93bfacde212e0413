using UnityEngine;


[RequireComponent(typeof(PhotonView))]
public class HighlightOwnedGameObj : Photon.MonoBehaviour
{
    public GameObject PointerPrefab;
    public float Offset = 0.5f;
    
    private Transform markerTransform;
    
    void Update()
    {
        // only my own GameObject will get a local pointer
        if (this.photonView.isMine)
        {
            // find the pointer and create it if needed
            if (this.markerTransform == null)
            {
                // Created on the first owned frame and parented here so the pointer moves with
                // this object.
                GameObject markerGameObject = Instantiate(this.PointerPrefab);
                markerGameObject.transform.parent = this.gameObject.transform;
                this.markerTransform = markerGameObject.transform;                
            }

            // update the transform
            Vector3 pos = this.gameObject.transform.position;
            // Placed in world space, Offset units above this object's position.
            this.markerTransform.position = new Vector3(pos.x, pos.y + this.Offset, pos.z);
            // Reset every frame so the pointer ignores the parent's rotation.
            this.markerTransform.rotation = Quaternion.identity;  // just to be sure
        }
        else if (this.markerTransform != null)
        {
            // disable the pointer if the GameObject turns to be non-mine
            Destroy(this.markerTransform.gameObject);
            // Cleared so a new pointer is created if ownership returns.
            this.markerTransform = null;
        }
    }
}
