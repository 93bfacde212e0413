/*
 * Shows saved replays in pages ("slots") of items_count_max rows. Opening loads the list from
 * ReplayManager, counts the pages and shows page 0, and the next and previous buttons wrap around.
 * Each page rebuild destroys the old rows, clones the hidden template once per replay, fills both
 * player plates and stacks the rows with AddItem. Each row's name holds its replay index, which
 * OnBtnEntry uses to load the chosen replay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuReplay : MonoBehaviour
{
	public MenuManager menuManager;
	public GameObject entry_pfb;
	public Transform root_table;
	/// <summary>
	/// Rows per page, and row height plus gap in local units.
	/// </summary>
	public int items_count_max = 10;
	public float item_height = 30f;
	public float item_height_offset = 5f;
	private int slots_count;
	private int slot_current;
	private List<GameObject> table_items;
	private List<ReplayManager.PgnReplay> replays;
	public	UILabel lbl_slots;
	/// <summary>
	/// Index 0 colours a positive outcome, 1 a zero outcome and 2 an outcome of exactly -1, so at
	/// least three entries are needed.
	/// </summary>
	public	Color[] gameover_colors;
	
	public void OnMenuOpened()
	{
		this.entry_pfb.SetActive(false);
		this.replays = ReplayManager.instance.DeserializeFromXML();
		if (this.replays != null)
		{
			// For example, 23 replays at 10 per page give 3 pages; an empty list gives 0 pages and
			// a label of "1/0".
			this.slots_count = Mathf.CeilToInt((float)this.replays.Count / (float)this.items_count_max);
			this.slot_current = 0;
			this.GetSlotItems(0);
		}
		else
		{
			this.lbl_slots.text = "---";
		}
	}
	
	public void OnMenuClosed()
	{
	}
	
	public void OnBtnSlotNext()
	{
		if (this.replays == null)
		{
			return;
		}
		this.slot_current++;
		// Wraps from the last page to page 0, which also keeps 0 when there are no pages.
		if (this.slot_current > this.slots_count - 1)
		{
			this.slot_current = 0;
		}
		this.GetSlotItems(this.slot_current);
	}
	
	public void OnBtnSlotprew()
	{
		if (this.replays == null)
		{
			return;
		}
		this.slot_current--;
		if (this.slot_current < 0)
		{
			// Max keeps the index at 0 rather than -1 when there are no pages.
			this.slot_current = Mathf.Max(this.slots_count - 1, 0);
		}
		this.GetSlotItems(this.slot_current);
	}
	
	public void GetSlotItems(int slot_id)
	{
		// The label uses slot_current, so callers pass slot_current as slot_id.
		this.lbl_slots.text = (this.slot_current + 1).ToString() + "/" + this.slots_count;
		foreach (Transform t in this.root_table)
		{
			// The template is skipped so it survives for cloning.
			if (t.gameObject != this.entry_pfb)
			{
				UnityEngine.Object.Destroy(t.gameObject);
			}
		}
		this.table_items = new List<GameObject>();
		int items_added = 0;
		// For example, page 2 at 10 per page starts at replay index 20.
		int elem_current = slot_id * this.items_count_max;
		if (this.replays != null)
		{
			for (int i = elem_current; i < elem_current + this.items_count_max; i++)
			{
				if (this.replays.Count <= i)
				{
					break;
				}
				GameObject item = UnityEngine.Object.Instantiate<GameObject>(this.entry_pfb);
				// OnBtnEntry parses this name back into the replay index.
				item.name = i.ToString();
				item.SetActive(true);
				Transform trans_player = item.transform.Find("p1");
				Transform trans_opp = item.transform.Find("p2");
				trans_opp.Find("flag").GetComponent<UISprite>().spriteName = this.replays[i].p2_flag;
				// The same Elo delta is shown on both plates with opposite signs, e.g. outcome -1
				// and delta 12 give the opponent "+12" and the player "-12"; a zero outcome leaves
				// both unsigned.
				string txt_delta_opp = this.replays[i].elo_delta.ToString();
				string txt_delta_player = txt_delta_opp;
				if (this.replays[i].game_outcome != 0f)
				{
					if (this.replays[i].game_outcome < 0f)
					{
						txt_delta_opp = "+" + txt_delta_opp;
						txt_delta_player = "-" + txt_delta_player;
					}
					if (this.replays[i].game_outcome > 0f)
					{
						txt_delta_opp = "-" + txt_delta_opp;
						txt_delta_player = "+" + txt_delta_player;
					}
				}
				trans_player.Find("elo_delta").GetComponent<UILabel>().text = txt_delta_player;
				trans_opp.Find("elo_delta").GetComponent<UILabel>().text = txt_delta_opp;
				trans_player.Find("name").GetComponent<UILabel>().text = SessionManager.GetPlayerName(false);
				trans_player.Find("loc").GetComponent<UILabel>().text = SessionManager.GetLocCity();
				trans_opp.Find("name").GetComponent<UILabel>().text = this.replays[i].p2_name;
				trans_opp.Find("loc").GetComponent<UILabel>().text = this.replays[i].p2_loc;
				// Times are stored as strings of seconds, e.g. 3725 shows as 01:02:05.
				int time_p1 = int.Parse(this.replays[i].p1_time);
				trans_player.Find("time").GetComponent<UILabel>().text = string.Format("{0:00}:{1:00}:{2:00}", time_p1 / 3600, time_p1 / 60 % 60, time_p1 % 60);
				int time_p2 = int.Parse(this.replays[i].p2_time);
				trans_opp.Find("time").GetComponent<UILabel>().text = string.Format("{0:00}:{1:00}:{2:00}", time_p2 / 3600, time_p2 / 60 % 60, time_p2 % 60);
				trans_player.Find("flag").GetComponent<UISprite>().spriteName = SessionManager.GetFlagCode(false).ToLower();
				trans_opp.Find("flag").GetComponent<UISprite>().spriteName = this.replays[i].p2_flag.ToLower();
				Color p1plate = trans_player.Find("BG").GetComponent<UISprite>().color;
				Color p2plate = trans_opp.Find("BG").GetComponent<UISprite>().color;
				// The template's layout suits player_side 1. For any other side, the plate colours
				// swap, the text takes the original plate colours, and the knight icons swap.
				if (this.replays[i].player_side != 1)
				{
					trans_player.Find("BG").GetComponent<UISprite>().color = p2plate;
					trans_opp.Find("BG").GetComponent<UISprite>().color = p1plate;
					trans_player.Find("loc").GetComponent<UILabel>().color = p1plate;
					trans_opp.Find("loc").GetComponent<UILabel>().color = p2plate;
					trans_player.Find("elo_delta").GetComponent<UILabel>().color = p1plate;
					trans_opp.Find("elo_delta").GetComponent<UILabel>().color = p2plate;
					trans_player.Find("time").GetComponent<UILabel>().color = p1plate;
					trans_opp.Find("time").GetComponent<UILabel>().color = p2plate;
					trans_player.Find("icon_knight").GetComponent<UISprite>().spriteName = "gfx_knight_dark";
					trans_opp.Find("icon_knight").GetComponent<UISprite>().spriteName = "gfx_knight_white";
				}
				// The timestamp is read as whole seconds counted from DateTime's zero point, 1
				// January of year 1.
				DateTime timestampData = new DateTime(this.replays[i].timestamp * TimeSpan.TicksPerSecond);
				string txt = timestampData.ToString("MMMM dd, yyyy");
				item.transform.Find("lbl_timestamp").GetComponent<UILabel>().text = txt;
				item.transform.Find("item_num").GetComponent<UILabel>().text = "#" + (i + 1).ToString();
				UISprite versus_bg = item.transform.Find("versus_bg").GetComponent<UISprite>();
				if (this.replays[i].game_outcome > 0f)
				{
					versus_bg.color = this.gameover_colors[0];
				}
				if (this.replays[i].game_outcome == 0f)
				{
					versus_bg.color = this.gameover_colors[1];
				}
				if (this.replays[i].game_outcome == -1f)
				{
					versus_bg.color = this.gameover_colors[2];
				}
				this.AddItem(item);
				items_added++;
				if (items_added >= this.items_count_max)
				{
					break;
				}
			}
		}
	}
	
	public void AddItem(GameObject item)
	{
		item.transform.parent = this.root_table;
		item.transform.localScale = Vector3.one;
		Vector3 pos = this.entry_pfb.transform.localPosition;
		// Rows stack below the template's position, e.g. the third row (two already added) sits 70
		// units lower at the default sizes.
		pos.y -= (this.item_height + this.item_height_offset) * this.table_items.Count;
		item.transform.localPosition = pos;
		this.table_items.Add(item);
	}
	
	private void Update()
	{
	}
	
	/// <summary>
	/// The button must be the row object itself, since its name is the replay index.
	/// </summary>
	public void OnBtnEntry(GameObject btn)
	{
		ReplayManager.pgnReplay_loaded = this.replays[int.Parse(btn.name)];
		this.menuManager.OnReplaySelected();
		SessionManager.SetLogScreen("OnReplaySelected");
	}
}
