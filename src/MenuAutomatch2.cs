/*
 * Shows the automatch waiting screen and starts the game when a match arrives. Opening the menu
 * resets the timer and the player counter and registers with NetConnector in mode 2. SetPcount
 * raises the target player count, and each frame the displayed count moves toward it. OnMach
 * builds the online game info from the match parameters, stores it together with the timer in
 * SessionManager, shows the opponent, and passes the time spent waiting to MenuManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuAutomatch2 : MonoBehaviour
{
    public MenuManager mManager;
    public UILabel lbPcount;
    /// <summary>
    /// Only ever grows, because SetPcount ignores lower counts.
    /// </summary>
    int pCount_target;
    float pCount_current;
    public GameObject[] boxState;

    bool isMachPending;
    float tMachPending;

    public mItem_PlayerEntry entry;

    public AudioClip sound_clip;
    public AudioSource sound_fx;

    /// <summary>
    /// Seconds since the menu opened, passed to AutomachStartGame.
    /// </summary>
    float tSpend;

    // Update is called once per frame
    void Update()
    {
        tSpend += Time.deltaTime;

        // The displayed count climbs at 20 per second toward the target instead of jumping
        // straight to it.
        pCount_current = Mathf.MoveTowards(pCount_current, pCount_target, Time.deltaTime*20f);

        lbPcount.text = Mathf.FloorToInt(pCount_current).ToString();

        if (isMachPending)
        {
            tMachPending += Time.deltaTime;
            if (tMachPending>1.5f)
            {

            }
        }
    }

    public void OnMenuOpened()
    {
        Debug.Log("OnMenuOpened" + boxState[0].gameObject.activeSelf);
        tSpend = 0;
        pCount_current = 0;
        pCount_target = 0;
        // boxState 0 is the waiting view and boxState 1 the matched view that OnMach shows.
        boxState[0].SetActive(true);
        boxState[1].SetActive(false);
        NetConnector.instance.InitAutomach(null, this , 2);

    }

    public void OnMenuClosed()
    {

    }
    
    public void SetPcount(int val)
    {
        if (val>pCount_target)
        { pCount_target = val; }
    }

    public void OnMach(string opponent_raw, int tMovemax, int tTotal, int tIncr, int tnet_id, int ph_id, int side,bool ph_alternative)
    {
        NetConnector.PlayerData pd = NetConnector.instance.NameToPlayerData(opponent_raw, NetConnector.NetType.Tnet);

        SessionManager.SetGameMode(SessionManager.GameMode.Online);

        QuariLin.OnlineGameInfo ol_info = new QuariLin.OnlineGameInfo();
        ol_info.player_side = side;
        ol_info.player_opponent = pd;
        ol_info.ph_port_id = ph_id;
        ol_info.tnet_port_id = tnet_id;
        ol_info.ph_server_id = PhotonNetworkManager.instance.GetServerMain();

        // The player on side 1 uses their own unique ID as the Photon room, and the other side
        // uses the opponent's ID, so both ends name the same room.
        if (side == 1)
        {
            ol_info.ph_room_id = SessionManager.GetPlayerUniq();
        }
        else
        {
            ol_info.ph_room_id = pd.id_uniq;
        }

        // When the opponent runs game version 8 or later and separate channels are enabled, the
        // channel ID is the decimal concatenation of the two port IDs; for example, 12 and 3 give
        // 123.
        if ((SessionManager.opponent_gamever >= 8)&&(SessionManager.tn_separate_online_channel))
        {
                    string s_tnet = ol_info.tnet_port_id.ToString();
                    string s_ph = ol_info.ph_port_id.ToString();

                    ol_info.tnet_channel_id = int.Parse(s_tnet + s_ph);
        }
        else
        {
            // Otherwise the shared online-game channel is used.
            ol_info.tnet_channel_id = (int)NetworkManager.channels.OnlineGame;
        }


        SessionManager.SetTimer(tTotal, tMovemax, tIncr);

        // The info is stored first, because the next two lines read the side and the opponent's
        // Elo back through GetOnlineGameInfo.
        SessionManager.instance.SetOnlineGameInfo(ol_info);
        SessionManager.SetSide(SessionManager.instance.GetOnlineGameInfo().player_side);
        SessionManager.SetOpponentElo(SessionManager.instance.GetOnlineGameInfo().player_opponent.elo);
         if (side == 1)
        {
            SessionManager.SetRoomToJoinAutomach(SessionManager.GetPlayerUniq());
        }
         else
        {
            SessionManager.SetRoomToJoinAutomach(pd.id_uniq);
        }
       
        boxState[0].SetActive(false);
        boxState[1].SetActive(true);
        entry.player_data = pd;
        entry.Init(null, false, true);
        entry.UpdateStats();

        mManager.AutomachStartGame(tSpend);
        sound_fx.PlayOneShot(sound_clip);
        SessionManager.SetLogScreen("AUTOMACH_START " + pCount_target);
    }


}
