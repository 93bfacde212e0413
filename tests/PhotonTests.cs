using System;
using System.Reflection;
using Xunit;
using NT = NetConnector.NetType;

[Collection("Program")]
public class PhotonTests
{
	static readonly string[] PhotonOnly = { "--photon-only" };
	const string Address = "127.0.0.6";	// this test's own, as in OnlineTests

	[Fact]
	public void MovesCrossOverPhotonAlone()
	{
		Assert.True(Server.Start(Address, PhotonRooms.Ports(PhotonOnly)));
		try
		{
			using (OnlineTests.Prog a = new OnlineTests.Prog(OnlineTests.NewDir(), Address))
			using (OnlineTests.Prog b = new OnlineTests.Prog(OnlineTests.NewDir(), Address))
			{
				OnlineTests.MeetInTheLobbyAndStartAGame(a, b);
				b.Send("tap e2", "tap e4");	// Bob, asked, keeps white
				a.Until("4 . . . . P . . .");
				a.Send("tap e7", "tap e5");
				Assert.Equal(OnlineTests.LastBoard(a.Until("5 . . . . p . . .")), OnlineTests.LastBoard(b.Until("5 . . . . p . . .")));
			}
		}
		finally
		{
			Server.Stop();
		}
	}

	static bool Alive(NT t) => (bool)typeof(NetConnector).GetMethod("IsNetworkAlive", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(NetConnector.instance, new object[] { t });

	static void Until(HostProgram h, Func<bool> done)
	{
		for (DateTime end = DateTime.Now.AddSeconds(15); !done() && DateTime.Now < end; ) h.Frame();
		Assert.True(done());
	}

	[Fact]
	public void PhotonIsAliveInItsRoomAndSuspendsByPriority()
	{
		Assert.True(Server.Start(Address, PhotonRooms.Ports(PhotonOnly)));
		try
		{
			HostProgram h = HostProgram.Start(OnlineTests.NewDir(), Address);
			NetConnector nc = NetConnector.instance;
			PhotonNetworkManager pm = PhotonNetworkManager.instance;
			SessionManager.nettype_priority = 3;
			Assert.False(nc.IsNetCanBeSuspended(NT.Tnet) || nc.IsNetCanBeSuspended(NT.Photon));	// not registered
			nc.SetNetConnection(NetConnector.ConnectionType.DISCONNECTED);
			Until(h, () => SessionManager.registered);	// by the SERVER player, over Photon alone
			Assert.True(Alive(NT.Photon) && !Alive(NT.Tnet));
			nc.SetNetConnection(NetConnector.ConnectionType.Lobby);
			h.Frame();
			Assert.False(Alive(NT.Photon));	// alive only in the wanted room
			Assert.False(nc.IsNetCanBeSuspended(NT.Photon));	// never in the lobby
			Until(h, () => nc.GetConnectionStatus(true));
			// Priority (and the Tn timeout): which of Tnet and Photon may be suspended when the other answers.
			nc.SetNetConnection(NetConnector.ConnectionType.AICLOUD);
			foreach (string rule in new[] { "3 0 FF", "0 10 FF", "1 10 FT", "2 10 TF", "3 10 TT" })
			{
				string[] f = rule.Split(' ');
				SessionManager.OnServerRegistered("{\"nettype_priority\":" + f[0] + ",\"disconnection_timeout_tn\":" + f[1] + "}", true);
				nc.SendMoveRespondConfirmed(0, NT.Photon);
				nc.SendMoveRespondConfirmed(0, NT.Tnet);
				Assert.Equal(f[2], (NetworkManager.instance.suspend ? "T" : "F") + (pm.suspend ? "T" : "F"));
				Assert.Equal(f[2], (nc.IsNetCanBeSuspended(NT.Tnet) ? "T" : "F") + (nc.IsNetCanBeSuspended(NT.Photon) ? "T" : "F"));
				nc.SetNetConnection(NetConnector.ConnectionType.REGISTER);	// a connection change un-suspends both
				nc.SetNetConnection(NetConnector.ConnectionType.AICLOUD);
				Assert.False(NetworkManager.instance.suspend || pm.suspend);
			}
			// A suspended Photon is not connected again; un-suspended, it is.
			pm.suspend = true;
			pm.Disconnect();
			h.Frames(2.5);
			Assert.False(Alive(NT.Photon));
			pm.suspend = false;
			Until(h, () => Alive(NT.Photon));
			// Tnet is never suspended in a game against a version below 3 (priority 3 lets both be).
			SessionManager.SetGameMode(SessionManager.GameMode.Online);
			nc.SendMoveRespondConfirmed(0, NT.Photon);
			Assert.False(NetworkManager.instance.suspend);
		}
		finally
		{
			Server.Stop();
		}
	}
}
