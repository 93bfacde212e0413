using UnityEngine;

/// <summary>
/// Sits on the root of every piece prefab. The 3D model is the child "mesh"; the flat 2D icons are
/// the children "icon_white" and "icon_black", placed beside "mesh" so its random turn does not
/// reach them. A missing child is skipped.
/// </summary>
public class PieceObject : MonoBehaviour
{
	public string type;
	public int side;
	// Scale fraction per second: 4 shrinks or grows a piece in a quarter of a second.
	public float anim_speed = 4f;

	private Vector3[] icon_euler = new Vector3[2];
	private Vector3 scale_base;
	private float scale_current = 1f;
	private float scale_trg = 1f;
	private bool animation;
	private bool ready;

	void Awake()
	{
		Init();
	}

	/// <summary>
	/// BoardVisual calls IconMode right after Instantiate, so the authored scale and icon turns are
	/// read on first use as well as in Awake.
	/// </summary>
	void Init()
	{
		if (ready) return;
		ready = true;
		for (int i = 0; i < 2; i++)
		{
			Transform icon = GetIcon(i);
			if (icon != null)
			{
				icon_euler[i] = icon.localEulerAngles;
			}
		}
		scale_base = transform.localScale;
	}

	/// <summary>
	/// 0 is the white icon, 1 the black one.
	/// </summary>
	Transform GetIcon(int id)
	{
		if (id == 0)
		{
			return transform.Find("icon_white");
		}
		return transform.Find("icon_black");
	}

	void Update()
	{
		if (!animation) return;

		scale_current = Mathf.MoveTowards(scale_current, scale_trg, Time.deltaTime * anim_speed);
		transform.localScale = scale_base * scale_current;

		// MoveTowards lands exactly on the target. The flag is cleared before the callback,
		// because BoardVisual may start the next stage from inside it.
		if (scale_current == scale_trg)
		{
			animation = false;
			PlayMenuManager.instance.boardVisual.OnPieceObjectDone(scale_trg);
		}
	}

	/// <summary>
	/// 0 shrinks the piece away, 1 grows it back to its authored size. Either way BoardVisual hears
	/// of the end through OnPieceObjectDone with the reached scale, 0 or 1, never within this
	/// call.
	/// </summary>
	public void Animate(int mode)
	{
		Init();
		if (mode == 0)
		{
			scale_trg = 0f;
		}
		else
		{
			scale_trg = 1f;
		}
		animation = true;
	}

	/// <summary>
	/// 3D shows the model; 2D shows the icon of the given side, black for -1 and white for any other
	/// side, as the piece materials are picked.
	/// </summary>
	public void IconMode(bool mode3d, int side)
	{
		Init();
		Transform mesh = transform.Find("mesh");
		if (mesh != null)
		{
			mesh.gameObject.SetActive(mode3d);
		}
		Transform icon = GetIcon(0);
		if (icon != null)
		{
			icon.gameObject.SetActive(!mode3d && side != -1);
		}
		icon = GetIcon(1);
		if (icon != null)
		{
			icon.gameObject.SetActive(!mode3d && side == -1);
		}
	}

	/// <summary>
	/// Turns the icons with the camera rig, so they stay upright for the viewer: the rig is turned
	/// 180 degrees for every view side but 1.
	/// </summary>
	public void IconTurn(int viewside)
	{
		Init();
		float turn = 0f;
		if (viewside != 1)
		{
			turn = 180f;
		}
		for (int i = 0; i < 2; i++)
		{
			Transform icon = GetIcon(i);
			if (icon != null)
			{
				Vector3 euler = icon_euler[i];
				euler.y += turn;
				icon.localEulerAngles = euler;
			}
		}
	}
}
