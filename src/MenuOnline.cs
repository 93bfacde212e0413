/*
 * Runs the online lobby screen. While ready, each frame checks whether the connection is down or
 * the lobby list is empty, shows a searching indicator, and reconnects to the lobby after too long
 * searching or too long without list activity. Lobby callbacks pass player entries to the
 * ScrollManager and reset the activity timer. A match starts through a handshake. The requesting
 * side (Tx) sends "request_to_play", the receiving side (Rx) answers "handshake_request" on
 * accept, and Tx confirms with "handshake_processed" before both open the game popup. Every step
 * reads the opponent from SessionManager's online game info.
 */
using UnityEngine;

public class MenuOnline : MonoBehaviour
{
	/// <summary>
	/// Fetched in Start and used only to send chat bans.
	/// </summary>
	private RFC_Manager rfcManager;
	public	MenuManager menuManager;
	public	ScrollManager scroll;
	public mItem_Modes requset_tx_mode;
	public	UITextList chatList;
	public	GameObject status_searching;
	/// <summary>
	/// Set by OnMenuOpened and cleared on close or once a handshake completes; while false, Update
	/// skips all lobby timing and reconnect logic.
	/// </summary>
	public	bool ready;
	public	Color btn_swich_dark;
	public	Color btn_swich_light;
	public	Transform requset_tx_entryRoot;
	public	Transform requset_rx_entryRoot;
	public	GameObject btn_fb_login;
	public	GameObject btn_fb_invite;
	public	GameObject btn_fb_request;
	public	GameObject fb_root;
	public	BoxCollider chat_input;
	public	UISprite char_inpur_spr;
	public	UILabel lbl_fb_chat_requredMessage;
	public	UIButton btn_automatch;
	/// <summary>
	/// Seconds the list has shown entries with no add, remove or request event; each of those
	/// handlers resets it to 0.
	/// </summary>
	private float lobby_list_uptime;
	/// <summary>
	/// Seconds spent continuously searching; any frame with entries resets it.
	/// </summary>
	private float t_offline;
	public	float tLogSpentInLobby;
	/// <summary>
	/// True when disconnected or when connected but the list holds no entries.
	/// </summary>
	private bool search_active;
	
	private void Start()
	{
		NetConnector.instance.InitLobbyOpen(this);
		this.rfcManager = RFC_Manager.instance;
		this.btn_fb_login.SetActive(false);
		this.btn_fb_invite.SetActive(false);
		this.btn_fb_request.SetActive(false);
	}
	
	private void Update()
	{
		if (this.ready)
		{
			this.tLogSpentInLobby += Time.deltaTime;
			// A lost connection clears the list so stale players vanish; a live connection with an
			// empty list still counts as searching.
			if (!NetConnector.instance.GetConnectionStatus(true))
			{
				this.search_active = true;
				this.scroll.LobbyEntrysClear();
			}
			else
			{
				this.search_active = !this.scroll.IsAnyEntrys();
			}
			if (this.search_active)
			{
				this.t_offline += Time.deltaTime;
			}
			else
			{
				this.lobby_list_uptime += Time.deltaTime;
				this.t_offline = 0f;
			}
			// For example, 10.5 s of searching or 600 s of an unchanged list forces a reconnect;
			// both timers go to 0 so the next frame does not fire again.
			if (this.t_offline > 10f || this.lobby_list_uptime > 600f)
			{
				this.t_offline = 0f;
				this.lobby_list_uptime = 0f;
				if (SessionManager.registered)
				{
					NetConnector.instance.SetNetConnection(NetConnector.ConnectionType.Lobby);
				}
				else
				{
					NetConnector.instance.SetNetConnection(NetConnector.ConnectionType.LobbyRegister);
				}
			}
			this.status_searching.SetActive(this.search_active);
		}
		// Sits outside the ready check, so the automatch button and Facebook panel follow
		// registration state even while the lobby is closed.
		if (SessionManager.registered)
		{
			this.btn_automatch.isEnabled = true;
			this.fb_root.SetActive(!SessionManager.fb_disabled);
		}
		else
		{
			this.btn_automatch.isEnabled = false;
			this.fb_root.SetActive(false);
		}
	}
	
	public void RecieveChatMessage(string message)
	{
		this.chatList.Add(message);
	}
	
	/// <summary>
	/// Resets timers and list and clears the Photon alternative and automatch room before
	/// connecting. The local player's own entry is added after the list is cleared so it is not
	/// wiped.
	/// </summary>
	public void OnMenuOpened()
	{
		this.tLogSpentInLobby = 0f;
		this.scroll.LobbyEntrysClear();
		this.lobby_list_uptime = 0f;
		SessionManager.SetPhAlternative(false);
		SessionManager.SetRoomToJoinAutomach(string.Empty);
		if (SessionManager.registered)
		{
			NetConnector.instance.SetNetConnection(NetConnector.ConnectionType.Lobby);
		}
		else
		{
			NetConnector.instance.SetNetConnection(NetConnector.ConnectionType.LobbyRegister);
		}
		this.ready = true;
		NetConnector.PlayerData localPlayer = NetConnector.instance.NameToPlayerData(NetConnector.instance.RawPlayerName(), NetConnector.NetType.Tnet);
		this.scroll.AddLocalPlayerEntry(localPlayer);
		this.chatList.Clear();
	}
	
	public void OnMenuClosed()
	{
		this.ready = false;
		NetConnector.instance.SetNetConnection(NetConnector.ConnectionType.DISCONNECTED);
	}
	
	/// <summary>
	/// A null array adds nothing but still resizes the slider.
	/// </summary>
	public void LobbyEntryAddSourceList(string[] name_raw, NetConnector.NetType n_type)
	{
		if (name_raw != null)
		{
			for (int i = 0; i < name_raw.Length; i++)
			{
				this.LobbyEntryAddSource(name_raw[i], n_type);
			}
		}
		this.scroll.SetSliderSize();
	}
	
	public void LobbyEntryAddSource(string name_raw, NetConnector.NetType n_type)
	{
		this.lobby_list_uptime = 0f;
		this.scroll.LobbyEntryAddSource(name_raw, n_type);
	}
	
	public void LobbyEntryRemoveSource(string name_raw, NetConnector.NetType n_type)
	{
		this.lobby_list_uptime = 0f;
		this.scroll.LobbyEntryRemoveSource(name_raw, n_type);
	}
	
	/// <summary>
	/// Unlike single add/remove, this does not reset the activity timer.
	/// </summary>
	public void LobbyEntryRemoveSourceList(NetConnector.NetType n_type)
	{
		this.scroll.LobbyEntryRemoveSourceList(n_type);
	}
	
	/// <summary>
	/// Copies the agreed side, opponent Elo and time control from the online game info into session
	/// settings and saves them without clearing the list of games.
	/// </summary>
	public void ReadyToGame()
	{
		this.scroll.LobbyEntrysClear();
		this.lobby_list_uptime = 0f;
		SessionManager.SetSide(SessionManager.instance.GetOnlineGameInfo().player_side);
		SessionManager.SetOpponentElo(SessionManager.instance.GetOnlineGameInfo().player_opponent.elo);
		SessionManager.SetTimer(SessionManager.instance.GetOnlineGameInfo().time_limit, SessionManager.instance.GetOnlineGameInfo().time_movemax, SessionManager.instance.GetOnlineGameInfo().time_move_incr);
		SessionManager.SaveGameOptions(false);
	}
	
	/// <summary>
	/// Ignored while a menu animation runs, another popup is open, or the name does not resolve to
	/// player data. The receiver uses its own side, its own time control and ports, and its own
	/// unique id as the Photon room.
	/// </summary>
	public void RequestPlay_Rx(string _nameraw, NetConnector.NetType n_type)
	{
		this.lobby_list_uptime = 0f;
		if (this.menuManager.animation_in_progress || this.menuManager.popup_opened != MenuManager.PopUpMenu.NONE)
		{
			return;
		}
		NetConnector.PlayerData playerData = NetConnector.instance.NameToPlayerData(_nameraw, n_type);
		if (playerData == null)
		{
			return;
		}
		QuariLin.OnlineGameInfo info = new QuariLin.OnlineGameInfo();
		info.player_side = SessionManager.GetSide();
		info.player_opponent = playerData;
		info.tnet_port_id = SessionManager.GetPortID(NetConnector.NetType.Tnet, false);
		info.ph_port_id = SessionManager.GetPortID(NetConnector.NetType.Photon, false);
		info.ph_server_id = PhotonNetworkManager.instance.GetServerMain();
		info.ph_room_id = SessionManager.GetPlayerUniq();
		info.time_limit = SessionManager.timeControl_menu.time_limit;
		info.time_movemax = SessionManager.timeControl_menu.time_movemax;
		info.time_move_incr = SessionManager.timeControl_menu.time_move_incr;
		// Opponents below game version 8, or a disabled separate-channel option, share the fixed
		// OnlineGame channel. Otherwise the channel is the decimal digits of both ports joined,
		// e.g. TNet port 5127 and Photon id 3 give 51273.
		if (playerData.gameversion < 8 || !SessionManager.tn_separate_online_channel)
		{
			info.tnet_channel_id = (int)NetworkManager.channels.OnlineGame;
		}
		else
		{
			string tnetPort = info.tnet_port_id.ToString();
			string phPort = info.ph_port_id.ToString();
			info.tnet_channel_id = int.Parse(tnetPort + phPort);
		}
		SessionManager.instance.SetOnlineGameInfo(info);
		this.menuManager.OpenPopup(MenuManager.PopUpMenu.RequsetPlay_Rx);
		// Fills the receive popup's player card with the requesting player.
		this.scroll.pfb_playerEntry_rx.player_data = playerData;
		this.scroll.pfb_playerEntry_rx.Init(null, false, true);
		this.scroll.pfb_playerEntry_rx.UpdateStats();
	}
	
	/// <summary>
	/// Looks the name up in the current lobby list; chat lines use NGUI colour markup, [RRGGBB] to
	/// start and [-] to end.
	/// </summary>
	public void BanTargetPlayerByName(string target_name)
	{
		ScrollManager.PlayerEntry entry = this.scroll.FindEntryByName(target_name);
		if (entry != null)
		{
			this.rfcManager.DoChatBan(entry.player_data.id_uniq);
			this.chatList.Add("[FF0000]Banned:[-][739E0E] " + target_name + "[-]");
		}
		else
		{
			this.chatList.Add("[FF0000]NOT FOUND:[-][739E0E] " + target_name + "[-]");
		}
	}
	
	/// <summary>
	/// The pressed button's grandparent carries the player entry. The sender mirrors the receiver:
	/// opposite side (opponent side 1 gives -1), the opponent's time control and ports, and the
	/// opponent's unique id as room. This lets both ends derive the same channel and room.
	/// </summary>
	public void RequetPlay_Tx(GameObject button)
	{
		this.lobby_list_uptime = 0f;
		if (this.menuManager.animation_in_progress || this.menuManager.popup_opened != MenuManager.PopUpMenu.NONE)
		{
			return;
		}
		NetConnector.PlayerData opponent = button.transform.parent.parent.GetComponent<mItem_PlayerEntry>().player_data;
		QuariLin.OnlineGameInfo info = new QuariLin.OnlineGameInfo();
		info.player_opponent = opponent;
		info.player_side = -opponent.side;
		info.tnet_port_id = opponent.self_tnet_port_id;
		info.ph_port_id = opponent.photon_multiplayer_id;
		info.ph_server_id = PhotonNetworkManager.instance.GetServerMain();
		info.ph_room_id = opponent.id_uniq;
		info.time_limit = opponent.time_limit;
		info.time_movemax = opponent.time_movemax;
		info.time_move_incr = opponent.time_move_incr;
		if (opponent.gameversion < 8 || !SessionManager.tn_separate_online_channel)
		{
			info.tnet_channel_id = (int)NetworkManager.channels.OnlineGame;
		}
		else
		{
			string tnetPort = info.tnet_port_id.ToString();
			string phPort = info.ph_port_id.ToString();
			info.tnet_channel_id = int.Parse(tnetPort + phPort);
		}
		SessionManager.instance.SetOnlineGameInfo(info);
		// Sent after the info is stored, so the id read back is the opponent just chosen.
		NetConnector.instance.LobbyRequestOut(SessionManager.instance.GetOnlineGameInfo().player_opponent.id_uniq, "request_to_play");
		this.menuManager.OpenPopup(MenuManager.PopUpMenu.RequsetPlay_Tx);
		// Mode 1 is shown while waiting; RquestPlay_Tx_Declined switches to mode 2.
		this.requset_tx_mode.SwitchMenuMode(1);
		this.scroll.pfb_playerEntry_tx.player_data = opponent;
		this.scroll.pfb_playerEntry_tx.Init(null, false, true);
		this.scroll.pfb_playerEntry_tx.UpdateStats();
	}
	
	/// <summary>
	/// Accepting only sends handshake_request; the popup stays open until the sender's
	/// handshake_processed reaches RequetPlay_Rx_processed.
	/// </summary>
	public void RequetPlay_Rx_accept()
	{
		NetConnector.instance.LobbyRequestOut(SessionManager.instance.GetOnlineGameInfo().player_opponent.id_uniq, "handshake_request");
		SessionManager.SetLogScreen("STARTGAME: SEND_handshake_request");
	}
	
	/// <summary>
	/// Acts only on a message from the stored opponent while the receive popup is still open, so
	/// late or foreign messages are dropped. Clearing ready stops Update from reconnecting during
	/// game start.
	/// </summary>
	public void RequetPlay_Rx_processed(string sender_nameraw, NetConnector.NetType n_type)
	{
		NetConnector.PlayerData sender = NetConnector.instance.NameToPlayerData(sender_nameraw, n_type);
		if (sender != null && sender.id_uniq == SessionManager.instance.GetOnlineGameInfo().player_opponent.id_uniq && this.menuManager.popup_opened == MenuManager.PopUpMenu.RequsetPlay_Rx)
		{
			this.ready = false;
			this.menuManager.PopupOnlineToPlay(MenuManager.PopUpMenu.RequsetPlay_Rx, false);
			SessionManager.SetLogScreen("STARTGAME: RECIEVED_handshake_processed");
		}
	}
	
	/// <summary>
	/// The sender's half of the handshake. It confirms with handshake_processed and starts the
	/// game, passing true to PopupOnlineToPlay where the receiver passes false.
	/// </summary>
	public void RequetPlay_Tx_handshake(string sender_nameraw, NetConnector.NetType n_type)
	{
		NetConnector.PlayerData sender = NetConnector.instance.NameToPlayerData(sender_nameraw, n_type);
		if (sender != null && sender.id_uniq == SessionManager.instance.GetOnlineGameInfo().player_opponent.id_uniq && this.menuManager.popup_opened == MenuManager.PopUpMenu.RequsetPlay_Tx)
		{
			this.ready = false;
			NetConnector.instance.LobbyRequestOut(SessionManager.instance.GetOnlineGameInfo().player_opponent.id_uniq, "handshake_processed");
			this.menuManager.PopupOnlineToPlay(MenuManager.PopUpMenu.RequsetPlay_Tx, true);
			SessionManager.SetLogScreen("STARTGAME: SEND_handshake_processed");
		}
	}
	
	/// <summary>
	/// Declining closes the popup and tells the sender, whose RquestPlay_Tx_Declined then shows the
	/// declined mode.
	/// </summary>
	public void RequetPlay_Rx_cancell()
	{
		this.menuManager.ClosePopup(MenuManager.PopUpMenu.RequsetPlay_Rx);
		NetConnector.instance.LobbyRequestOut(SessionManager.instance.GetOnlineGameInfo().player_opponent.id_uniq, "request_declined");
		SessionManager.SetLogScreen("STARTGAME: SEND_request_declined");
	}
	
	public void RequetPlay_Tx_cancell()
	{
		NetConnector.instance.LobbyRequestOut(SessionManager.instance.GetOnlineGameInfo().player_opponent.id_uniq, "request_drop");
		this.menuManager.ClosePopup(MenuManager.PopUpMenu.RequsetPlay_Tx);
		SessionManager.SetLogScreen("STARTGAME: SEND_request_drop");
	}
	
	public void RquestPlay_Tx_Declined()
	{
		this.requset_tx_mode.SwitchMenuMode(2);
	}
	
	/// <summary>
	/// Closes the receive popup, with no message sent back.
	/// </summary>
	public void RequetPlay_Rx_drop()
	{
		this.menuManager.ClosePopup(MenuManager.PopUpMenu.RequsetPlay_Rx);
	}
	
	public void OnButtonUpdateApp()
	{
	}
}
