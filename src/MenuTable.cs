/*
 * Lays out a vertical list inside a scroll frame. Init records the root's starting height and the
 * row and gap sizes, and must run before AddItem or rows are spaced by the 1x1 defaults. AddItem
 * stacks rows downward, RemoveItem closes the gap left by a row, and Update sizes the scrollbar
 * and scrolls the root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuTable : MonoBehaviour
{
	public Transform root_table;
	public UISprite table_frame_sprite;
	public UIScrollBar table_scroll;
	private List<GameObject> table_items = new List<GameObject>();
	private int table_columns;
	private int table_rows;
	private Vector2 item_dimensions = Vector3.one;
	private Vector2 item_offset_dimensions = Vector3.one;
	private float root_table_offset_initial;
	
	public void Init(int _table_columns, int _table_rows, Vector2 _item_dimensions, Vector2 _item_offset_dimensions)
	{
		this.root_table_offset_initial = this.root_table.localPosition.y;
		this.table_columns = _table_columns;
		this.table_rows = _table_rows;
		this.item_dimensions = _item_dimensions;
		this.item_offset_dimensions = _item_offset_dimensions;
	}
	
	public void AddItem(GameObject item)
	{
		item.transform.parent = this.root_table;
		item.transform.localScale = Vector3.one;
		Vector3 temp = item.transform.localPosition;
		// The offset is added to the item's own local position, so that position acts as the base
		// for row 0.
		temp.y -= (this.item_dimensions.y + this.item_offset_dimensions.y) * this.table_items.Count;
		item.transform.localPosition = temp;
		this.table_items.Add(item);
	}
	
	public void RemoveItem(GameObject item)
	{
		// Rows lower than the removed one (smaller y) move up by one row height plus gap.
		foreach (GameObject b in this.table_items)
		{
			if (b.transform.localPosition.y < item.transform.localPosition.y)
			{
				Vector3 localPosition = b.transform.localPosition;
				localPosition.y += this.item_dimensions.y + this.item_offset_dimensions.y;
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
		float content_size = (this.item_dimensions.y + this.item_offset_dimensions.y) * this.table_items.Count;
		// The clamp avoids dividing by zero when empty. Bar size is frame over content, e.g. 300 /
		// 500 = 0.6, and exceeds 1 when the content fits.
		content_size = Mathf.Clamp(content_size, 1f, 100000f);
		this.table_scroll.barSize = sizeFrame / content_size;
		// Scrolling only moves the root when the content is taller than the frame: 500 content in
		// a 300 frame at value 0.5 shifts the root up 100. Otherwise the root goes back to its start.
		if (content_size > sizeFrame)
		{
			float scroll_offset = (content_size - sizeFrame) * this.table_scroll.value;
			Vector3 localPosition = this.root_table.transform.localPosition;
			localPosition.y = scroll_offset + this.root_table_offset_initial;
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
