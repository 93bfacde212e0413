/*
 * Drives a board camera rig. SetUIScale picks a look-at target and zoom from the screen aspect
 * ratio and session settings, and CameraIntro runs a fade-in with a pull-back. In 3D mode, Update
 * orbits the camera with one-finger drags and zooms with pinches. SwitchCamSide, ResetView and
 * ApplyViewMode store a code in side_to_switch. They either call DoCamSwitch at once or set
 * cam_Fade_target to 1, so Update fades to opaque, calls DoCamSwitch, fades back to 0 and then
 * resets the target to -1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragMouseOrbit : MonoBehaviour
{
	public PlayMenuManager playMenuManager;
	public float cam_diastance_offset = 0;
	public bool reverse=false;

	public Vector3 home_pos;
	Vector3 anim_target_pos;
	Quaternion anim_target_rot;
	public float anim_speed=1f;

	public Vector3 target = Vector3.zero;
	public float distance_target;
	public float distance = 5.0f;
	public float speed_axis=1.0f;
    private float xSpeed = 120.0f;
    private float ySpeed = 120.0f;
 
    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;
    public float xMinLimit = -80f;
    public float xMaxLimit = 80f;

    private float distanceMin = 0.5f;
    private float distanceMax = 15f;

    public float pinchSpeed = 1f;
    public float smoothTime = 2f;
    public float mov_speed=3f;

    public float speed = 0.1f;
    private Vector2 prevDist = new Vector2(0,0);
    private Vector2 curDist = new Vector2(0,0);

    public Transform cam_3D;
    public Transform cam_3D_FIXED;
    public Transform cam_2D;
	public Transform cam_Demo;
    private float touchDelta = 0f;
    public float MINSCALE = 2.0f;
    public float MAXSCALE = 5.0f;
    private float speedTouch0 = 0.0f;
    private float speedTouch1 = 0.0f;

	public int viewside_current=1; //0 white, 1 black, 2 third, 3 isometric
    /// <summary>
    /// touch_pos follows the finger and tracer_pos eases after it; their gap, tracer_distance,
    /// feeds the orbit velocity, so the camera keeps turning until the tracer catches up.
    /// </summary>
    private Vector2 tracer_pos = Vector2.zero;
    Vector2 touch_pos = Vector2.zero;

    public bool drag_enabled=true;
	public float cam_delay=1f;

	public PlayMenuManager play_menu;

	float rotationYAxis = 0.0f;
	float rotationXAxis = 0.0f;
	
	float velocityX = 0.0f;
	float velocityY = 0.0f;

	private Vector2 tracer_distance;
	private int touch_id;

	private float lastDist=0.0F;
	private float distance_initial;
	private Quaternion rot_initial;

	public bool animation_active=false;

	public float minPinchSpeed = 5.0F;
	public float varianceInDistances = 5.0F;

	public Transform camRig;
	public UIPanel camFadeSprite;

	private float cam_delay_timer;
	/// <summary>
	/// -1 means no fade is pending, 1 means fading to opaque before a switch, and 0 means fading
	/// back in.
	/// </summary>
	private float cam_Fade_target=-1f;
	private int side_to_switch=0;

	public Vector3 [] layoutMode_pos;
	public float [] layoutMode_distance;
	public Vector3 [] layoutMode_pos_portrait;
	public float [] layoutMode_distance_portrait;
	public Vector3 [] layoutMode_distance_portrait_fixed;

	public float cam_2d_size_portrait;
	public float cam_2d_size_lanscape;

	public GameObject fx_vignetting_root;
	public GameObject [] fx_vignetting_wide;
	public GameObject [] fx_vignetting_mid;
	public GameObject [] fx_vignetting_small;
	public GameObject fx_vignetting_botton_small;
	public GameObject fx_vignetting_botton_big;


	void Awake () {
	}

	public bool camera_intro=false;

	private Camera cm;
    void Start()
    {
		// Update sets this camera's orthographic size every frame, so Start must have run first.
		cm = cam_2D.GetComponent<Camera> ();
		SetUIScale ();
        // These overwrite what SetUIScale just set, so at startup zoom and reset distance come
        // from the inspector distance; later SetUIScale calls take them from the layout tables.
        distance_initial = distance;

        // Both axes get the same sensitivity; speed_axis 1 gives 0.1, replacing the 120 defaults.
        ySpeed = speed_axis/10;
        xSpeed = ySpeed;

        distance_target=distance;

        Vector3 angles = cam_3D.transform.localEulerAngles;
        rotationYAxis = angles.y;
        rotationXAxis = angles.x;
        // The default 0.1 becomes 0.01 world units of zoom per pixel of pinch.
        speed /= 10.0f;
        
		rot_initial=cam_3D.localRotation;

    }

	void SetUIScale()
	{
		// The ratio is always long side over short, so 1920x1080 and 1080x1920 both give about
		// 1.78.
		float screenratio= (float)Screen.width/(float)Screen.height;

		if(Screen.height>Screen.width)
		{
			screenratio= (float)Screen.height/(float)Screen.width;
		}
		int layoutmode=0;

		// Landscape: layout 0 for wide screens, 1 when a banner shows or the ratio is below 1.5,
		// and 2 below 1.4 whatever the banner. For example, 2048x1536 (1.33) gives 2.
		if(SessionManager.pref_cam_portraitMode==0)
		{
			if (SessionManager.ads_banner_enabled==1)
			{
				layoutmode=1;
			}
			else
			{
				if (screenratio<1.5f)
					layoutmode=1;
			}
			if (screenratio<1.4f)
					layoutmode=2;

			// The layout arrays need at least three entries.
			target=layoutMode_pos[layoutmode];
			distance_target=layoutMode_distance[layoutmode];
			distanceMax=15f;

			if(SessionManager.style_board==1)
			{
				distance_target+=0.85f;
			}

			// Each vignetting array needs two entries: wide at ratio 1.5 or more, mid above 1.4,
			// small at 1.4 or below.
			for(int i=0;i<2;i++)
			{
				if (screenratio>=1.5f)
				{
					fx_vignetting_wide[i].SetActive(true);
					fx_vignetting_mid[i].SetActive(false);
					fx_vignetting_small[i].SetActive(false);
				}
				else
				{
					if (screenratio>1.4f)
					{
						fx_vignetting_wide[i].SetActive(false);
						fx_vignetting_mid[i].SetActive(true);
						fx_vignetting_small[i].SetActive(false);
					}
					else
					{
						fx_vignetting_wide[i].SetActive(false);
						fx_vignetting_mid[i].SetActive(false);
						fx_vignetting_small[i].SetActive(true);

					}
				}
			}

			fx_vignetting_botton_small.SetActive(true);
			fx_vignetting_botton_big.SetActive(false);

		}
		else
		{
			// In portrait, both tests give layout 2, so the result is 0 at ratio 1.5 or more and
			// otherwise 2.
			if (screenratio<1.5f)
				layoutmode=2;
			if (screenratio<1.4f)
				layoutmode=2;

			target=layoutMode_pos_portrait[layoutmode];
			distance_target=layoutMode_distance_portrait[layoutmode];
			if(SessionManager.style_board==1)
			{
				distance_target+=0.85f;
			}
			// The larger limit lets a pinch zoom farther out in portrait.
			distanceMax=25f;

			for(int i=0;i<2;i++)
			{
				fx_vignetting_wide[i].SetActive(false);
				fx_vignetting_mid[i].SetActive(false);
				fx_vignetting_small[i].SetActive(false);;
			}
			fx_vignetting_botton_small.SetActive(false);
			fx_vignetting_botton_big.SetActive(true);

		}

		// ResetView returns to this distance.
		distance_initial=distance_target;

	}

	public void CameraIntro()
	{
		// The fade starts fully opaque and clears at 1.5 per second while the rig is pushed 2
		// units back along the active camera's view; Update eases it back to its origin.
		camFadeSprite.gameObject.SetActive(true);
		camFadeSprite.alpha=1f;
		cam_Fade_target=0f;
		animation_active=true;
		camera_intro=true;

		if(SessionManager.pref_cam_3dMode==1)
		{
			Vector3 pos=transform.localPosition;
			pos-=cam_3D.forward*2f;
			transform.localPosition=pos;
		}
		else
		{
			Vector3 pos=transform.localPosition;;
			pos-=cam_2D.forward*2f;
			transform.localPosition=pos;
		}


	}
 
    void Update()
    {
		//set cam 2 orhtograhpic size
		if (SessionManager.pref_cam_portraitMode==1)
		{
			if (SessionManager.style_board==0)
			{
				// The halves cancel, so this is 5.24 times height over width; 1080x1920 gives
				// about 9.32.
				cm.orthographicSize=5.24f*(Screen.height*0.5f)/(Screen.width*0.5f);
			}
			else
			{
				cm.orthographicSize=5.54f*(Screen.height*0.5f)/(Screen.width*0.5f);
			}

		}
		else
		{

			if (SessionManager.style_board==0)
			{
				cm.orthographicSize=5.2f;
			}
			else
			{
				cm.orthographicSize=5.5f;
			}

		}

		if(camera_intro==true)
		{
			//wui zoom out transition
			Vector3 pos_t=transform.localPosition;
			// The rig closes a fraction of the gap each frame, so it only approaches the origin;
			// the intro ends once y is below 0.01.
			pos_t=Vector3.Lerp(pos_t,Vector3.zero,Time.deltaTime*3f);
			transform.localPosition=pos_t;
			if(pos_t.y<0.01f)
			{
				camera_intro=false;
			}
		}


		if(cam_delay_timer>0)
			cam_delay_timer-=Time.deltaTime;
	
		// The fade waits for the delay timer. Exact equality works because MoveTowards lands on
		// the target once within one step.
		if(cam_Fade_target!=-1f && cam_delay_timer<=0)
		{
			animation_active=true;
			camFadeSprite.gameObject.SetActive(true);

			if(camera_intro==true)
			{
				camFadeSprite.alpha=Mathf.MoveTowards(camFadeSprite.alpha,cam_Fade_target,Time.deltaTime*1.5f);
			}
			else
			{
				camFadeSprite.alpha=Mathf.MoveTowards(camFadeSprite.alpha,cam_Fade_target,Time.deltaTime*3f);
			}

			if(camFadeSprite.alpha==cam_Fade_target)
			{
				if (cam_Fade_target==1f)
				{
					DoCamSwitch();
					cam_Fade_target=0f;
				}
				else
				{
					cam_Fade_target=-1f;
					camFadeSprite.gameObject.SetActive(false);
					animation_active=false;
				}
			}
		}

		//3D cam is most complex.
		if(SessionManager.pref_cam_3dMode==1)
		{
		// Drag and pinch input are read only when dragging is enabled and the intro is over.
		if(drag_enabled==true && camera_intro==false)
		{
			//touch sace camera


		if(Input.touchCount==1)
		{
			Touch screenTouch = Input.GetTouch(0);

			// The finger is followed only while it keeps the same id and the tracer is within 30
			// pixels; otherwise touch_pos snaps to the tracer, which stops the orbit.
			if(screenTouch.fingerId == touch_id && Vector2.Distance(touch_pos,tracer_pos)<30f)
			{
				touch_pos=screenTouch.position;
			}
			else
			{
				touch_pos=tracer_pos;
			}

			if(screenTouch.phase == TouchPhase.Began)
			{ 
				tracer_pos=touch_pos;
				touch_id=screenTouch.fingerId;
			}
		}

		if(Input.touchCount==2)
		{
			
			if(Input.GetTouch(0).phase==TouchPhase.Moved)
			{

				if(Input.GetTouch(1).phase==TouchPhase.Moved)
				{
					// Fingers moving together give a positive delta and zoom out. For example, 200
					// px apart becoming 180 px adds 20 × 0.01 = 0.2 units.
					curDist = Input.GetTouch(0).position - Input.GetTouch(1).position; //current distance between finger touches
					prevDist = ((Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition)); //difference in previous locations using delta positions
					touchDelta = prevDist.magnitude - curDist.magnitude;
					
					distance_target += touchDelta * speed;
					distance_target = Mathf.Clamp(distance_target,distanceMin,distanceMax);

					
				}
			}
			
			
			
		}
				
		
		//go smooth
		tracer_pos=Vector2.Lerp(tracer_pos, touch_pos, Time.deltaTime*5);
		tracer_distance=(tracer_pos - touch_pos);
		}
			
		// With two fingers down, velocity is zeroed so a pinch does not also orbit.
		if (Input.touchCount > 1)
		{
			velocityX = 0.0f;
			velocityY = 0.0f;
		}
		
		 
		//zoom_smooth
		distance = Mathf.Lerp (distance, distance_target, Time.deltaTime * 15);
		// When the finger leads the tracer by 50 px in x, one frame adds 0.1 × 50 × 0.001 = 0.005
		// degrees of yaw speed; speed is capped at 1 degree per frame.
		velocityX += xSpeed * -tracer_distance.x * 0.001f;
		velocityY += ySpeed * -tracer_distance.y * 0.001f;
		velocityX = Mathf.Clamp (velocityX, -1.0f, 1.0f);
		velocityY = Mathf.Clamp (velocityY, -1.0f, 1.0f);
		if (!drag_enabled || camera_intro==true)
		{
		velocityX = 0.0f;
		velocityY = 0.0f;
		
		}

		
		rotationYAxis += velocityX;
		rotationXAxis -= velocityY;
		// Pitch is wrapped and then limited to yMinLimit..yMaxLimit; yaw is left free.
		rotationXAxis = ClampAngle(rotationXAxis,yMinLimit,yMaxLimit);

		Quaternion fromRotation = Quaternion.Euler(cam_3D.transform.localRotation.eulerAngles.x, cam_3D.transform.localRotation.eulerAngles.y, 0.0f );
		Quaternion toRotation = Quaternion.Euler(rotationXAxis, rotationYAxis, 0.0f );
		Quaternion rotation = toRotation;
		
		Vector3 negDistance = new Vector3 (0.0f, 0.0f,-distance );
		// The camera sits distance behind the target along its view, shifted by
		// cam_diastance_offset along the rig's forward axis, with that shift rotated too.
		Vector3 position = rotation * (negDistance + transform.forward*cam_diastance_offset) + target;
		
		cam_3D.localRotation =toRotation;
		cam_3D.localPosition = position;



		// Velocity decays each frame, so a released drag coasts to a stop.
		velocityX = Mathf.Lerp (velocityX, 0, Time.deltaTime * smoothTime);
		velocityY = Mathf.Lerp (velocityY, 0, Time.deltaTime * smoothTime);

		}
    }

	public void OnSwitchOrient()
	{
		SetUIScale ();
	}


	/// <summary>
	/// side_to_switch codes: 0 and 1 turn the rig to 180 or 0 degrees, 2 resets the 3D rotation, 3
	/// toggles 2D/3D, and 4 picks the fixed or free 3D camera.
	/// </summary>
	void DoCamSwitch()
	{
		//> cam switch
		Vector3 camrigeuler=Vector3.zero; //default
		// Codes 0 and 1 also set viewside_current.
		if(side_to_switch<2)
		{
			viewside_current=side_to_switch;
			if(side_to_switch!=1)
			{
				camrigeuler.y=180;
			}
			camRig.localEulerAngles =camrigeuler;

			// In two-player mode, the turn display is refreshed after the board turns.
			if(SessionManager.GetGameMode()==SessionManager.GameMode.TwoP)
			{
				playMenuManager.UpdateTurnInfo();
			}
		}

		//3d view - reset 
		if(side_to_switch==2)
		{
			// The angle fields are resynced so the next Update does not rotate back.
			cam_3D.localRotation=rot_initial;
			rotationXAxis = cam_3D.localEulerAngles.x;
			rotationYAxis = cam_3D.localEulerAngles.y;
		}

		//switch view
		if(side_to_switch==3)
		{
			// These read pref_cam_3dMode, so that setting must be changed before the switch runs.
			cam_3D.gameObject.SetActive(SessionManager.pref_cam_3dMode==1);
			cam_2D.gameObject.SetActive(!(SessionManager.pref_cam_3dMode==1));

			//switch icons sides
			play_menu.boardVisual.ApplyViewMode(SessionManager.pref_cam_3dMode==1);
			play_menu.OnSwitchViewMode();
			if(SessionManager.pref_cam_3dMode!=1)
			{
				play_menu.boardVisual.TurnPIcons();
			}
			SetUIScale ();
		}



		//switch 3d camera view
		if(side_to_switch==4)
		{
			// A setting of 0 selects the fixed 3D camera; any other value selects the free-orbit
			// one.
			if(SessionManager.pref_camSwichMode==0)
			{
				cam_3D_FIXED.gameObject.SetActive(true);
				cam_3D.gameObject.SetActive(false);
			}
			else
			{
				cam_3D_FIXED.gameObject.SetActive(false);
				cam_3D.gameObject.SetActive(true);
			}
			SetUIScale ();
		}
	}


	/// <summary>
	/// Demo mode shows only cam_Demo; leaving it restores the 3D or 2D camera from the setting.
	/// </summary>
	public void CamDemo(bool enabled)
	{
		if(enabled==false)
		{
			cam_3D.gameObject.SetActive(SessionManager.pref_cam_3dMode==1);
			cam_2D.gameObject.SetActive(!(SessionManager.pref_cam_3dMode==1));
			cam_Demo.gameObject.SetActive(false);
		}
		else
		{
			cam_3D.gameObject.SetActive(false);
			cam_2D.gameObject.SetActive(false);
			cam_Demo.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// delay matters only on the fade path, where Update counts the timer down before fading.
	/// </summary>
	public void SwitchCamSide(int side ,bool delay, bool instant)
	{
		side_to_switch=side;
		if(instant==true)
		{
			DoCamSwitch();
		}
		else
		{
			cam_Fade_target=1f;
			if(delay==true)
			{
				cam_delay_timer=cam_delay;
			}
		}

	}

	 /// <summary>
	 /// The tracer is moved to the current finger and velocity cleared, so the camera does not jump
	 /// when dragging resumes.
	 /// </summary>
	 public void CamEnable(bool enabled)
	{
		
		drag_enabled=enabled;
		if (Input.touchCount == 1)
		{
			tracer_pos= Input.GetTouch(0).position;
		}
		velocityX=0;
		velocityY=0;
		
	}

    /// <summary>
    /// One wrap of 360 happens before clamping; for example, 370 becomes 10, then is clamped.
    /// </summary>
    public static float ClampAngle (float angle, float min, float max) {
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}

	/// <summary>
	/// The reset always fades; the zoom target changes at once and Update eases toward it.
	/// </summary>
	public void ResetView()
	{
		side_to_switch=2;
		cam_Fade_target=1f;
		distance_target=distance_initial;
	}

	/// <summary>
	/// Code 3 re-applies the 2D/3D choice, either at once or behind a fade.
	/// </summary>
	public void ApplyViewMode(bool instant)
	{
		side_to_switch=3;
		if(instant==true)
			DoCamSwitch();
		else
			cam_Fade_target=1f;
	}
	
	
}
