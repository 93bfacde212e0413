/*
 * Lets the owning client move this object by dragging: the position is stored when a drag starts,
 * and while the drag lasts the object eases toward it, offset by the drag.
 */
using UnityEngine;


public class ClickAndDrag : Photon.MonoBehaviour
{
    private Vector3 camOnPress;
    private bool following;
    private float factor = -0.1f;
    
    private void Update()
    {
        if (!this.photonView.isMine)
        {
            return;
        }

        InputToEvent e3d = Camera.main.GetComponent<InputToEvent>();
        if (e3d == null)
            return;
        if (!this.following)
        {
            if (!e3d.Dragging)
                return;
            this.camOnPress = this.transform.position;
            this.following = true;
        }
        else if (e3d.Dragging)
        {
            // Screen x and y map to world x and z, and factor -0.1 turns a drag of (10, 20) into
            // an offset of (1, 0, 2).
            Vector3 target = this.camOnPress - new Vector3(e3d.DragVector.x, 0.0f, e3d.DragVector.y) * this.factor;
            this.transform.position = Vector3.Lerp(this.transform.position, target, Time.deltaTime * 0.5f);
        }
        else
        {
            this.camOnPress = Vector3.zero;
            this.following = false;
        }
    }
}
