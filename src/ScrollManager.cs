/*
 * Keeps a pool of lobby player entries fed from two network sources and shows a window of them in
 * a fixed set of on-screen slots driven by a scroll bar. Lobby calls set or clear per-source flags
 * on an entry, and an entry leaves the pool only once neither flag is set. Each entry remembers
 * the absolute list position it was given in target_slot, where -1 means unplaced. CheckSlots
 * fills empty slots every frame, and ScrollPlist redraws all slots from the scroll offset. Start
 * must run before the other methods touch entry_slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScrollManager : MonoBehaviour
{
	public GameObject sys;

	private mItem_PlayerEntry[] entry_slots;

	public mItem_PlayerEntry pfb_playerEntry;

	public mItem_PlayerEntry pfb_playerEntry_tx;

	public mItem_PlayerEntry pfb_playerEntry_rx;

	public Transform pEntrysListRoot;

	public UIScrollBar slider_pEntrysList;

	public float entrys_t_destroy;

	/// <summary>
	/// Starts at 40, but SetSliderSize overwrites it with the pool count; ScrollPlist only reads
	/// the bar when it exceeds view_entrys.
	/// </summary>
	private int max_entrys = 40;

	/// <summary>
	/// Number of slot objects created in Start, so the number of rows visible at once.
	/// </summary>
	private int view_entrys = 8;

	private float t_listScroll = 999f;

	private float entry_offset = 210f;

	private float entry_top_pos = 692f;

	private float entry_offset_x;

	private int entrys_buffer;

	private float slider_size;

	private float slider_snap;

	/// <summary>
	/// Absolute list index shown in slot 0; slot i shows index i plus this value.
	/// </summary>
	private int entrys_scroll_offset;

	private NetConnector.PlayerData player_local_entry;

	private List<ScrollManager.PlayerEntry> players_pool = new List<ScrollManager.PlayerEntry>();

	private void Update()
	{
		this.CheckSlots();
	}

	private void Start()
	{
		this.pfb_playerEntry.gameObject.SetActive(false);
		Vector3 localPosition = this.pfb_playerEntry.transform.localPosition;
		this.entry_slots = new mItem_PlayerEntry[this.view_entrys];
		for (int i = 0; i < this.entry_slots.Length; i++)
		{
			GameObject clone = UnityEngine.Object.Instantiate(this.pfb_playerEntry.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
			clone.SetActive(true);
			this.entry_slots[i] = clone.GetComponent<mItem_PlayerEntry>();
			this.entry_slots[i].Init(this.sys, false, false);
			// Rows are stacked downward: slot i sits at y = 692 - 210*i, so slot 7 ends at -778.
			localPosition.y = this.entry_top_pos - i * this.entry_offset;
			clone.transform.parent = this.pEntrysListRoot;
			clone.transform.localScale = Vector3.one;
			clone.transform.localPosition = localPosition;
		}
		this.slider_pEntrysList.value = 0f;
		this.ScrollPlist();
		// Registered after the first ScrollPlist call, so only later bar moves trigger redraws
		// through this callback.
		EventDelegate.Add(this.slider_pEntrysList.onChange, new EventDelegate.Callback(this.ScrollPlist));
	}

	public void AddLocalPlayerEntry(NetConnector.PlayerData p_data)
	{
		this.player_local_entry = p_data;
	}

	private void EntryAddToBuffer(NetConnector.PlayerData p_data)
	{
		// Re-adding the same id_uniq replaces the old entry, so the new one goes to the end with
		// target_slot -1 and is placed again.
		ScrollManager.PlayerEntry playerEntry = this.players_pool.Find((ScrollManager.PlayerEntry x) => x.player_data.id_uniq == p_data.id_uniq);
		if (playerEntry != null)
		{
			this.players_pool.Remove(playerEntry);
		}
		ScrollManager.PlayerEntry item = new ScrollManager.PlayerEntry
		{
			player_data = p_data
		};
		this.players_pool.Add(item);
	}

	public void EntryRemoveFromBuffer(ScrollManager.PlayerEntry pEntry)
	{
		ScrollManager.PlayerEntry playerEntry = this.players_pool.Find((ScrollManager.PlayerEntry x) => x.player_data.id_uniq == pEntry.player_data.id_uniq);
		if (playerEntry != null)
		{
			// Only clears an on-screen slot when the entry's position falls inside the current
			// window; the slot check keeps the index within entry_slots.
			if (pEntry.target_slot >= this.entrys_scroll_offset && pEntry.target_slot <= this.entrys_scroll_offset + this.max_entrys)
			{
				int slot = pEntry.target_slot - this.entrys_scroll_offset;
				if (slot < this.entry_slots.Length)
				{
					this.entry_slots[slot].RemovePlayer(false);
				}
			}
			this.players_pool.Remove(playerEntry);
		}
	}

	private void CheckSlots()
	{
		for (int i = 0; i < this.entry_slots.Length; i++)
		{
			if (this.entry_slots[i].IsEmpty())
			{
				// Each empty slot takes the first unplaced entry in pool order and fixes its
				// absolute position from the current scroll offset.
				ScrollManager.PlayerEntry playerEntry = this.players_pool.Find((ScrollManager.PlayerEntry x) => x.target_slot == -1);
				if (playerEntry != null)
				{
					playerEntry.target_slot = i + this.entrys_scroll_offset;
					this.entry_slots[i].AddPlayer(playerEntry.player_data, false);
				}
			}
		}
	}

	public void LobbyEntryAddSource(string name_raw, NetConnector.NetType n_type)
	{
		string uniq = NetConnector.instance.NameToUniq(name_raw);
		// Skips the local player's own id, which is id_uniq plus id_session, and names that yield
		// no id.
		if (uniq != SessionManager.id_uniq + SessionManager.id_session && !string.IsNullOrEmpty(uniq))
		{
			ScrollManager.PlayerEntry playerEntry = this.FindEntry(uniq);
			if (playerEntry != null)
			{
				if (n_type == NetConnector.NetType.Tnet || n_type == NetConnector.NetType.All)
				{
					playerEntry.player_data.source_tnet = true;
				}
				if (n_type == NetConnector.NetType.Photon || n_type == NetConnector.NetType.All)
				{
					playerEntry.player_data.source_photon = true;
				}
			}
			else
			{
				NetConnector.PlayerData playerData = NetConnector.instance.NameToPlayerData(name_raw, n_type);
				// New entries are built from the raw name; null results and names containing the
				// filter text are dropped.
				if (playerData != null && !playerData.name.Contains("ALIENFORCE"))
				{
					this.EntryAddToBuffer(playerData);
				}
			}
		}
	}

	public void LobbyEntryRemoveSource(string name_raw, NetConnector.NetType n_type)
	{
		string uniq = NetConnector.instance.NameToUniq(name_raw);
		if (string.IsNullOrEmpty(uniq))
		{
			return;
		}
		ScrollManager.PlayerEntry playerEntry = this.FindEntry(uniq);
		if (playerEntry != null)
		{
			// Unlike adding, NetType.All clears neither flag here, so the entry is only removed if
			// both flags were already false.
			if (n_type == NetConnector.NetType.Tnet)
			{
				playerEntry.player_data.source_tnet = false;
			}
			if (n_type == NetConnector.NetType.Photon)
			{
				playerEntry.player_data.source_photon = false;
			}
			if (!playerEntry.player_data.source_tnet && !playerEntry.player_data.source_photon)
			{
				this.EntryRemoveFromBuffer(playerEntry);
			}
		}
	}

	public void LobbyEntryRemoveSourceList(NetConnector.NetType n_type)
	{
		// Iterates backward because EntryRemoveFromBuffer can remove the current item from
		// players_pool.
		for (int i = this.players_pool.Count - 1; i >= 0; i--)
		{
			if (n_type == NetConnector.NetType.Tnet)
			{
				this.players_pool[i].player_data.source_tnet = false;
			}
			if (n_type == NetConnector.NetType.Photon)
			{
				this.players_pool[i].player_data.source_photon = false;
			}
			if (!this.players_pool[i].player_data.source_tnet && !this.players_pool[i].player_data.source_photon)
			{
				this.EntryRemoveFromBuffer(this.players_pool[i]);
			}
		}
	}

	public void SetEntryBusy(string uniq1, string uniq2, bool state)
	{
		for (int i = 0; i < this.entry_slots.Length; i++)
		{
			if (!this.entry_slots[i].IsEmpty() && this.entry_slots[i].player_data != null && (this.entry_slots[i].player_data.id_uniq == uniq1 || this.entry_slots[i].player_data.id_uniq == uniq2))
			{
				this.entry_slots[i].SetBusyState(state);
			}
		}
	}

	public ScrollManager.PlayerEntry FindEntry(string uniq)
	{
		return this.players_pool.Find((ScrollManager.PlayerEntry x) => x.player_data.id_uniq == uniq);
	}

	public ScrollManager.PlayerEntry FindEntryByName(string name)
	{
		return this.players_pool.Find((ScrollManager.PlayerEntry x) => x.player_data.name.Contains(name));
	}

	public bool IsAnyEntrys()
	{
		return this.players_pool.Count > 0;
	}

	public void LobbyEntrysClear()
	{
		for (int i = 0; i < this.entry_slots.Length; i++)
		{
			this.entry_slots[i].RemovePlayer(true);
		}
	}

	public void SetSliderSize()
	{
		// Call after the pool changes so the bar's steps and size match its count.
		this.max_entrys = this.players_pool.Count;
		this.slider_pEntrysList.numberOfSteps = this.max_entrys - this.view_entrys;
		// Bar size is view divided by count: 8 visible out of 32 entries gives 0.25, and
		// numberOfSteps becomes 24.
		this.slider_size = 1f / ((float)this.max_entrys / this.view_entrys);
		this.slider_pEntrysList.barSize = this.slider_size;
	}

	public void ScrollPlist()
	{
		if (this.max_entrys > this.view_entrys)
		{
			// Maps the bar value to a row offset: with 24 steps, the value is divided by 1/23, so
			// value 1 gives offset 23 and value 0.5 rounds 11.5 to 12.
			float position = this.slider_pEntrysList.value / (1f / (this.slider_pEntrysList.numberOfSteps - 1f));
			this.entrys_scroll_offset = Mathf.RoundToInt(position);
		}
		if (this.players_pool.Count == 0)
		{
			return;
		}
		for (int i = 0; i < this.entry_slots.Length; i++)
		{
			this.entry_slots[i].RemovePlayer(true);
			// Absolute index 0 is reserved for the local player, shown greyed out with its button
			// collider disabled.
			if (i + this.entrys_scroll_offset == 0)
			{
				this.entry_slots[i].AddPlayer(this.player_local_entry, true);
				this.entry_slots[i].btn_coll.enabled = false;
				this.entry_slots[i].Background.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			}
			else
			{
				// Prefers the entry already placed at this absolute index; otherwise the first
				// unplaced entry claims it.
				ScrollManager.PlayerEntry playerEntry = this.players_pool.Find((ScrollManager.PlayerEntry x) => x.target_slot == i + this.entrys_scroll_offset);
				if (playerEntry == null)
				{
					playerEntry = this.players_pool.Find((ScrollManager.PlayerEntry x) => x.target_slot == -1);
					if (playerEntry != null)
					{
						playerEntry.target_slot = i + this.entrys_scroll_offset;
					}
				}
				if (playerEntry != null)
				{
					this.entry_slots[i].AddPlayer(playerEntry.player_data, true);
				}
			}
		}
	}

	public class PlayerEntry
	{
		public NetConnector.PlayerData player_data;

		public int target_slot = -1;
	}
}
