/*
 * Spawns a networked copy of Prefab with a manually allocated view ID. The caller allocates the ID
 * and sends it in a buffered RPC, so every client, later joiners included, instantiates the prefab
 * under the same ID.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class ManualPhotonViewAllocator : MonoBehaviour
{
    public GameObject Prefab;

    public void AllocateManualPhotonView()
    {
        PhotonView pv = this.gameObject.GetPhotonView();
        if (pv == null)
        {
            Debug.LogError("Can't do manual instantiation without PhotonView component.");
            return;
        }

        int manualAllocatedViewId = PhotonNetwork.AllocateViewID();
        // AllBuffered also runs the RPC locally and replays it for players who join later.
        pv.RPC("InstantiateRpc", PhotonTargets.AllBuffered, manualAllocatedViewId);
    }


    [PunRPC]
    public void InstantiateRpc(int viewID)
    {
        // Each client spawns the object 5 units above its own InputToEvent.inputHitPos.
        GameObject go = Instantiate(Prefab, InputToEvent.inputHitPos+new Vector3(0,5,0), Quaternion.identity) as GameObject;

        // Assigning the shared ID links the copies on all clients as one networked object.
        go.GetPhotonView().viewID = viewID;

        OnClickDestroy ocd= go.GetComponent<OnClickDestroy>();
        ocd.DestroyByRpc = true;
    }
}
