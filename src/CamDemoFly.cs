/*
 * Runs a looping camera fly-over of the board: each leg jumps the camera to one board square and
 * slides it toward another, then repeats. OnEnable shows the panel, makes the fade sprite opaque
 * and starts the first leg. Update moves the camera, fades the sprite in near the target and then
 * starts the next leg through GetNextId. CameraExtensions gives an orthographic camera's visible
 * area from the screen aspect.
 */
using UnityEngine;

public class CamDemoFly : MonoBehaviour {
    public BoardVisual boardVisual;
    public Transform cam;
    int side =0;
    Vector3 pos_from = Vector3.zero;
    Vector3 pos_to = Vector3.zero;

    public float move_speed = 1f;
    public float border = 5f;
    public float border_delata = 0.5f;

    public GameObject panel_root;

    public UISprite camFadeSprite;
    bool fade_activated = false;
    float cam_Fade_target = -1f;
    public float cam_Fade_speed = 0.03f;

    void OnEnable()
    {
        panel_root.SetActive(true);
        camFadeSprite.alpha = 1f;
        GetNextId();
    }

    void OnDisable()
    {
        if (panel_root != null)
            panel_root.SetActive(false);
    }

    // Update is called once per frame
    void Update () {
        // Nothing moves or fades while the panel is hidden in the hierarchy.
        if (!panel_root.activeInHierarchy) return;
        
       Vector3 lerp = cam.transform.position;
        lerp = Vector3.MoveTowards(lerp, pos_to, Time.deltaTime* move_speed);
        cam.transform.position = lerp;

        // With border 5 and border_delata 0.5, fading in starts within 5 units and the next leg
        // starts under 4.5 units.
        if (Vector3.Distance(cam.transform.position, pos_to) < border && !fade_activated)
        {
            cam_Fade_target = 1f;
            fade_activated = true;
        }
        if (Vector3.Distance(cam.transform.position, pos_to) < border - border_delata)
        {
            GetNextId();
        }
        if (cam_Fade_target != -1f)
        {
            camFadeSprite.alpha = Mathf.MoveTowards(camFadeSprite.alpha, cam_Fade_target, Time.deltaTime * cam_Fade_speed);
            // Fading out stops once alpha falls below 0.87, and the sprite stays at that alpha
            // until the next fade-in.
            if (camFadeSprite.alpha < 0.87f && cam_Fade_target == 0f) cam_Fade_target = -1f;
        }

    }

    void GetNextId()
    {
        int id_1=0;
        int id_2 = 0;
        float rotate = 0f;
        // side cycles through 0 to 3, so the four legs repeat in order.
        switch (side)
        {
            case 0:
                id_1 = 18; id_2 = 45; rotate = 45f;
                break;
            case 1:
                id_1 = 42; id_2 = 21; rotate = 135f;
                break;
            case 2:
                id_1 = 45; id_2 = 18; rotate = -135f;
                break;
            case 3:
                id_1 = 21; id_2 = 42; rotate = -45f;
                break;
            default:
                break;
        }
        // Only x and z come from the squares, so the camera keeps its height.
        pos_from = new Vector3(boardVisual.square_positions[id_1].x, cam.transform.position.y, boardVisual.square_positions[id_1].z);
        pos_to = new Vector3(boardVisual.square_positions[id_2].x, cam.transform.position.y, boardVisual.square_positions[id_2].z);

        cam.transform.position = pos_from;
        // The yaw is set on this object's transform, not on cam.
        Vector3 rot = this.transform.localEulerAngles;
        rot.y = rotate;
        this.transform.eulerAngles = rot;
        fade_activated = false;
        cam_Fade_target = 0f;

        side++;
        if (side > 3) side = 0;
    }
}


public static class CameraExtensions
{
    public static Bounds OrthographicBounds(this Camera camera)
    {
        // For 1920x1080 and orthographicSize 5, the bounds are about 17.78 wide and 10 high, with
        // zero depth.
        float screenAspect = (float)Screen.width / (float)Screen.height;
        float cameraHeight = camera.orthographicSize * 2;
        Bounds bounds = new Bounds(
            camera.transform.position,
            new Vector3(cameraHeight * screenAspect, cameraHeight, 0));
        return bounds;
    }
}
