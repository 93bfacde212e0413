/*
 * Colours ColorItem widgets from per-side palettes: the white_ arrays for side 1 and the black_
 * arrays otherwise, each indexed by the session's colour set. ColorItem calls ColoriseItem from
 * its Awake, which passes the session side to ApplyColors, and opponent items take the other
 * side's colours. Once the widgets are set, the button on background_master takes its state
 * colours from that sprite.
 */
using UnityEngine;

using System.Collections.Generic;

public class ColorManager : MonoBehaviour {
	
	public Color[] white_lable;
	public Color[] white_lable_outline;
	public Color[] white_icon;
	public Color[] white_glow;
	
	public Color[] white_babckground_detailes;
	public Color[] white_background_master;
	public Color[] white_vignetting;
	
	public Color[] black_lable;
	public Color[] black_lable_outline;
	public Color[] black_icon;
	public Color[] black_glow;
	
	public Color[] black_babckground_detailes;
	public Color[] black_background_master;
	public Color[] black_vignetting;
	
	public Color[] vignetting_2;
	
	private string white_lable_bbc = "453828";
	private string black_lable_bbc = "D6BD92";
	
	private List<ColorItem> colorItems = new List<ColorItem>();
	
	
	public void ColoriseItem(ColorItem it) {
		ApplyColors(it, SessionManager.GetSide());
	}
	
	/// <summary>
	/// Any positive side returns the white string, while zero and negatives return the black one.
	/// </summary>
	public string getLableBBC (int side){
		if (side > 0){
			return white_lable_bbc;
		}else
		{
			return black_lable_bbc;
		}
	}
	
	
	public void ApplyColors (ColorItem it, int side){
		int setColors = SessionManager.GetGameSetColorsId();
		// Set ids 0 and 1 swap palette rows and other ids are used as they stand, so id 1 reads
		// index 0 and id 2 reads index 2.
		if (setColors == 1) {
			setColors = 0;
		}
		else if (setColors == 0) {
			setColors = 1;
		}
		
		if (it.opponent){
			side = -side;
		}
		
		// Only a side of exactly 1 gets white. After the flip, an opponent item in a side 1
		// session has side -1 and takes the black palette.
		if (side == 1) {
			if (it.lable != null) {
				it.lable.color = white_lable[setColors];
				it.lable.effectColor = white_lable_outline[setColors];
			}
			
			if (it.icon != null) {
				it.icon.color = white_icon[setColors];
				// The palette's alpha is replaced by the item's opaque value.
				it.icon.color = new Color(it.icon.color.r, it.icon.color.g, it.icon.color.b, it.opaque);
			}
				
			if (it.glow != null) {
				it.glow.color = white_glow[setColors];
			}
			
			if (it.background_detailes != null) {
				it.background_detailes.color = white_babckground_detailes[setColors];
			}
			
			if (it.background_master != null) {
				it.background_master.color = white_background_master[setColors];
			}
				
			if (it.vignetting_2 != null) {
				it.vignetting_2.color = vignetting_2[setColors];
			}
			
			// Only the first two vignetting sprites are coloured, and both take the same colour.
			if (it.vignetting.Length > 0 && it.vignetting[0] != null) {
				it.vignetting[0].color = white_vignetting[setColors];
			}
			if (it.vignetting.Length > 1 && it.vignetting[1] != null){
				it.vignetting[1].color = white_vignetting[setColors];
			}
			
		}
		else{
			if (it.lable != null) {
				it.lable.color = black_lable[setColors];
				it.lable.effectColor = black_lable_outline[setColors];
			}
			
			if (it.icon != null) {
				it.icon.color = black_icon[setColors];
				it.icon.color = new Color(it.icon.color.r, it.icon.color.g, it.icon.color.b, it.opaque);
			}
				
			if (it.glow != null) {
				it.glow.color = black_glow[setColors];
			}
			
			if (it.background_detailes != null) {
				it.background_detailes.color = black_babckground_detailes[setColors];
			}
			
			if (it.background_master != null) {
				it.background_master.color = black_background_master[setColors];
			}
				
			if (it.vignetting_2 != null) {
				it.vignetting_2.color = vignetting_2[setColors];
			}
			
			if (it.vignetting.Length > 0 && it.vignetting[0] != null) {
				it.vignetting[0].color = black_vignetting[setColors];
			}
			if (it.vignetting.Length > 1 && it.vignetting[1] != null){
				it.vignetting[1].color = black_vignetting[setColors];
			}
		}
		
		//update tne UIButton
		try{
			UIButton button = (UIButton)it.background_master.GetComponent(typeof(UIButton));
			if (button != null){
				// With the collider enabled the colour becomes the button's normal colour;
				// otherwise it becomes the disabled colour at half alpha.
				if (button.GetComponent<Collider>().enabled){
					button.defaultColor = it.background_master.color;
				}else{
					button.disabledColor = new Color(it.background_master.color.r, it.background_master.color.g, it.background_master.color.b, 0.5f);
				}
				// Hover and pressed scale RGB to 90% and 80% and keep alpha: (1, 0.5, 0.2) gives
				// (0.9, 0.45, 0.18) and (0.8, 0.4, 0.16).
				button.hover = new Color(it.background_master.color.r * 0.9f, it.background_master.color.g * 0.9f, it.background_master.color.b * 0.9f, it.background_master.color.a);
				button.pressed = new Color(it.background_master.color.r * 0.8f, it.background_master.color.g * 0.8f, it.background_master.color.b * 0.8f, it.background_master.color.a);
				button.UpdateColor(true);
			}
		}
		catch (System.Exception){
			
		}
		
	
		
	}
}
