using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuTable : MonoBehaviour
{
	public Transform root_table;
	public UISprite table_frame_sprite;
	public UIScrollBar table_scroll;
	private List<GameObject> table_items = new List<GameObject>();
	private int table_colums;
	private int table_raws;
	private Vector2 item_dimentions = Vector3.one;
	private Vector2 item_offset_dimentions = Vector3.one;
	private float root_table_offset_initial;
	
	public void Init(int _table_colums, int _table_raws, Vector2 _item_dimentions, Vector2 _item_offset_dimentions)
	{
		this.root_table_offset_initial = this.root_table.localPosition.y;
		this.table_colums = _table_colums;
		this.table_raws = _table_raws;
		this.item_dimentions = _item_dimentions;
		this.item_offset_dimentions = _item_offset_dimentions;
	}
	
	public void AddItem(GameObject item)
	{
		// New items move down from their own current local position, one row per item already in
		// the table.
		item.transform.parent = this.root_table;
		item.transform.localScale = Vector3.one;
		Vector3 temp = item.transform.localPosition;
		temp.y -= (this.item_dimentions.y + this.item_offset_dimentions.y) * (float)this.table_items.Count;
		item.transform.localPosition = temp;
		this.table_items.Add(item);
	}
	
	public void RemoveItem(GameObject item)
	{
		foreach (GameObject b in this.table_items)
		{
			// Every item below the removed one moves up one row to close the gap.
			if (b.transform.localPosition.y < item.transform.localPosition.y)
			{
				Vector3 localPosition = b.transform.localPosition;
				localPosition.y += this.item_dimentions.y + this.item_offset_dimentions.y;
				b.transform.localPosition = localPosition;
			}
		}
		this.table_items.Remove(item);
		UnityEngine.Object.Destroy(item.gameObject);
	}
	
	public void RemoveAllItems()
	{
		foreach (GameObject o in this.table_items)
		{
			UnityEngine.Object.Destroy(o);
		}
		this.table_items = new List<GameObject>();
	}
	
	private void Update()
	{
		float sizeFrame = this.table_frame_sprite.localSize.y;
		// Content height is clamped to at least 1 so an empty table does not divide by zero.
		float countent_size = (this.item_dimentions.y + this.item_offset_dimentions.y) * (float)this.table_items.Count;
		countent_size = Mathf.Clamp(countent_size, 1f, 100000f);
		float bar_size = sizeFrame / countent_size;
		this.table_scroll.barSize = bar_size;
		// Scrolling only moves the root when the content is taller than the frame: 500 content in
		// a 300 frame at value 0.5 shifts the root up 100. Otherwise the root goes back to its start.
		if (countent_size > sizeFrame)
		{
			float temp = (countent_size - sizeFrame) * this.table_scroll.value;
			Vector3 localPosition = this.root_table.transform.localPosition;
			localPosition.y = temp + this.root_table_offset_initial;
			this.root_table.transform.localPosition = localPosition;
		}
		else
		{
			Vector3 localPosition = this.root_table.transform.localPosition;
			localPosition.y = this.root_table_offset_initial;
			this.root_table.transform.localPosition = localPosition;
		}
	}
}
