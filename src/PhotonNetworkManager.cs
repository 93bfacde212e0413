/*
 * Keeps one persistent Photon client connected to a chosen server and room, and carries the game's
 * lobby, move, clock, chat, matchmaking and registration traffic as RPCs on this object's
 * PhotonView. Callers set the target with SetConnectionInfo. Update then recomputes conn_staus
 * each frame and, unless suspend is set, ConnModeUpd moves the connection one step toward the
 * wanted room. Every outgoing Do method sends only while IsConnected holds. Each receiving PunRPC
 * usually drops messages not addressed to this player's uniq before passing them to NetConnector
 * or SessionManager.
 */
using UnityEngine;
using System.Xml.Serialization;

[RequireComponent(typeof(PhotonView))]
public class PhotonNetworkManager : Photon.MonoBehaviour
{
    /// <summary>
    /// When true, Update still refreshes conn_staus but stops driving the connect, leave and join
    /// steps.
    /// </summary>
    public bool suspend;

    /// <summary>
    /// Set by the first Awake. Later copies destroy their whole GameObject, so other code reaches
    /// the one surviving component through this field.
    /// </summary>
    public static PhotonNetworkManager instance;

    private const string server_main        = "PHOTON_APP_ID_MAIN";
    private const string server_alternative = "PHOTON_APP_ID_ALTERNATIVE";
    private const string server_aicloud     = "PHOTON_APP_ID_AICLOUD";

    /// <summary>
    /// Flipped by SwitchToBackup. While true, Connect passes server_alternative as the app id in
    /// place of server_id.
    /// </summary>
    private bool server_using_backup = false; // true if connected to backup
    private const int port = 5055;
    public string room_to_join;    // Desired connection room
    /// <summary>
    /// Connect uses this as an index into pun_ip, so it must stay within 0 to 4. The network port
    /// sent to Photon is the constant port, not this value.
    /// </summary>
    private int server_port;
    private string[] pun_ip = new string[5];
    /// <summary>
    /// App id passed to ConnectToMaster when not on backup. It holds server_aicloud until
    /// SetConnectionInfo replaces it.
    /// </summary>
    private string server_id=server_aicloud;

    /// <summary>
    /// Time.time of the last connect attempt. Starting at -999 lets the first Connect pass at once:
    /// at Time.time 0.5, 0.5 minus -999 is 999.5, which is not below 2.
    /// </summary>
    public float t_conn_last = -999;
    /// <summary>
    /// Minimum seconds between connect attempts. ConnModeUpd calls Connect every frame while
    /// disconnected, and this limits the attempts to one per 2 seconds.
    /// </summary>
    float t_conn_check = 2;

    /// <summary>
    /// Holds either connected_ok or the client's detailed state name. IsConnected compares it with
    /// connected_ok, so every send gate depends on this value being current.
    /// </summary>
    public string conn_staus = string.Empty;

    void Awake()
    {
        // A second manager destroys its own GameObject immediately, so only one instance and one
        // PhotonView remain to handle these RPCs.
        if (instance)
            DestroyImmediate(this.gameObject);
        else
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
        }

        // Server region hosts
        pun_ip[0] = "app-us.exitgamescloud.com";
        pun_ip[1] = "app-eu.exitgamescloud.com";
        pun_ip[2] = "app-asia.exitgamescloud.com";
        pun_ip[3] = "app-jp.exitgamescloud.com";
        pun_ip[4] = "app-au.exitgamescloud.com";
    }
    
    /// <summary>
    /// GetServerMain, GetServerAlternative and GetServerAICloud expose the app id constants. Any of
    /// them can be passed back as _server_id to SetConnectionInfo.
    /// </summary>
    public string GetServerMain()
    {
        return server_main;
    }

    public string GetServerAlternative()
    {
        return server_alternative;
    }

    public string GetServerAICloud()
    {
        return server_aicloud;
    }

    void Update()
    {
        // Connected means in the wanted room; otherwise the status is the client's state.
        conn_staus = PhotonNetwork.room != null && PhotonNetwork.room.name == room_to_join ? "connected_ok" : PhotonNetwork.connectionStateDetailed.ToString();
        // ConnModeUpd runs every frame. The throttle in Connect and the one-action-per-call
        // branches keep it from issuing a request on every frame.
        if (!suspend)
            ConnModeUpd();
    }


    /// <summary>
    /// conn_staus is refreshed right away, so IsConnected turns false in the same frame instead of
    /// waiting for the next Update.
    /// </summary>
    public void Disconnect()
    {
        PhotonNetwork.Disconnect();
        conn_staus = PhotonNetwork.connectionStateDetailed.ToString();
    }

    /// <summary>
    /// Only updates the targets; the connection itself is made on later frames by ConnModeUpd. For
    /// example, the same port and id with a new room keeps the connection, and the following frames
    /// leave the old room and join the new one.
    /// </summary>
    public void SetConnectionInfo(int _server_port, string _server_id, string _room_to_join, string p_name)
    {
        PhotonNetwork.playerName = p_name;
        // Another region or app is another server; another room is changed to by ConnModeUpd
        if (_server_port != server_port || _server_id != server_id)
            Disconnect();
        server_port = _server_port;
        server_id = _server_id;
        room_to_join = _room_to_join;
    }

    public void SwitchToBackup(bool reload_only)
    {
        // reload_only connects again to the same server, else to the other one
        if (!reload_only)
            server_using_backup = !server_using_backup;
        // Dropping the connection lets ConnModeUpd reconnect on a later frame with the current app
        // id choice, subject to the t_conn_check throttle.
        Disconnect();
    }

    /// <summary>
    /// Each call takes at most one action, so changing rooms spans several frames. When Joined in
    /// room A with room_to_join B, it leaves A, waits until the state reaches ConnectedToMaster,
    /// then calls JoinOrCreateRoom for B. Other states, such as a join or leave in progress, do
    /// nothing. An empty room_to_join or DONTCONNECT calls Disconnect on every frame.
    /// </summary>
    public void ConnModeUpd()
    {
        // One step a frame: connect, leave a room that is not the wanted one, join the wanted one
        if (string.IsNullOrEmpty(room_to_join) || room_to_join == "DONTCONNECT")
            Disconnect();
        else if (!PhotonNetwork.connected)
            Connect();
        else if (PhotonNetwork.connectionStateDetailed == ClientState.Joined && PhotonNetwork.room.name != room_to_join)
            PhotonNetwork.LeaveRoom();
        else if (PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToMaster)
            PhotonNetwork.JoinOrCreateRoom(room_to_join, null, TypedLobby.Default);
    }

    /// <summary>
    /// True only while conn_staus holds connected_ok, meaning this client was in room_to_join at
    /// the last Update or was just marked by OnJoinedRoom.
    /// </summary>
    public bool IsConnected()
    {
        return conn_staus==("connected_ok");
    }

    public void Connect()
    {
        // At most one attempt every t_conn_check seconds; the region index picks the address
        if (Time.time - t_conn_last < t_conn_check)
            return;
        t_conn_last = Time.time;
        // The formatted game version goes to Photon as the game version, and Photon keeps clients
        // with different versions apart.
        PhotonNetwork.ConnectToMaster(pun_ip[server_port], port, server_using_backup ? server_alternative : server_id, SessionManager.GetGameVersionCurrentFormatted(false));
    }

    /// <summary>
    /// Marks connected_ok without checking the room name. Update overwrites it on the next frame
    /// from the actual room.
    /// </summary>
    public void OnJoinedRoom()
    {
        conn_staus = "connected_ok";
        NetConnector.instance.LobbyConnected(NetConnector.NetType.Photon);
    }

	/// <summary>
	/// Lobby membership changes are forwarded only while in the room literally named Lobby; joins
	/// and leaves in other rooms are ignored.
	/// </summary>
	public void OnPhotonPlayerConnected(PhotonPlayer p)
	{
		if (PhotonNetwork.room.name == "Lobby")
			NetConnector.instance.LobbyAddSource(p.name, NetConnector.NetType.Photon);
	}
	public void OnPhotonPlayerDisconnected(PhotonPlayer p)
	{
		if (PhotonNetwork.room.name == "Lobby")
			NetConnector.instance.LobbyRemoveSource(p.name, NetConnector.NetType.Photon);
	}

    /*
         * ------------------------------------------
         * Photon Network RPC 
         * ------------------------------------------ 
    */
    public void DoRxRequest(string target_uniq, string state)
    {
        if (!IsConnected())
            return;

        // Sent to all clients including the sender. RxRequest2 then drops the local copy through
        // mi.sender.isLocal.
        photonView.RPC(
            "RxRequest2",
            PhotonTargets.All,
            target_uniq,
            PhotonNetwork.playerName,
            state
            );
    }
    
    [PunRPC]
    public void RxRequest2(string target_uniq, string sender_nameraw, string state, PhotonMessageInfo mi)
    {
        // Passes a lobby request from any remote sender to NetConnector. target_uniq is not
        // checked here but handed on as it is.
        if (!IsConnected())
            return;

        if (mi.sender.isLocal)
            return;
        
        NetConnector.instance.LobbyRequestIn(target_uniq, sender_nameraw, state, NetConnector.NetType.Photon);
    }

    public void DoRxMove(bool onlineGame_mode, NetConnector.MoveTransmitt mTransmitt)
    {
        if (!IsConnected())
            return;
        // onlineGame_mode chooses between a move for the human opponent (RxMove2, addressed with
        // GetOtherUniq) and an engine move request. The engine request carries engine_id, elo and
        // fen_threefold as MoveRequest2 and is not addressed to any player uniq.
        if (onlineGame_mode)
        {
            photonView.RPC(
            "RxMove2",
            PhotonTargets.All,
            mTransmitt.move_num, 
            mTransmitt.move,
            mTransmitt.fen,
            SessionManager.GetPlayerUniq(),
            SessionManager.GetOtherUniq()
        );
        }
        else
        {
            photonView.RPC(
            "MoveRequest2",
            PhotonTargets.All,
            mTransmitt.engine_id,
            mTransmitt.elo,
            mTransmitt.move_num,
            mTransmitt.fen,
            SessionManager.GetPlayerUniq(),
            mTransmitt.fen_threefold
            );
        }
    }

    [PunRPC]
    public void RxMove2(int _move_num, string _move, string _fen, string sender_uniq, string target_player_uniqId, PhotonMessageInfo mi)
    {
        // Own echoes are dropped first. After that, only a move whose target uniq equals this
        // player's uniq is delivered, together with the sender's uniq.
        if (mi.sender != null && mi.sender.isLocal)
            return;
        if (mi != null && mi.sender != null && target_player_uniqId==SessionManager.GetPlayerUniq())
            NetConnector.instance.MoveRespondRecieved(_move_num, _move, _fen, sender_uniq, NetConnector.NetType.Photon);
    }

    [PunRPC]
    public void MoveRequest(int _engineType, int _elo, int _moveNum, string _fen, string _playerID, PhotonMessageInfo mi)
    {
    }

    [PunRPC]
    public void MoveRequest2(int _engineType, int _elo, int _moveNum, string _fen, string _playerID, string fen_threefold, PhotonMessageInfo mi)
    {
    }

    [PunRPC]
    void MoveAnswer(int _moveNum, string target_uniq, string answer, PhotonMessageInfo mi)
    {
        // Delivers an answer addressed to this player. Unlike the other receivers, it checks
        // neither IsConnected nor the sender.
        if (target_uniq != SessionManager.GetPlayerUniq())
            return;
        NetConnector.instance.MoveRespondAIRecieved(_moveNum, answer, NetConnector.NetType.Photon);
    }

    public void DoRxMoveConfirmation(int _move_num)
    {
        if (!IsConnected())
            return;

        // Acknowledges move _move_num to the opponent. The opponent's RxMoveConfirmation matches
        // its own uniq against the GetOtherUniq value sent from here.
        photonView.RPC(
            "RxMoveConfirmation",
            PhotonTargets.All,
            _move_num,
            SessionManager.GetOtherUniq()
            );
    }

    [PunRPC]
    public void RxMoveConfirmation(int _move_num, string target_player_uniqId, PhotonMessageInfo mi)
    {
        if (SessionManager.GetPlayerUniq() == target_player_uniqId)
            NetConnector.instance.SendMoveRespondConfirmed(_move_num, NetConnector.NetType.Photon);
    }

    public void DoRxMessage(string message)
    {
        if (!IsConnected())
            return;

        // Private message to the opponent. RxMessage on the receiving side shows it only to the
        // player whose uniq matches.
        photonView.RPC(
            "RxMessage",
            PhotonTargets.All, 
            message, 
            SessionManager.GetOtherUniq()
            );
    }

    [PunRPC]
    public void RxMessage(string message, string target_player_uniqId, PhotonMessageInfo mi)
    {
        if (SessionManager.GetPlayerUniq() == target_player_uniqId)
            NetConnector.instance.RxMessage(message);
    }

    public void DoNetConnOff(string target_player_uniqId)
    {
        if (!IsConnected())
            return;

        photonView.RPC(
            "Netconnoff",
            PhotonTargets.All,
            target_player_uniqId
            );
    }

    [PunRPC]
    public void Netconnoff(string target_player_uniqId, PhotonMessageInfo mi)
    {
        // Lets one client force another offline. Because room_to_join is left unchanged,
        // ConnModeUpd on the addressed client reconnects after t_conn_check, unless suspend is set
        // or the room is changed.
        if (SessionManager.GetPlayerUniq() != target_player_uniqId)
            return;


        Disconnect();
    }

    //------------------------------------------ Netconnector Photon time ------------------------------------------
    public void DoRxPlayerTime(float time_value)
    {
        if (!IsConnected())
            return;

		// Opponents whose opponent_gamever is below 3 get RxPlayerTime2 with the time only.
		// Version 3 and above get RxPlayerTime3, which also carries GetPlayerMoveTime. For
		// example, an opponent on version 2 receives three arguments and one on version 3 receives
		// four.
		if (SessionManager.opponent_gamever<3)
		{
			//Old Client: transmitt only time
			photonView.RPC(
			"RxPlayerTime2", 
			PhotonTargets.All,
			time_value,
			SessionManager.GetPlayerUniq(),
			SessionManager.GetOtherUniq()
			);	
		}
		else
		{
			//New Client: t.n.movemax transmitt
			photonView.RPC(
			"RxPlayerTime3", 
			PhotonTargets.All,
			time_value,
			NetConnector.instance.chessManager.playerTimeManager.GetPlayerMoveTime(),
			SessionManager.GetPlayerUniq(),
			SessionManager.GetOtherUniq()
			);	
		}
    }
    
    [PunRPC]
    public void RxPlayerTime2(float  time_value, string sender_uniq, string target_player_uniqId, PhotonMessageInfo mi)
    {
		//Old Client share
        if (SessionManager.GetPlayerUniq() != target_player_uniqId)
            return;

        // -1 is passed in place of the movemax value, which the older message does not carry.
        NetConnector.instance.TimeRespondRecieve(NetConnector.NetType.Photon, time_value, -1);
    }
    
    [PunRPC]
    public void RxPlayerTime3(float  time_value, float movemax_value, string sender_uniq, string target_player_uniqId, PhotonMessageInfo mi)
    {
		//New Client share
        if (SessionManager.GetPlayerUniq() != target_player_uniqId)
            return;
        NetConnector.instance.TimeRespondRecieve(NetConnector.NetType.Photon, time_value, movemax_value);
    }

    /*
         * ------------------------------------------
         * Photon Network Server chat messenger
         * ------------------------------------------ 
     */

    public void DoChatMessage(string message, bool global_chat)
    {
        if (!IsConnected())
            return;

        // A chat-banned player can still send while the developer state is set; otherwise only the
        // banned notice is shown. Global chat goes to ChatMessagesToServer when chat_useServerside
        // is 1 and to ChatMessage otherwise. Game chat names both sender and opponent.
        if (!SessionManager.GetChatBanState() || SessionManager.GetDeveloperState()) // skip force mute
        {
            if (global_chat)
            {
                if (SessionManager.chat_useServerside == 1)
                    photonView.RPC(
                        "ChatMessagesToServer",
                        PhotonTargets.All,
                        message
                    );
                else
                    photonView.RPC(
                        "ChatMessage",
                        PhotonTargets.All,
                        message
                    );
            }
            else
                photonView.RPC(
                        "ChatMessageGame",
                        PhotonTargets.All,
                        SessionManager.GetPlayerUniq(),
                        SessionManager.GetOtherUniq(),
                        message
                    );
        }
        else
            NetConnector.instance.ChatShowMessageBanned();
    }
  
    [PunRPC]
    void ChatMessageGame(string sender_uniq, string target_uniq, string message, PhotonMessageInfo mi)
    {
        // The sender also matches, so the author sees their own game message from the all-clients
        // echo.
        if (SessionManager.GetPlayerUniq() == target_uniq || SessionManager.GetPlayerUniq() == sender_uniq)
            NetConnector.instance.ChatMessageRecieve(message, false, false);
    }
    
    [PunRPC]
    void ChatMessage(string message, PhotonMessageInfo mi)
    {
        // Global chat is shown on every client, with no target filter.
        NetConnector.instance.ChatMessageRecieve(message, true, false);
    }  

    [PunRPC]
    void ChatMessagesToServer(string message, PhotonMessageInfo mi)
    {
        //Serverside
    }
    

    [PunRPC]
    void ChatMessageFromServer(string message)
    {
        // Uses the same sink as ChatMessage, but with the third flag set to true, which
        // ChatMessage leaves false.
        NetConnector.instance.ChatMessageRecieve(message, true, true);
    }

/*
     * ------------------------------------------
     * Photon Network Server Automach system
     * ------------------------------------------
     */

    [PunRPC]
    void AutomachPcount(string target_uniq, int pCount, PhotonMessageInfo mi)
    {
        // Player counts are addressed per player uniq, and all other clients ignore them.
        if (SessionManager.GetPlayerUniq() != target_uniq)
            return;
        NetConnector.instance.AutomachUpdatePcount(pCount);
    }

    public void DoAutomachFeedback(string feedback)
    {
        if (!IsConnected())
            return;

        // The target is the literal SERVER, so AutomachFeedback on player clients ignores the
        // message unless a player's uniq equals that string.
        photonView.RPC(
        "AutomachFeedback",
        PhotonTargets.All,
        SessionManager.GetPlayerUniq(),
        "SERVER",
        feedback
        );
    }

    [PunRPC]
    void AutomachFeedback(string sender_uniq, string target_uniq, string feedback, PhotonMessageInfo mi)
    {
        if (SessionManager.GetPlayerUniq() != target_uniq)
            return;
        NetConnector.instance.AutomachFeedback(sender_uniq, feedback);
    }

    [PunRPC]
    void AutomachStartGame(
        string target_uniq,
        string opponent_raw,
        int tMovemax,
        int tTotal,
        int tIncr,
        int tnet_id,
        int ph_id,
        int side,
        bool ph_alternative,
        PhotonMessageInfo mi
    )
    {
        // Starts a matched game for the addressed player only, passing the timing, ids, side and
        // ph_alternative on to NetConnector unchanged.
        if (SessionManager.GetPlayerUniq() != target_uniq)
            return;

        NetConnector.instance.AutomachStartGame(
                            opponent_raw,
                            tMovemax,
                            tTotal,
                            tIncr,
                            tnet_id,
                            ph_id,
                            side,
                            ph_alternative
                        );
    }

    public void DoAutomachRegister(
        string sender_raw,
        int tMovemax_min,
        int tMovemax_max,
        int tTotal_min,
        int tTotal_max,
        int tEloMin,
        int tEloMax,
        int tLan,
        int side,
        bool premium
        )
    {
        if (!IsConnected())
            return;

        // Broadcasts the matching criteria as min and max ranges for movemax, total time and Elo,
        // along with language, side and premium.
        photonView.RPC(
                    "AutomachRegister",
                    PhotonTargets.All,
                    sender_raw,
                    tMovemax_min,
                    tMovemax_max,
                    tTotal_min,
                    tTotal_max,
                    tEloMin,
                    tEloMax,
                    tLan,
                    side,
                    premium    
                );
    }

    [PunRPC]
    void AutomachRegister(
        string sender_raw,
        int tMovemax_min,
        int tMovemax_max,
        int tTotal_min,
        int tTotal_max,
        int tEloMin,
        int tEloMax,
        int tLan,
        int side,
        bool premium,
        PhotonMessageInfo mi
     )
    {
    }

    /*
     * ------------------------------------------
     * Photon Network Lobby fetch
     * ------------------------------------------
     */
    public string[] LobbyPlayersGet()
    {
        // Returns null when not in the room named Lobby, so callers must handle null. Otherwise it
        // returns the player names in playerList order.
        string[] players = null;
        if (PhotonNetwork.room.name == "Lobby")
        {
            players = new string[PhotonNetwork.playerList.Length];
            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
                players[i] = PhotonNetwork.playerList[i].name;
        }
        return players;
    }

    /*
     * ------------------------------------------
     * System message fetch crap
     * ------------------------------------------
     */

    public void DoRegisterRequest()
    {
        if (!IsConnected())
            return;
        // The IP is sent only when the location code is empty. With a known location code, the ip
        // entry goes out empty.
        string ipStr=SessionManager.GetIP();
        if (SessionManager.GetLocationCode()!=string.Empty)
            ipStr=string.Empty;
		
		
		
		// Builds key=value pairs, each closed by a semicolon. For example, idxuser 5 and lang en
		// produce a string starting idxuser=5; and containing lang=en;.
		string value=string.Empty;
		value += "idxuser=" + SessionManager.idxuser + ";";
		value += "device_id=" + SystemInfo.deviceUniqueIdentifier + ";";
		
		value += "loc_code=" + SessionManager.GetLocationCode() + ";";
		value += "ip=" + ipStr + ";";
		
		value += "game_total_starts=" + SessionManager.game_total_starts + ";";
		
		value += "premium_version=" + (SessionManager.GetPuser()) + ";";
		value += "lang=" + SessionManager.lang + ";";
		
		value += "player_uniq=" + SessionManager.GetPlayerUniq() + ";";
		value += "playerRaw=" + NetConnector.instance.RawPlayerName() + ";";
        
        Debug.Log("RegisterRequestUniversal");
        // All fields travel as one string rather than as the typed parameters that
        // RegisterRequest9 takes.
        photonView.RPC(
            "RegisterRequestUniversal",
            PhotonTargets.All,
			value
        );
    }
    
    [PunRPC]
    private void RegisterRequest9(string idxuser,
        string device_id,
        string loc_code,
        string ip,
        int gamestarts,
        int premium_version,
        string lang,
        string player_uniq,
        string playerRaw, PhotonMessageInfo mi)
    {
    }

    [PunRPC]
    private void RegisterAnswer9(
        string server_main_ip,
        string server_backup_ip,
        bool ostat_res,
        bool _chat_requre_fb,
        int _nettype_priority,
        bool _chat_sessioned_ban,
        int penalty_points,
        bool ads_fs2_beforeGO_enabled,
        bool automach_available,
        float automach_tWait,
        bool notificationRate_skipAds,
        bool gameversion_production,
        bool report_short_mode,
        string location_country,
        string location_city,
        int location_lang_id,
        float location_lat,
        float location_lon,
        bool ads_fs1_cache_cb,
        bool ads_fs1_cache_admob,
        bool ads_fs1_cache_unityAds,
        bool ads_fs2_cache_cb,
        bool ads_fs2_cache_admob,
        bool ads_fs2_cache_unityAds,
        float disconnection_timeout_tn,
        float disconnection_timeout_self,
        float disconnection_timeout_opponent,
        float backup_timeout,
        float time_startup_delay,
        float rate_notification_period,
        int chat_useServerside,
        float lobby_list_timeout,
        int appVersion_latest,
        string appVersion_latest_formated,
        int disconnection_timeout,
        int powersave_framerate,
        int ads_fs1_enabled,
        int ads_fs1_type,
        int ads_fs1_interval,
        int ads_fs2_enabled,
        int ads_fs2_type,
        int ads_fs2_interval,
        int ads_banner_enabled,
        int engine_shredder_ok,
		int engine_valil_ok,
        int engine_default_overrideLevel,
		
        string target_player_uniqId,
        PhotonMessageInfo mi)
    {
    }
	[PunRPC]
    public void RegisterRequestUniversal(string value, PhotonMessageInfo mi)
    {
    }
	
	/// <summary>
	/// A message whose sender is still found in the room's player list is rejected even when it is
	/// correctly addressed. A message with a null sender passes this check.
	/// </summary>
	[PunRPC]
	public void RegisterAnswerUniveral(string target_player_uniqId, string rdat, PhotonMessageInfo mi)
	{
            // Only the server answers registration, and it is no player of the room.
            if (SessionManager.GetPlayerUniq() != target_player_uniqId || (mi.sender != null && PhotonPlayer.Find(mi.sender.ID) != null))
            return;

        SessionManager.OnServerRegistered(
            rdat,
            true
            );

	}
}
