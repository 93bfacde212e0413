/*
 * Coordinates two network transports for a chess game: TNet, reached through NetworkManager and
 * RFC_Manager, and Photon, reached through PhotonNetworkManager. Most outgoing requests go over
 * both, and callbacks from either transport arrive at the same public methods, tagged with a
 * NetType. A persistent singleton's Update retries registration and automatch registration,
 * watches lobby connectivity, and during online or AI games compares last-sent and last-received
 * timestamps against SessionManager timeouts to raise errors, switch to backup, lift suspension or
 * reconnect. SetNetConnection turns a ConnectionType into channel, port, server and room settings
 * for both transports. RawPlayerName packs the player profile into a fixed-width string that
 * NameToPlayerData unpacks.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class NetConnector : MonoBehaviour {

    public bool suspend;

    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject, so this keeps pointing
    /// at the first instance across scene loads.
    /// </summary>
    public static NetConnector instance;

    /// <summary>
    /// Menu references handed in by InitLobbyOpen and InitAutomach; most lobby callbacks check
    /// mOnline for null and readiness before forwarding.
    /// </summary>
    private MenuOnline mOnline;
    private MenuAutomatch mAutomach1;
    private MenuAutomatch2 mAutomach2;

    /// <summary>
    /// Set by InitGameStart; Update runs the per-mode game timers only while this is non-null.
    /// </summary>
    public ChessManager chessManager;

    public GameObject pfb_exLogger;


    /// <summary>
    /// REGISTER and LobbyRegister both connect to the AI cloud server channel; SetNetConnection
    /// lets them switch into each other without reconnecting, and OnRegistered leaves them once
    /// registration succeeds.
    /// </summary>
    public enum ConnectionType  {DISCONNECTED, REGISTER, Lobby, AICLOUD, Online, Automach, LobbyRegister } ;
    /// <summary>
    /// All is only meaningful to SuspendNetType, where it affects both transports; IsNetworkAlive
    /// and LobbyConnected do nothing useful with it.
    /// </summary>
    public enum NetType { Tnet, Photon, All }

    /// <summary>
    /// Timestamps in SessionManager.GetAbsoluteTime units. The received pair is the last
    /// time-packet arrival per transport; the sent pair is the last time-packet send while that
    /// transport was alive. Checks take the minimum over both, so one working transport keeps the
    /// game alive.
    /// </summary>
    public static long t_respond_recieved_tnet = 0, t_respond_recieved_photon = 0, t_respond_send_photon = 0, t_respond_send_tnet = 0;
    /// <summary>
    /// Because timestamps are whole numbers, the 0.5 interval means a time packet goes out on the
    /// first frame after the clock advances by one unit. A queued move is resent every 5 units, and
    /// 10 is the AI engine's failure limit.
    /// </summary>
    private float ivl_send_time_respond = 0.5f, ivl_send_move_respond = 5, send_move_respond_max = 10;
    private long t_respond_network_tnet_last = 0,
                t_network_reconn_last = 0;
    /// <summary>
    /// Raised by ReconnNetwork and cleared only by PrepareTimers or an arriving time packet, so
    /// silence triggers at most one reconnect until the opponent is heard from again.
    /// </summary>
    private bool has_network_reconn;
    public static long t_reconnect_last = 0;
    /// <summary>
    /// The init value marks when the pending move was queued, and all await timeouts count from it;
    /// the last value marks the latest resend.
    /// </summary>
    private long t_send_time_respond_last = 0, t_send_move_respond_last = 0,
                t_send_move_respond_init = 0,
                t_register_request_last = 0;

    /// <summary>
    /// Accumulates Time.deltaTime in seconds; Update logs an "echo" analytics screen every 60
    /// seconds and restarts the count.
    /// </summary>
    private float echo_sent_timer = 0;

    /// <summary>
    /// The same chat line may arrive over both transports, so ChatMessageRecieve drops any message
    /// equal to the previous one.
    /// </summary>
    private string chat_last_message = string.Empty;
    /// <summary>
    /// While true, GetDelayDelta adds the startup delay to every timeout check. The first incoming
    /// move or time packet clears it.
    /// </summary>
    private bool delay_startup = false;

    /// <summary>
    /// Profile unpacked by NameToPlayerData; side and gender are stored one lower than their packed
    /// digits.
    /// </summary>
    public class PlayerData
    {
        public string raw;
        public string lang;
        public string name, id_uniq;
        public int elo,wins,draws,looses, forcequits, gameversion, side, time_limit, time_movemax, time_move_incr,
            photon_multiplayer_id, self_tnet_port_id;
        public bool source_tnet, source_photon;
        public string loc_city;
        public string flagCode;
        public float loc_lat, loc_lon;
        public int gender;
    };

    /// <summary>
    /// A move waiting for confirmation. SendMoveRespond transmits it and resends it until a
    /// confirmation or AI answer with the same move_num clears it.
    /// </summary>
    public class MoveTransmitt
    {
        public int engine_id, elo;
        public string move;
        public int move_num;
        public string fen, fen_threefold;
    };
    /// <summary>
    /// Null when no move is pending; the resend and await checks run only while it is set.
    /// </summary>
    private MoveTransmitt mTransmitt;

    public bool reconnect_in_progress;

    /// <summary>
    /// Starts as DISCONNECTED; SetNetConnection compares against it to skip re-applying the same
    /// connection.
    /// </summary>
    private ConnectionType connection_current = ConnectionType.DISCONNECTED;

    /// <summary>
    /// On pause both transports are dropped; this method does not reconnect on resume.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if(paused)
        {
            if (PhotonNetworkManager.instance != null) PhotonNetworkManager.instance.Disconnect();
            if (NetworkManager.instance != null) NetworkManager.instance.Disconnect();
        }
    }

    /// <summary>
    /// DestroyImmediate removes the whole GameObject of a duplicate, so only the first NetConnector
    /// survives and persists across scenes.
    /// </summary>
    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject);
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
        }
    }

    public void InitGameStart(ChessManager cm)
    {
        chessManager = cm;
    }

    /// <summary>
    /// Resets all four timestamps to now so the timeout checks start from zero for a new game;
    /// delay_startup adds the startup grace until the first packet arrives.
    /// </summary>
    public void PrepareTimers()
    {
        t_respond_recieved_tnet = SessionManager.GetAbsoluteTime();
        t_respond_recieved_photon = SessionManager.GetAbsoluteTime();
        t_respond_send_photon = SessionManager.GetAbsoluteTime();
        t_respond_send_tnet = SessionManager.GetAbsoluteTime();
        delay_startup = true;
        has_network_reconn = false;
    }

    public void InitLobbyOpen(MenuOnline m)
    {
        mOnline = m;
    }

    /// <summary>
    /// automach_process is true while a search is active; automach_registered stops the
    /// registration retries; tAutomachRegisterLast paces them.
    /// </summary>
    private int automach_state = 0;
    private bool automach_registered = false;
    private bool automach_process = false;
    private long tAutomachRegisterLast = 0;
    /// <summary>
    /// State 0 ends the search silently. State 1 keeps the settings menu, switches to the Automach
    /// connection and, if a search was running, sends "cancel" on both transports. State 2 keeps
    /// the waiting menu and starts the search; zeroing the last register time makes
    /// NeedAutomachRegister fire on the next Update. Any state id is stored.
    /// </summary>
    public void InitAutomach(MenuAutomatch m1, MenuAutomatch2 m2, int state_id)
    {
        if(state_id == 0)
        {
            automach_process = false;
        }
        if (state_id == 1)
        {
            if (m1 != null)
            {
                mAutomach1 = m1;
            }
            SetNetConnection(ConnectionType.Automach);
            if (automach_process)
            {
                automach_process = false;
                DoAutomachFeedback("cancel");
            }
            
        }
        if (state_id == 2)
        {
            if (m2 != null)
            {
                mAutomach2 = m2;
            }
            automach_process = true;
            automach_registered = false;
            tAutomachRegisterLast = 0;
        }

        automach_state = state_id;
    }
  
    public void AutomachUpdatePcount(int pCount)
    {
        if(mAutomach2 != null)
        {
            mAutomach2.SetPcount(pCount);
        }
    }

    /// <summary>
    /// "registered" ends the registration retry loop; "game_request" is answered with "game_ready"
    /// only while a search is active. Other feedback is only logged.
    /// </summary>
    public void AutomachFeedback(string sender_uniq, string feedback)
    {
        Debug.Log("AutomachFeedback: " + feedback);
        if(feedback == "registered")
        {
            automach_registered = true;
        }
        if(feedback == "game_request")
        {
            if(automach_process)
            {
                DoAutomachFeedback("game_ready");
            }
        }
    }

    /// <summary>
    /// Clearing automach_process before calling OnMach makes this one-shot, so a second start from
    /// the other transport returns at the guard.
    /// </summary>
    public void AutomachStartGame(string opponent_raw, int tMovemax, int tTotal, int tIncr, int tnet_id, int ph_id, int side, bool ph_alternative)
    {
        if (!automach_process) return;
        automach_process = false;
        
        mAutomach2.OnMach(opponent_raw, tMovemax, tTotal, tIncr, tnet_id, ph_id, side, ph_alternative);
    }

    private void DoAutomachFeedback(string feedback)
    {
        RFC_Manager.instance.DoAutomachFeedback(feedback);
        PhotonNetworkManager.instance.DoAutomachFeedback(feedback);
    }

    /// <summary>
    /// True while searching and not yet acknowledged, at most once per gap of more than 2 time
    /// units, since DoAutomachRegister updates the timestamp.
    /// </summary>
    private bool NeedAutomachRegister()
    {
        return automach_process && !automach_registered && (SessionManager.GetAbsoluteTime() - tAutomachRegisterLast > 2);
    }

    /// <summary>
    /// The search bounds come from mAutomach1, so state 1 of InitAutomach must have supplied that
    /// menu before state 2 starts the loop. Both transports get identical arguments; the last one
    /// is true when GetPuser returns 1.
    /// </summary>
    private void DoAutomachRegister()
    {
        Debug.Log("DoAutomachRegister");
        tAutomachRegisterLast = SessionManager.GetAbsoluteTime();
        // sender_uniq, timeMovemax_min, timeMovemax_max, 
        // timeTotal_min, timeTotal_max, eloMin, eloMax, lang_preffered
        RFC_Manager.instance.DoAutomachRegister(RawPlayerName(), mAutomach1.tMovemax_min, mAutomach1.tMovemax_max,
          mAutomach1.tTotal_min, mAutomach1.tTotal_max, mAutomach1.tEloMin, mAutomach1.tEloMax, mAutomach1.tLan, SessionManager.GetSide(), SessionManager.GetPuser() == 1);

        PhotonNetworkManager.instance.DoAutomachRegister(RawPlayerName(), mAutomach1.tMovemax_min, mAutomach1.tMovemax_max,
          mAutomach1.tTotal_min, mAutomach1.tTotal_max, mAutomach1.tEloMin, mAutomach1.tEloMax, mAutomach1.tLan, SessionManager.GetSide(), SessionManager.GetPuser() == 1);
    }


    /// <summary>
    /// Builds an analytics screen name for the game end and logs the average FPS for every mode.
    /// Any exception is swallowed so logging cannot interrupt game-over handling. For example, an
    /// online game with player_side 0 ending in OPPONENT_DISCONNECTED logs "*v9END*_0_NOT_OK OPP".
    /// </summary>
    public void LogEndgame(ChessManager.GameCondition game_cond)
    {
        try
        {
            if (SessionManager.GetGameMode() == SessionManager.GameMode.Online)
            {
                string logg_score = "*v9END*_" + SessionManager.instance.GetOnlineGameInfo().player_side + "_";
                if (game_cond == ChessManager.GameCondition.OPPONENT_DISCONNECTED ||
                    game_cond == ChessManager.GameCondition.PLAYER_DISCONNECTED)
                {
                    if (game_cond == ChessManager.GameCondition.OPPONENT_DISCONNECTED)
                        logg_score += "NOT_OK OPP";
                    else
                        logg_score += "NOT_OK SELF";

                }
                else
                {
                    logg_score += "OK";
                }

                if (GoogleAnalytics.instance) GoogleAnalytics.instance.LogScreen(logg_score);
            }
            else if (SessionManager.GetGameMode() == SessionManager.GameMode.OneP)
            {
                string logg_msg = "*END_AI* ";

                if (SessionManager.use_ai_online)
                    logg_msg += "SH " + game_cond;
                else
                    logg_msg += "VAL" + SessionManager.engine_valil_ok + " " + game_cond + " " + SessionManager.defauilt_ai_level;
                if (GoogleAnalytics.instance) GoogleAnalytics.instance.LogScreen(logg_msg);
            }
            else
            {
                string logg_msg = "*END_TWOP*";
                if (GoogleAnalytics.instance) GoogleAnalytics.instance.LogScreen(logg_msg);
            }

            if (GoogleAnalytics.instance) GoogleAnalytics.instance.LogScreen("FPS_AVERAGE=" + Mathf.RoundToInt(BoardVisual.GetAverageFps()));
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Each frame it runs the game-mode timers, then the registration and automatch retries, the
    /// analytics echo, and the lobby connectivity check.
    /// </summary>
    void Update()
    {
        if (chessManager != null)
        {
            if (SessionManager.GetGameMode() == SessionManager.GameMode.OneP)
                ModeAIUpd();

            if (SessionManager.GetGameMode() == SessionManager.GameMode.Online)
                OnlineGameUpd();
        }

        if (NeededRegister())
        {
            DoRegisterRequest();
        }

        if (NeedAutomachRegister())
        {
            DoAutomachRegister();
        }

        echo_sent_timer += Time.deltaTime;
        if(echo_sent_timer>60)
        {
            echo_sent_timer = 0;
            if (GoogleAnalytics.instance) GoogleAnalytics.instance.LogScreen("echo");
        }

        // In the lobby, TNet counts as lost when it is offline or on a channel other than the
        // lobby channel, and Photon counts as lost unless it is "connected_ok" in the room named
        // "Lobby". LobbyDisconnected is called again on every frame the condition holds.
        if( connection_current == ConnectionType.Lobby)
        {
            if (!NetworkManager.instance.status_online || TNManager.channelID != SessionManager.instance.GetLobbyChannel())
                LobbyDisconnected(NetType.Tnet);

            bool photon_passed = false;
            if (PhotonNetworkManager.instance != null && PhotonNetwork.room != null && PhotonNetworkManager.instance.conn_staus == "connected_ok" && PhotonNetwork.room.name == "Lobby")
                photon_passed = true;
            if(!photon_passed)
                LobbyDisconnected(NetType.Photon);

        }
    }

    /// <summary>
    /// Only records the time; no check in this class reads t_respond_network_tnet_last.
    /// </summary>
    public void OnNetworkRespondTnet()
    {
        t_respond_network_tnet_last = SessionManager.GetAbsoluteTime();
        Debug.Log("OnNetworkRespondTnet");
    }

    /// <summary>
    /// Reports one transport; a NetType.All argument matches neither branch and returns false.
    /// </summary>
    private bool IsNetworkAlive(NetType n_type)
    {
        bool ret = false;
        if (n_type == NetType.Tnet && NetworkManager.instance.status_online)
        {
            ret = true;
        }
        if (n_type == NetType.Photon && PhotonNetworkManager.instance.conn_staus == "connected_ok")
        {
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Allows a reconnect only if none has happened since the last time packet and more than the
    /// backup timeout has passed since the previous one.
    /// </summary>
    private bool CanReconnNetwork()
    {
        return !has_network_reconn && SessionManager.GetAbsoluteTime() - t_network_reconn_last > SessionManager.GetBackupTimeout();
    }

    /// <summary>
    /// Only tears down: it clears TNet's endpoint and disconnects Photon, and sets the flag and
    /// timestamp that throttle the next attempt. It opens no connection itself.
    /// </summary>
    private void ReconnNetwork()
    {
        Debug.Log("ReconnNetwork");
        has_network_reconn = true;
        t_network_reconn_last = SessionManager.GetAbsoluteTime();
        NetworkManager.instance.CleanIpEndpoint();
        PhotonNetworkManager.instance.Disconnect();
    }

    /// <summary>
    /// TNet is checked first and Photon only if TNet did not qualify. With lobby_only, a transport
    /// counts only when it is on the lobby channel or in the "Lobby" room.
    /// </summary>
    public bool GetConnectionStatus(bool lobby_only)
    {
        bool netalive = false;
        if (NetworkManager.instance.status_online)
        {
            if (lobby_only)
            {
                if (TNManager.channelID == SessionManager.instance.GetLobbyChannel())
                    netalive = true;
            }
            else netalive = true;
        }

        if (!netalive && PhotonNetworkManager.instance.conn_staus == "connected_ok")
        {
            if (lobby_only)
            {
                if (PhotonNetwork.room != null && PhotonNetwork.room.name == "Lobby")
                    netalive = true;
            }
            else netalive = true;
        }

        return netalive;
    }

    public ConnectionType GetConnectionType()
    {
        return connection_current;
    }

    //Update online game
    public float timers_debug = 0, timers_debug_out = 0;
    /// <summary>
    /// Checks run in priority order. If our own sends have been stale past the self timeout, only
    /// the self error is raised. Otherwise the opponent error is raised only while our short send
    /// indicator is clear, then backup switch, unsuspend and reconnect follow at their own silence
    /// timeouts. A time packet and any pending move are resent each pass.
    /// </summary>
    private void OnlineGameUpd()
    {
        // Debug copies: the freshest receive age and the stalest send age across the two
        // transports.
        timers_debug = Mathf.Min(SessionManager.GetAbsoluteTime() - t_respond_recieved_photon, SessionManager.GetAbsoluteTime() - t_respond_recieved_tnet);
        timers_debug_out = Mathf.Max(SessionManager.GetAbsoluteTime() - t_respond_send_photon, SessionManager.GetAbsoluteTime() - t_respond_send_tnet);

        if (GetTimeRespondSendFail(SessionManager.GetDisconnectionTimeoutSelf()))
        {
            if (!chessManager.GetGameOver()) chessManager.OnOnlineError(true);
        }
        else
        {
            if (!GetDisconnectionIndicatorState(false) && GetTimeRespondRecievedFail(SessionManager.GetDisconnectionTimeoutOpp()))
            {
                if (!chessManager.GetGameOver()) chessManager.OnOnlineError(false);
            }

            if (GetTimeRespondRecievedFail(SessionManager.GetBackupTimeout()))
            {
                if (!chessManager.GetGameOver()) SwitchToBackup();
            }

            if (GetTimeRespondRecievedFail(SessionManager.GetDisconnectionTimeoutTn()))
            {
                // Long silence lifts suspension on both transports before any reconnect, so
                // whichever still works can carry traffic.
                SuspendNetType(false, NetType.All);

                if (!chessManager.GetGameOver() && CanReconnNetwork())
                {
                    ReconnNetwork();
                }
            }
            if (NeedSendTimeRespond())
            {
                TimeRespondSend();
            }

            if (NeedSendMoveRespond())
            {
                SendMoveRespond(true);
            }
        }
    }

    /// <summary>
    /// Fraction of the timeout used, adjusted by the startup delay. For example, 6 units since the
    /// last packet against an opponent timeout of 12 with no startup delay gives 0.5; values above
    /// 1 mean the timeout has passed.
    /// </summary>
    public float GetDisconnectionIndicatorValue(bool opponent)
    {
        float ret;
        if(opponent)
        {
            ret = (GetTimeRespondRecievedTimeout()) / (SessionManager.GetDisconnectionTimeoutOpp() + GetDelayDelta());
        }
        else
        {
            ret = GetTimeRespondSendTimeout() / (SessionManager.GetDisconnectionTimeoutSelf() + GetDelayDelta());
        }

        return ret;
    }

    /// <summary>
    /// Fixed warning thresholds of 15 units for incoming and 5 for outgoing, each extended by the
    /// startup delay while it applies.
    /// </summary>
    public bool GetDisconnectionIndicatorState(bool opponent)
    {
        if (opponent)
            return GetTimeRespondRecievedFail(15);
        
        return GetTimeRespondSendFail(5);
    }

    /// <summary>
    /// Sets the suspend flag on the chosen transports, skipping any manager that does not exist. In
    /// an online game against an opponent version below 3, TNet is never suspended.
    /// </summary>
    private void SuspendNetType(bool suspend, NetType nettype)
    {
        if (nettype == NetType.Tnet || nettype == NetType.All)
        {
            if (SessionManager.GetGameMode() == SessionManager.GameMode.Online && SessionManager.opponent_gamever < 3) suspend = false; //becouse of old versions
            if (NetworkManager.instance != null) NetworkManager.instance.suspend = suspend;
        }
        if (nettype == NetType.Photon || nettype == NetType.All)
        {
            if (PhotonNetworkManager.instance != null) PhotonNetworkManager.instance.suspend = suspend;
        }
    }

    /// <summary>
    /// AI mode. Thresholds count from when the move was queued and fire on every frame after they
    /// pass until the answer clears mTransmitt. With send_move_respond_max 10, suspension on both
    /// transports is lifted after 5 units, the engine request fails after 10, and the backup switch
    /// comes at the backup timeout.
    /// </summary>
    private void ModeAIUpd()
    {
        if (!chessManager.GetGameOver())
        {
            if(NeedSendMoveRespond())
            {
                SendMoveRespond(false);
            }

            if (mTransmitt != null)
            {
                if (GetSendMoveAwaitFail(send_move_respond_max - 5))
                {
                    SuspendNetType(false, NetType.All);
                }

                if (GetSendMoveAwaitFail(send_move_respond_max))
                {
                    chessManager.OnEngineRequestFail();
                }

                if (GetSendMoveAwaitFail(SessionManager.GetBackupTimeout()))
                {
                    SwitchToBackup();
                }
            }
        }
    }

    /// <summary>
    /// Registration is retried at most once per gap of more than one time unit until SessionManager
    /// reports registered.
    /// </summary>
    private bool NeededRegister()
    {
        return (!SessionManager.registered && SessionManager.GetAbsoluteTime() - t_register_request_last > 1);
    }

    /// <summary>
    /// While IpAwait is true it returns before touching the timestamp, so NeededRegister keeps
    /// asking on every frame until the address is available.
    /// </summary>
    public void DoRegisterRequest()
    {
        if (SessionManager.IpAwait()) return;

        t_register_request_last = SessionManager.GetAbsoluteTime();
        RFC_Manager.instance.DoRegisterRequest();
        PhotonNetworkManager.instance.DoRegisterRequest();
    }


    /// <summary>
    /// Only one move can be pending; a new call replaces any unconfirmed one. Zeroing the last-send
    /// time makes NeedSendMoveRespond true on the next check, so the first send is immediate.
    /// </summary>
    public void QueSendMove(int _engine_id, int _elo, string _move, int _moveNum, string _fen, string _fen_threefold)
    {
        this.mTransmitt = new MoveTransmitt();
        this.mTransmitt.engine_id = _engine_id;
        this.mTransmitt.elo = _elo;
        this.mTransmitt.move_num = _moveNum;
        this.mTransmitt.move = _move;
        this.mTransmitt.fen = _fen;
        this.mTransmitt.fen_threefold = _fen_threefold;

        this.t_send_move_respond_init = SessionManager.GetAbsoluteTime();
        this.t_send_move_respond_last = 0;

        Debug.Log("QueSendMove" + _moveNum);
    }

    //When answer recieved
    public void MoveRespondRecieved(int _move_num, string _move, string _fen, string sender_uniq, NetType n_type)
    {
        // The first incoming move ends the startup grace and restarts all four timers from now.
        if (delay_startup)
        {
            delay_startup = false;
            //reset timers
            t_respond_recieved_tnet = SessionManager.GetAbsoluteTime();
            t_respond_recieved_photon = SessionManager.GetAbsoluteTime();
            t_respond_send_photon = SessionManager.GetAbsoluteTime();
            t_respond_send_tnet = SessionManager.GetAbsoluteTime();
            Debug.Log("delay_startup " + GetTimeRespondSendFail(SessionManager.GetDisconnectionTimeoutSelf()));
        }

        chessManager.OnOnlineAnswer(_move, _move_num);

        // Confirmation goes back on both transports, whichever one delivered the move.
        PhotonNetworkManager.instance.DoRxMoveConfirmation(_move_num);
        RFC_Manager.instance.DoRxMoveConfirmation(_move_num);

    }

    public void MoveRespondAIRecieved(int _move_num, string answer, NetType n_type)
    {
        if (delay_startup)
        {
            delay_startup = false;
            t_respond_recieved_tnet = SessionManager.GetAbsoluteTime();
            t_respond_recieved_photon = SessionManager.GetAbsoluteTime();
            t_respond_send_photon = SessionManager.GetAbsoluteTime();
            t_respond_send_tnet = SessionManager.GetAbsoluteTime();
            Debug.Log("delay_startup " + GetTimeRespondSendFail(SessionManager.GetDisconnectionTimeoutSelf()));
        }
        chessManager.OnEngineOnlineAnswer(_move_num,  answer);

        // Only an answer for the pending move number clears it; answers for older moves leave the
        // resend running.
        if(mTransmitt != null && _move_num == mTransmitt.move_num)    mTransmitt = null;




        // The transport that answered has shown it works, so the other one may be suspended if
        // IsNetCanBeSuspended allows it.
        if (n_type == NetType.Photon)
        {
            if(IsNetCanBeSuspended(NetType.Tnet)) SuspendNetType(true, NetType.Tnet);
        }
        if (n_type == NetType.Tnet)
        {
            if(IsNetCanBeSuspended(NetType.Photon)) SuspendNetType(true, NetType.Photon);
        }
    }

    /// <summary>
    /// Same clearing and suspension rule as the AI answer, for a plain confirmation of our sent
    /// move.
    /// </summary>
    public void SendMoveRespondConfirmed(int _move_num, NetType n_type)
    {
        if (mTransmitt != null && _move_num == mTransmitt.move_num)    mTransmitt = null;

        if (n_type == NetType.Photon)
        {
            if(IsNetCanBeSuspended(NetType.Tnet)) SuspendNetType(true, NetType.Tnet);
        }
        if (n_type == NetType.Tnet)
        {
            if(IsNetCanBeSuspended(NetType.Photon)) SuspendNetType(true, NetType.Photon);
        }
    }

    /// <summary>
    /// Callers check that mTransmitt is set first; the timestamp paces resends 5 units apart.
    /// </summary>
    private void SendMoveRespond(bool onlineGame_mode)
    {
        t_send_move_respond_last = SessionManager.GetAbsoluteTime();

        RFC_Manager.instance.DoRxMove(onlineGame_mode, mTransmitt);
        PhotonNetworkManager.instance.DoRxMove(onlineGame_mode, mTransmitt);
    }

    private float GetDelayDelta()
    {
        if (delay_startup)
            return SessionManager.GetTimeStartupDelay();
        return 0;
    }

    /// <summary>
    /// Measured from when the move was queued, not from the latest resend, so resending does not
    /// postpone these failures.
    /// </summary>
    private bool GetSendMoveAwaitFail(float max_value)
    {
        return (SessionManager.GetAbsoluteTime() - t_send_move_respond_init > max_value + GetDelayDelta());
    }

    private bool NeedSendTimeRespond()
    {
        return (SessionManager.GetAbsoluteTime() - t_send_time_respond_last >= ivl_send_time_respond);
    }

    private bool NeedSendMoveRespond()
    {
        return (SessionManager.GetAbsoluteTime() - t_send_move_respond_last >= ivl_send_move_respond && this.mTransmitt != null);
    }

    private void SwitchToBackup()
    {
        NetworkManager.instance.SwitchToBackup();
    }

    /// <summary>
    /// Fails only when both transports' send times are stale. For example, with Photon last sent 8
    /// units ago, TNet 3 ago and a limit of 5 with no startup delay, the minimum is 3 and the check
    /// passes.
    /// </summary>
    public bool GetTimeRespondSendFail(float max_value)
    {
        return (Mathf.Min((SessionManager.GetAbsoluteTime() - t_respond_send_photon), (SessionManager.GetAbsoluteTime() - t_respond_send_tnet)) > max_value + GetDelayDelta());
    }

    public float GetTimeRespondSendTimeout()
    {
        return (Mathf.Min((SessionManager.GetAbsoluteTime() - t_respond_send_photon), (SessionManager.GetAbsoluteTime() - t_respond_send_tnet)));
    }

    public bool GetTimeRespondRecievedFail(float max_value)
    {
        return (Mathf.Min((SessionManager.GetAbsoluteTime() - t_respond_recieved_photon), (SessionManager.GetAbsoluteTime() - t_respond_recieved_tnet)) > max_value + GetDelayDelta());
    }

    private float GetTimeRespondRecievedTimeout()
    {
        return (Mathf.Min((SessionManager.GetAbsoluteTime() - t_respond_recieved_photon), (SessionManager.GetAbsoluteTime() - t_respond_recieved_tnet)));
    }

    /// <summary>
    /// Sends player 0's clock on both transports. Only transports that are currently alive have
    /// their send time refreshed, so a dead transport's age keeps growing and the minimum follows
    /// the live one.
    /// </summary>
    public void TimeRespondSend()
    {
        t_send_time_respond_last = SessionManager.GetAbsoluteTime();
        RFC_Manager.instance.DoRxPlayerTime(chessManager.playerTimeManager.GetPlayerTime(0));
        PhotonNetworkManager.instance.DoRxPlayerTime(chessManager.playerTimeManager.GetPlayerTime(0));

        if (IsNetworkAlive(NetType.Tnet)) t_respond_send_tnet = SessionManager.GetAbsoluteTime();
        if (IsNetworkAlive(NetType.Photon)) t_respond_send_photon = SessionManager.GetAbsoluteTime();
    }

    /// <summary>
    /// Marks the sending transport as heard from, ends the startup grace and re-arms the single
    /// reconnect. The opponent's clock and move limit are then overwritten from the packet.
    /// </summary>
    public void TimeRespondRecieve(NetType n_type, float time_value, float movemax_value)
    {
        if (n_type == NetType.Tnet) t_respond_recieved_tnet = SessionManager.GetAbsoluteTime();
        if (n_type == NetType.Photon) t_respond_recieved_photon = SessionManager.GetAbsoluteTime();

        delay_startup = false;
        has_network_reconn = false;

        chessManager.playerTimeManager.OverridePlayersTime(-1, time_value, true, false);
        chessManager.playerTimeManager.OverrideOpponentMovemax(movemax_value);
    }

    /// <summary>
    /// Consecutive identical messages are dropped, including a real repeat. A global message
    /// reaches the lobby menu unless server-side chat mode (value 1) is on, where only
    /// server-originated messages pass; a non-global message goes to the in-game chat box.
    /// </summary>
    public void ChatMessageRecieve(string message, bool global, bool from_server)
    {
        Debug.Log("ChatMessageRecieve " + message);

        if (chat_last_message == message) return;
        chat_last_message = message;

        if (global)
        {
            if (SessionManager.chat_useServerside != 1 || from_server)
            {
                if (mOnline != null)
                    mOnline.RecieveChatMessage(message);
            }
        }
        else
        {
            if (chessManager != null)
                chessManager.playMenuManager.ChatBoxMessage(message);
        }
    }

    /// <summary>
    /// Sent only through TNet. A session ban blocks only global chat.
    /// </summary>
    public void ChatMessageSend(string message, bool global_chat)
    {
        if (SessionManager.chat_sessioned_ban && global_chat) return;
        
        RFC_Manager.instance.DoChatMessage(message, global_chat);
    }

    /// <summary>
    /// Shows the ban notice locally, in the lobby chat when no game is running and in the game chat
    /// otherwise. It is marked as from the server so server-side chat mode displays it.
    /// </summary>
    public void ChatShowMessageBanned()
    {
        if (!SessionManager.game_in_progress)
        {
            ChatMessageRecieve("[FF0000]" + LangInternational.instance.TranslateItemValue("<chat_banned_message>") + "[-]", true, true);
        }
        else
        {
            ChatMessageRecieve("[FF0000]" + LangInternational.instance.TranslateItemValue("<chat_banned_message>") + "[-]", false, true);
        }
    }

    /// <summary>
    /// Ignored until the lobby menu is ready. Requests addressed to this player drive the
    /// play-request handshake. Requests between other players only mark both entries busy or free
    /// in the lobby list, and the handshake states leave the list unchanged.
    /// </summary>
    public void LobbyRequestIn(string target_uniq, string sender_nameraw, string state, NetType n_type)
    {
        if (mOnline == null || !mOnline.ready) return;

        if (target_uniq == SessionManager.GetPlayerUniq())
        {
            switch (state)
            {
                case "request_to_play":
                    mOnline.RequestPlay_Rx(sender_nameraw, n_type);
                    break;
                case "request_declined":
                    mOnline.RquestPlay_Tx_Declined();
                    break;
                case "request_drop":
                    mOnline.RequetPlay_Rx_drop();
                    break;
                case "handshake_request":
                    mOnline.RequetPlay_Tx_handshake(sender_nameraw, n_type);
                    break;
                case "handshake_processed":
                    mOnline.RequetPlay_Rx_processed(sender_nameraw, n_type);
                    break;
                default: break;
            }
        }
        else
        {
            // The sender's unique id is the first 8 characters of its packed name, or null when
            // the name is shorter than that.
            string sender_uniq = NameToUniq(sender_nameraw);
            switch (state)
            {
                case "request_to_play":
                    mOnline.scroll.SetEntryBusy(target_uniq, sender_uniq, true);
                    break;

                case "request_declined":
                
                case "request_drop":
                    mOnline.scroll.SetEntryBusy(target_uniq, sender_uniq, false);
                    break;
                case "handshake_request":
                case "handshake_processed":
                    break;
                default: break;
            }
        }
    }

    public void LobbyRequestOut(string target_uniq, string state)
    {
        RFC_Manager.instance.DoRxRequest(target_uniq, state);
        PhotonNetworkManager.instance.DoRxRequest(target_uniq, state);
    }

    public void TxMessage(string message)
    {
        PhotonNetworkManager.instance.DoRxMessage(message);
        RFC_Manager.instance.DoRxMessage(message);
    }

    /// <summary>
    /// Only acted on in online mode. "draw_forced" is handled as an opponent resignation; unknown
    /// strings are just logged.
    /// </summary>
    public void RxMessage(string message)
    {
        if (SessionManager.GetGameMode() != SessionManager.GameMode.Online) return;
        Debug.Log(message);
        if (message == "draw_accepted") chessManager.playMenuManager.OnDrawRequestAnswer(true);
        if (message == "draw_rejected") chessManager.playMenuManager.OnDrawRequestAnswer(false);
        if (message == "draw_request") chessManager.playMenuManager.OnDrawRequestIncome();
        if (message == "draw_forced") chessManager.playMenuManager.OnOpponentResign();
        if (message == "draw_cancelled") chessManager.playMenuManager.OnDrawCancell();

        if (message == "rematch_accepted") chessManager.playMenuManager.OnRematchRequestAnswer(true);
        if (message == "rematch_rejected") chessManager.playMenuManager.OnRematchRequestAnswer(false);
        if (message == "rematch_cancelled") chessManager.playMenuManager.OnRematchCancel();
        if (message == "rematch_request") chessManager.playMenuManager.OnRematchRequestIncome();


    }

    /// <summary>
    /// Ends a registration connection once registration succeeds: REGISTER drops to DISCONNECTED
    /// and LobbyRegister becomes Lobby. Nothing changes while a game is running.
    /// </summary>
    public void OnRegistered()
    {
        if (!SessionManager.game_in_progress)
        {
            if (GetConnectionType() == ConnectionType.REGISTER) SetNetConnection(ConnectionType.DISCONNECTED);
            if (GetConnectionType() == ConnectionType.LobbyRegister) SetNetConnection(ConnectionType.Lobby);
        }
    }

    //CONNECTION TYPES
    //DISCONNECTED;
    //REGISTER;
    //Lobby;
    //AICLOUD;
    //Online;
    //Automach;

    public void SetNetConnection(ConnectionType _connection_type)
    {
        // An unregistered request to disconnect becomes REGISTER. Asking for the current type
        // returns without reconnecting. Switching between REGISTER and LobbyRegister only changes
        // the recorded type, since both use the same server settings. Any other change computes
        // TNet and Photon targets for the new type and applies them.
        Debug.Log("SetNetConnection " + _connection_type);

        //register request
        if (!SessionManager.registered && _connection_type == ConnectionType.DISCONNECTED) _connection_type = ConnectionType.REGISTER;

        //already in use (fixes reconnections)
        if (connection_current == _connection_type) return;

        //lobby and register close together
        if (connection_current == ConnectionType.LobbyRegister && _connection_type == ConnectionType.REGISTER)
        {
            connection_current = ConnectionType.REGISTER;
            return;
        }

        if (connection_current == ConnectionType.REGISTER && _connection_type == ConnectionType.LobbyRegister)
        {
            connection_current = ConnectionType.LobbyRegister;
            return;
        }

        connection_current = _connection_type;

        // These defaults go unused for DISCONNECTED, which sends nothing to either transport.
        int t_id = 0, t_port = 0, ph_port = 0;
        string ph_server = string.Empty, ph_room = string.Empty;

        if (connection_current == ConnectionType.Lobby)
        {
            // Lobby uses the AI cloud Photon server with the room "Lobby", or "DONTCONNECT" when
            // automach_tWait is negative, and the lobby channel with port -1 on TNet.
            ph_port = 1;
            ph_server = PhotonNetworkManager.instance.GetServerAICloud();

            if(SessionManager.automach_tWait < 0)
            {
                ph_room = "DONTCONNECT";
            }
            else
            {
                ph_room = "Lobby";
            }

            t_id = SessionManager.instance.GetLobbyChannel();
            t_port = -1;
        }

        // Automatch uses a fixed TNet channel with port -2 and the alternative Photon server.
        if (connection_current == ConnectionType.Automach)
        {
            t_id = (int)NetworkManager.channels.Automach;
            t_port = -2;
            ph_port = 1;
            ph_server = PhotonNetworkManager.instance.GetServerAlternative();
            ph_room = "Automach";
        }

        // An online game takes every channel, port, server and room from the current game info.
        if (connection_current == ConnectionType.Online)
        {
            t_id = SessionManager.instance.GetOnlineGameInfo().tnet_channel_id;
            t_port = SessionManager.instance.GetOnlineGameInfo().tnet_port_id;
            ph_port = SessionManager.instance.GetOnlineGameInfo().ph_port_id;
            ph_server = SessionManager.instance.GetOnlineGameInfo().ph_server_id;
            ph_room = SessionManager.instance.GetOnlineGameInfo().ph_room_id;
        }

        // Registration and AI work share the AI cloud channel and the "SERVER" room, with ports
        // from SessionManager.
        if (connection_current == ConnectionType.AICLOUD || connection_current == ConnectionType.REGISTER || connection_current == ConnectionType.LobbyRegister)
        {
            t_id = (int)NetworkManager.channels.AIcloud;
            t_port = SessionManager.GetPortID(NetType.Tnet, true);

            ph_server = PhotonNetworkManager.instance.GetServerAICloud();
            ph_port = SessionManager.GetPortID(NetType.Photon, true);
            ph_room = "SERVER";
        }

        // DISCONNECTED gives neither transport new settings; this method does not close the
        // existing connections.
        if (connection_current != ConnectionType.DISCONNECTED)
        {
            NetworkManager.instance.SetConnection(t_id, t_port, RawPlayerName());
            PhotonNetworkManager.instance.SetConnectionInfo(ph_port, ph_server, ph_room, RawPlayerName());
        }

        // Every applied change clears suspension on both transports, subject to the old-version
        // rule for TNet.
        SuspendNetType(false, NetType.All);
    }

    /// <summary>
    /// Suspension needs a positive TNet disconnection timeout, a non-lobby connection and
    /// registration. nettype_priority 0 forbids all suspension, 1 keeps TNet active and 2 keeps
    /// Photon active.
    /// </summary>
    public bool IsNetCanBeSuspended(NetType nettype)
    {
        bool ret = (SessionManager.GetDisconnectionTimeoutTn() > 0) && connection_current != ConnectionType.Lobby && SessionManager.registered;
        
        if (ret)
        {
            if (nettype == NetType.Tnet && SessionManager.nettype_priority == 1) ret = false;
            if (nettype == NetType.Photon && SessionManager.nettype_priority == 2) ret = false;
            if (SessionManager.nettype_priority == 0) ret = false;
        }

        return ret;
    }


    //LOBBY CALLBACKS

    //When any item connecters
    public void LobbyConnected(NetType n_type)
    {
        string[] raw_names = null;

        if (n_type == NetType.Tnet) raw_names = NetworkManager.instance.LobbyPlayersGet();
        if (n_type == NetType.Photon) raw_names = PhotonNetworkManager.instance.LobbyPlayersGet();

        if (raw_names != null)
        {
            ShuffleStrings(raw_names);

            if (mOnline != null && mOnline.ready)
                mOnline.LobbyEntryAddSourceList(raw_names, n_type);
        }

    }

    /// <summary>
    /// Fisher–Yates shuffle: Unity's integer Random.Range excludes its maximum, so each slot swaps
    /// with a random slot from itself to the end.
    /// </summary>
    private void ShuffleStrings(string[] texts)
    {
        for (int i = 0; i < texts.Length; i++)
        {
            string temp = texts[i];
            int randomIndex = Random.Range(i, texts.Length);
            texts[i] = texts[randomIndex];
            texts[randomIndex] = temp;
        }
    }


    //Called if network disconnected
    public void LobbyDisconnected(NetType n_type)
    {
        if (mOnline != null && mOnline.ready)
            mOnline.LobbyEntryRemoveSourceList(n_type);
    }

    public void LobbyAddSource(string name_raw, NetType n_type)
    {
        if (mOnline != null && mOnline.ready)
            mOnline.LobbyEntryAddSource(name_raw, n_type);
    }

    public void LobbyRemoveSource(string name_raw, NetType n_type)
    {
        if (mOnline != null && mOnline.ready)
            mOnline.LobbyEntryRemoveSource(name_raw, n_type);
    }

    //DISABLE CONNECTIONS
    public void ResetConnection()
    {
        // Only TNet is disconnected here; Photon is left as it is.
        NetworkManager.instance.Disconnect();
    }

    //CONVERTER FUNCTIONS
    public string RawPlayerName()
    {
        // Packs the profile in this order: unique id, session id, elo, wins, draws and losses as 4
        // zero-padded digits each, side plus one, time limit and increment as 2 digits each,
        // language, a 3-digit value, name padded to 20, city 15, flag 3, latitude 6, longitude 6,
        // gender plus one, and move limit as 2 digits.
        string ret = string.Empty;

        string player_lang = SessionManager.lang;
        string player_name = StringFixedLen(SessionManager.GetPlayerName(false), 20);
        // Numbers are clamped to fit their width, so an elo of 12345 is sent as "9999".
        string player_elo = Digit_to_FixedString(SessionManager.elo, 4);
        string player_wins = Digit_to_FixedString(SessionManager.wins_online, 4);
        string player_draws = Digit_to_FixedString(SessionManager.draws_online, 4);
        string player_looses = Digit_to_FixedString(SessionManager.looses_online, 4);
        string player_side = (SessionManager.GetSide() + 1).ToString();
        string player_time_limit = Digit_to_FixedString(SessionManager.opt_time_limit, 2);
        string player_time_move_incr = Digit_to_FixedString(SessionManager.opt_time_move_incr, 2);
        string player_lanp = Digit_to_FixedString(SessionManager.GetLanp(), 3);
        string player_uniq = SessionManager.id_uniq;
        string player_session = SessionManager.id_session;
        string player_loc = SessionManager.GetLocCity();
        // When city sharing is off the city becomes empty and is padded to 15 spaces, keeping
        // later offsets fixed.
        if (!SessionManager.GetCityState()) player_loc = string.Empty;
        string player_city = StringFixedLen(player_loc, 15);
        string player_flagCode = StringFixedLen(SessionManager.GetFlagCode(false), 3);
        // Two decimals, then cut or padded to 6 characters: 51.5 becomes "51.50 " and -123.45
        // becomes "-123.4".
        string player_latitude = StringFixedLen(SessionManager.GetLocLatLong().x.ToString("0.00"), 6);
        string player_longitude = StringFixedLen(SessionManager.GetLocLatLong().y.ToString("0.00"), 6);
        string player_gender = (SessionManager.GetPlayerGender(false) + 1).ToString();
        string player_timemovemax = Digit_to_FixedString(SessionManager.GetTimeMoveMax(), 2);
        ret =
            player_uniq +
            player_session +
            player_elo +
            player_wins +
            player_draws +
            player_looses +
            player_side +
            player_time_limit +
            player_time_move_incr +
            player_lang +
            player_lanp +
            player_name +
            player_city +
            player_flagCode +
            player_latitude +
            player_longitude +
            player_gender +
            player_timemovemax;

        

        return ret;
    }

    /// <summary>
    /// Throws on a null argument; a string shorter than 8 characters returns null.
    /// </summary>
    public string NameToUniq(string name_raw)
    {
        if (name_raw.Length < 8) return null;
        return name_raw.Substring(0, 8);
    }


    public PlayerData NameToPlayerData(string name_raw, NetType n_type)
    {
        // Strings that are empty or shorter than 55 characters return null; everything below reads
        // fixed offsets up to character 55.
        if (name_raw == string.Empty) return null;
        if (name_raw.Length < 55) return null;

        PlayerData pdata = new PlayerData();

        // The two port digits sit inside the 4-character session block, at positions 6 and 7.
        string sPhotonPort = name_raw.Substring(7, 1);
        string sTnetPort = name_raw.Substring(6, 1);
        string id_uniq = name_raw.Substring(0, 4);
        string id_session = name_raw.Substring(4, 4);
        string sElo = name_raw.Substring(8, 4);
        string sWins = name_raw.Substring(12, 4);
        string sDraws = name_raw.Substring(16, 4);
        string sLoose = name_raw.Substring(20, 4);
        string sSide = name_raw.Substring(24, 1);
        string sTime_Limit = name_raw.Substring(25, 2);
        string sTime_Move_Incr = name_raw.Substring(27, 2);
        string sLanguage = name_raw.Substring(29, 3);
        string sForceQuits = name_raw.Substring(32, 3);

        // Strips up to two leading zeros, so "007" becomes "07" and then "7".
        if (sForceQuits.Substring(0, 1) == "0") sForceQuits = sForceQuits.Substring(1, 2);
        if (sForceQuits.Substring(0, 1) == "0") sForceQuits = sForceQuits.Substring(1, 1);

        // The game version is the second character of the session block. A field that fails to
        // parse leaves its int at 0.
        int.TryParse(id_session.Substring(1, 1), out pdata.gameversion);
        int.TryParse(sTime_Move_Incr, out pdata.time_move_incr);
        int.TryParse(sTime_Limit, out pdata.time_limit);
        int.TryParse(sDraws, out pdata.draws);
        int.TryParse(sWins, out pdata.wins);
        int.TryParse(sLoose, out pdata.looses);
        int.TryParse(sPhotonPort, out pdata.photon_multiplayer_id);
        int.TryParse(sTnetPort, out pdata.self_tnet_port_id);
        int.TryParse(sElo, out pdata.elo);
        int.TryParse(sForceQuits, out pdata.forcequits);

        // Only strings longer than 85 characters carry the location, flag, gender and move-limit
        // fields, so a shorter profile leaves those fields at their defaults. The move limit at
        // 86..87 came later: a profile of 86 or 87 characters (an older client) leaves it at 0.
        if (name_raw.Length > 85)
        {
            string sCity = name_raw.Substring(55, 15).Trim();
            string sFlagCode = name_raw.Substring(70, 3).Trim();
            string sLatitude = name_raw.Substring(73, 6).Trim();
            string sLongitude = name_raw.Substring(79, 6).Trim();
            string sGenderRaw = name_raw.Substring(85, 1).Trim();
            string sTimemovemax = name_raw.Length > 87 ? name_raw.Substring(86, 2) : string.Empty;

            float.TryParse(sLatitude, out pdata.loc_lat);
            float.TryParse(sLongitude, out pdata.loc_lon);
            int.TryParse(sTimemovemax, out pdata.time_movemax);

            int tmpGender = 0;
            int.TryParse(sGenderRaw, out tmpGender);
            // The packed gender is one higher than the stored value, so "1" gives 0 and a missing
            // or unparsable digit gives -1.
            tmpGender--;
            pdata.gender = tmpGender;

            pdata.loc_city = sCity;
            pdata.flagCode = sFlagCode;
        }

        int side = 0;
        int.TryParse(sSide, out side);
        // Same offset rule as gender: "1" gives side 0 and an unparsable digit gives -1.
        side--;

        pdata.raw = name_raw;
        pdata.side = side;
        pdata.lang = sLanguage;
        // The 20-character name keeps the space padding RawPlayerName added; only the location
        // fields are trimmed.
        pdata.name = name_raw.Substring(35, 20);
        pdata.source_tnet = n_type == NetType.Tnet;
        pdata.source_photon = n_type == NetType.Photon;
        pdata.id_uniq = id_uniq + id_session;
        return pdata;
    }

    /// <summary>
    /// Pads with trailing spaces or truncates to exactly _len characters: "Bob" with 5 gives "Bob
    /// ".
    /// </summary>
    private string StringFixedLen(string _value, int _len)
    {
        string ret = _value;
        if (ret.Length < _len)
        {
            int missing = _len - ret.Length;
            for (int i = 0; i < missing; i++)
            {
                ret += " ";
            }
        }
        if (ret.Length > _len)
        {
            ret = ret.Substring(0, _len);
        }
        return ret;
    }

    /// <summary>
    /// Clamps to the range 0 to 10^char_num - 1, then left-pads with zeros: 42 with 4 gives "0042",
    /// and -3 gives "0000".
    /// </summary>
    private string Digit_to_FixedString(int value, int char_num)
    {
        value = Mathf.FloorToInt(Mathf.Clamp(value, 0, Mathf.Pow(10, char_num) - 1));
        string ret = string.Empty;
        int missing = char_num - value.ToString().Length;
        for (int i = 0; i < missing; i++)
        {
            ret += "0";
        }
        return ret + value.ToString();
    }
}
