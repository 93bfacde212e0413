/*
 * Opens and closes one menu screen and runs a fade of MenuManager's shared fade sprite. OpenMenu
 * sets up the navigation buttons, activates the screen and fades the sprite toward alpha 0.
 * CloseMenu shows the sprite from alpha 0 and fades it toward 1. When the target is reached,
 * MenuManager is told the menu opened or closed, and the sprite or this screen is hidden.
 */
using UnityEngine;

public class MenuScreen : MonoBehaviour
{
	public MenuManager.MenuName menu_id;
	public MenuManager menuManager;
	public UIPanel panel;
	public bool use_ok_cancell;
	public GameObject button_ok;
	public GameObject button_ok_center;
	public GameObject button_cancell;
	public GameObject button_back;
	public GameObject button_forward;
	public bool button_back_available = true;
	public bool button_forward_available = true;
	/// <summary>
	/// Alpha change per second; at 15 a full fade takes about 0.07 s.
	/// </summary>
	private float alpha_dump = 15f;
	private float alpha_trg;
	private bool animate_fadesprite;
	
	private void Start()
	{
	}
	
	private void Update()
	{
		if (this.animate_fadesprite)
		{
			this.AnimateFadeSprite();
		}
	}
	
	/// <summary>
	/// Two layouts. Navigation mode shows back and forward as allowed. Ok/cancel mode shows cancel,
	/// plus ok if forward is allowed, when back is allowed; otherwise only the centred ok. The
	/// second layout requires all ok/cancel buttons to be assigned.
	/// </summary>
	public void OpenMenu()
	{
		if (!this.use_ok_cancell)
		{
			this.button_back.SetActive(this.button_back_available);
			this.button_forward.SetActive(this.button_forward_available);
			if (this.button_cancell != null)
			{
				this.button_cancell.SetActive(false);
			}
			if (this.button_ok != null)
			{
				this.button_ok.SetActive(false);
			}
			if (this.button_ok_center != null)
			{
				this.button_ok_center.SetActive(false);
			}
		}
		else
		{
			this.button_back.SetActive(false);
			this.button_forward.SetActive(false);
			this.button_cancell.SetActive(false);
			this.button_ok.SetActive(false);
			this.button_ok_center.SetActive(false);
			if (this.button_back_available)
			{
				this.button_ok_center.SetActive(false);
				this.button_cancell.SetActive(true);
				if (this.button_forward_available)
				{
					this.button_ok.SetActive(true);
				}
			}
			else
			{
				this.button_ok_center.SetActive(true);
			}
		}
		// The fade starts from the sprite's current alpha, normally 1 from the previous screen's
		// close.
		this.alpha_trg = 0f;
		this.animate_fadesprite = true;
		base.gameObject.SetActive(true);
	}
	
	public void CloseMenu()
	{
		this.alpha_trg = 1f;
		this.animate_fadesprite = true;
		// The closing screen stays active until the fade reaches 1, then deactivates itself.
		this.menuManager.fade_bg.alpha = 0f;
		this.menuManager.fade_bg.gameObject.SetActive(true);
	}
	
	private void AnimateFadeSprite()
	{
		if (this.animate_fadesprite)
		{
			this.menuManager.fade_bg.alpha = Mathf.MoveTowards(this.menuManager.fade_bg.alpha, this.alpha_trg, Time.deltaTime * this.alpha_dump);
			// Exact equality works because MoveTowards returns the target once within reach.
			if (this.menuManager.fade_bg.alpha == this.alpha_trg)
			{
				this.animate_fadesprite = false;
				if (this.alpha_trg == 0f)
				{
					this.menuManager.OnMenuOpened(this.menu_id);
					this.menuManager.fade_bg.gameObject.SetActive(false);
				}
				else
				{
					this.menuManager.OnMenuClosed(this.menu_id);
					base.gameObject.SetActive(false);
				}
			}
		}
	}
}
