/*
 * While the local player is the one in GameLogic.playerWhoIsIt and Fire1 is held, casts a ray from
 * the mouse and tags the owner of any monster prefab clone it hits.
 */
using System;
using UnityEngine;



public class ClickDetector : MonoBehaviour
{
	// Update is called once per frame
	void Update ()
	{
        if (PhotonNetwork.player.ID != GameLogic.playerWhoIsIt)
        {
            return;
        }
		
		if (Input.GetButton("Fire1"))
		{
			var objectHit = RaycastObject(Input.mousePosition);
                    // GetButton is true on every frame the button is held, so TagPlayer may be
                    // called once per frame while it stays down.
                    if (objectHit != null && objectHit != this.gameObject && objectHit.name.Equals("monsterprefab(Clone)", StringComparison.OrdinalIgnoreCase))
                    {
                        PhotonView otherPv = objectHit.transform.root.GetComponent<PhotonView>();
                        GameLogic.TagPlayer(otherPv.owner.ID);
                    }
		}
	}
	
	private GameObject RaycastObject(Vector2 screenPos)
    {
        Camera cam = Camera.main;
        RaycastHit hit;
        var ray = cam.ScreenPointToRay(screenPos);
        // Only colliders within 200 units of the camera count as hits.
        if (Physics.Raycast(ray, out hit,200))
        {
            return hit.collider.gameObject;    
        }
        
        return null;
    }
}
