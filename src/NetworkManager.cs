using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Xml.Serialization;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using TNet;


public class NetworkManager : MonoBehaviour 
{
	//PUBLIC PARAMETERS
	public bool suspend = false;
	public static NetworkManager instance;
	public enum channels { Automach=1,OnlineGame=2,AIcloud=3,BACKUP=4 };
	public int connection_fails = 0;
	public string hostname_to_resolve;
	public string ip_endpoint = string.Empty;
	public string ip_local = string.Empty;
	public int server_port;
	
	//PRIVATE PARAMETERS
	private static int[] server_GamePorts;
	private static int channel_to_join = (int)channels.AIcloud; //3 = cloud
	private static int server_main_port = 5227;
	private static int server_backup_port = -1;
	private static int server_automach_port = 5127;
	private static float conn_check_time = -999.0f;
	private const float conn_interval = 1.0f; // 1 sec
	public  static float conn_ok_time;
	private string server_main_hostname = "game-server.example";
	private string server_backup_hostname = "game-backup.example";
	private float delay_startup = 0.3f;
	public float timer_register = 9999.0f;
	private float awake_time = 0.0f;
	public bool status_online = false;
	public static bool server_using_backup = false;

	private float ip_delay = 0.0f;
	private bool ip_endpoint_predefined = false;

	private bool _thread_UpdateEndpoint_started = false;
	private float thread_UpdateEndpoint_timer = 0.0f;
	private Thread thread_ip_global;
	private bool _thread_UpdateIPLocal_started = false;
	private Thread thread_ip_local;

	private float t_disconn = 999.0f;
	
	// Use this for initialization
	void Awake()
	{   
		// Only the first instance survives scene loads; any later copy destroys its whole
		// GameObject at once.
		if (NetworkManager.instance)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			NetworkManager.instance = this;

			// The five game ports run 5327 to 5727 in steps of 100, above the automatch port 5127
			// and the main port 5227.
			server_GamePorts = new int[5];
			server_GamePorts[0] = 5327;
			server_GamePorts[1] = 5427;
			server_GamePorts[2] = 5527;
			server_GamePorts[3] = 5627;
			server_GamePorts[4] = 5727;

			hostname_to_resolve = server_main_hostname;
			server_port = server_main_port;
		}
	}

	// Use this for initialization
	void Start () 
	{

	}

	public void SetServerIpPredefined( string _server_main_ip, string _server_backup_ip )
	{
		// The next connection goes to these addresses; a live one is kept.
		server_main_hostname = _server_main_ip;
		server_backup_hostname = _server_backup_ip != string.Empty ? _server_backup_ip : _server_main_ip;
		hostname_to_resolve = server_using_backup ? server_backup_hostname : server_main_hostname;
		ip_endpoint_predefined = true;
		ip_endpoint = string.Empty;
	}

	private void UpdateIPLocal()
	{
		_thread_UpdateIPLocal_started = true;

		// Keeps retrying every 1.5 s until an address string comes back, so this thread never ends
		// while the external address stays empty.
		while (ip_local == string.Empty) 
		{
			ip_local = TNet.Tools.externalAddress.ToString();
			SessionManager.SetIP(ip_local);
			System.Threading.Thread.Sleep(1500);
		}

		_thread_UpdateIPLocal_started = false;	
	}
	// Update is called once per frame
	void Update () 
	{
		t_disconn += Time.deltaTime;
		if (!TNManager.isConnected) status_online = false;

		if (suspend || Time.time - awake_time < delay_startup) return;

		if (thread_ip_local == null)
		{
			thread_ip_local = new Thread(UpdateIPLocal);
			thread_ip_local.IsBackground = true;
			thread_ip_local.Start();
		}

		// Once a second: (re)connect when the link is down; Connect joins the channel once connected.
		if (Time.time - conn_check_time > conn_interval)
		{
			conn_check_time = Time.time;
			Connect();
		}
		return;
	}

	private void UpdateIpEndpoint()
	//update the current target IP endpoint either from the IP that has been set from outside
	//or by internal DNS resolution
	{
		if( !ip_endpoint_predefined )
		{
			// The started flag stops a second resolver thread while one is already running; it is
			// set inside the thread, so two quick calls can still both start one.
			if(!_thread_UpdateEndpoint_started)
			{
				// Clearing the endpoint is what makes the resolver loop run; a leftover value
				// would skip resolution.
				ip_endpoint = string.Empty;
				
				thread_ip_global = new Thread(UpdateIPEndpointThread);
				thread_ip_global.IsBackground = true;
				thread_ip_global.Start(); 
			}
		}
		else
		{
			// A predefined endpoint bypasses DNS and uses the hostname string as the connect
			// target.
			if( !server_using_backup )
			{
				ip_endpoint = server_main_hostname;
			}
			else
			{
				ip_endpoint = server_backup_hostname;
			}
		}
	}

	private void UpdateIPEndpointThread()
	{
		_thread_UpdateEndpoint_started = true;
		IPHostEntry ipHostInfo;


		while (ip_endpoint == string.Empty) 
		{
			// Only the first address returned is used; an empty list or a failed lookup ends the
			// thread and clears the started flag, so the next Connect tries the lookup again.
			try
			{
				ipHostInfo = Dns.GetHostEntry(hostname_to_resolve);
				ip_endpoint = ipHostInfo.AddressList[0].ToString();
			}
			catch (System.Exception e)
			{
				Debug.Log("UpdateIPEndpoint failed " + hostname_to_resolve + ": " + e.Message);
				_thread_UpdateEndpoint_started = false;
				return;
			}

			SessionManager.SetLogScreen("IP_ENDPOINT:"+ip_endpoint);

			System.Threading.Thread.Sleep(500);
		}

		_thread_UpdateEndpoint_started = false;	

		Debug.Log("UpdateIPEndpoint END "+server_main_hostname+" "+ip_endpoint);
	}

	public void SwitchToBackup()
	{
		// At most once per backup timeout, since it is asked every frame while the answers stay away.
		if (t_disconn < SessionManager.GetBackupTimeout()) return;
		server_using_backup = !server_using_backup;
		hostname_to_resolve = server_using_backup ? server_backup_hostname : server_main_hostname;
		CleanIpEndpoint();
	}

	
	public void CleanIpEndpoint()
	{
		// The endpoint is found again and the link made anew.
		ip_endpoint = string.Empty;
		Disconnect();
	}



	public void SetConnection( int channel, int port_id, string p_name )
	{
		// port_id -1 is the main port, -2 the automatch port, 0..4 the game ports.
		int port = port_id == -2 ? server_automach_port : (port_id < 0 ? server_main_port : server_GamePorts[port_id]);
		channel_to_join = channel;
		TNManager.playerName = p_name;

		if (port != server_port)
		{
			server_port = port;
			Disconnect();
		}
		else if (TNManager.isConnected && TNManager.channelID != channel)
		{
			TNManager.JoinChannel(channel_to_join, null, false, 9999, string.Empty);
		}
	}


	private void Connect()
	{
		if( ip_endpoint != string.Empty )
		{
			// Only one connect attempt at a time, and only once more than a second has passed
			// since the disconnect.
			if (!TNManager.isConnected && !TNManager.isTryingToConnect && t_disconn > 1.0f) 
			{	
				Debug.Log("Connect "+ip_endpoint+" "+server_port);
				//normal connect
				TNManager.Connect(ip_endpoint, server_port);
			}
		}
		else
		{
			// With no endpoint yet, this call starts resolution and a later Connect call does the
			// connecting.
			UpdateIpEndpoint();
		}
	}

	public void Disconnect()
	{
		t_disconn = 0.0f;
		status_online = false;
		TNManager.Disconnect();
	}


	public string[] LobbyPlayersGet()
	{
		string[] players = null;

		if (TNManager.channelID == SessionManager.instance.GetLobbyChannel())
		{
			players = new string[TNManager.players.Count];
			for (int i = 0; i < TNManager.players.Count; i++)
				players[i] = TNManager.players[i].name;
		}
		return players;
	}

	
	//TNET CALLBACKS:
	void OnNetworkConnect (bool result, string message)
	{
		if (result)
		{ 
			Debug.Log("OnNetworkConnect");

			//ok already connected now join channel
			TNManager.JoinChannel(channel_to_join, null, false, 9999, string.Empty);
		}
	}
	
	void OnNetworkDisconnect ()
	{
		if (channel_to_join == SessionManager.instance.GetLobbyChannel())
		{
			NetConnector.instance.LobbyDisconnected(NetConnector.NetType.Tnet);
		}
	}

	void OnNetworkJoinChannel(bool result, string message)
	{
		// Online only when the join succeeded.
		status_online = result;

		if( result )
		{
			if (TNManager.channelID == SessionManager.instance.GetLobbyChannel())
			{
				NetConnector.instance.LobbyConnected(NetConnector.NetType.Tnet);
			}
		}
		else
		{
			//something went wrong, cannot join! Exit game
			TNManager.Disconnect();
		}
	}

	void OnNetworkLeaveChannel()
	{
		if (channel_to_join == SessionManager.instance.GetLobbyChannel())
		{
			NetConnector.instance.LobbyDisconnected(NetConnector.NetType.Tnet);
		}
	}
	
	void OnNetworkPlayerJoin (TNet.Player p)
	{
		if (channel_to_join == SessionManager.instance.GetLobbyChannel())
		{
			NetConnector.instance.LobbyAddSource(p.name,NetConnector.NetType.Tnet);
		}
	}

	void OnNetworkPlayerLeave(TNet.Player p)
	{
		if (channel_to_join == SessionManager.instance.GetLobbyChannel())
		{
			NetConnector.instance.LobbyRemoveSource(p.name,NetConnector.NetType.Tnet);
		}
	}
}
