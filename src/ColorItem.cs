/*
 * Holds the NGUI widgets of one UI element and, on Awake, has the ColorManager on the
 * "_System"-tagged object colour them for the session's side.
 */
using UnityEngine;

public class ColorItem : MonoBehaviour {
	public UILabel lable;
	public UISprite icon;
	public UISprite glow;
	
	public UISprite background_detailes;
	public UISprite background_master;
	public UISprite[] vignetting;
	public UISprite vignetting_2;
	
	public bool opponent;
	public float opaque = 1f;
	// Use this for initialization
	void Awake () {
		GameObject.FindGameObjectWithTag("_System").GetComponent<ColorManager>().ColoriseItem(this);
		
		UIButton button = (UIButton)this.GetComponent(typeof(UIButton));
		if (button != null){
			// A disabled button shows its default colour at half alpha.
			button.disabledColor = new Color(button.defaultColor.r, button.defaultColor.g, button.defaultColor.b, 0.5f);
		}
	}
}
