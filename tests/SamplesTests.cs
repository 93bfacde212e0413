using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The samples scene (--scene samples). Program B, started first (the room's master client, and "it"), is shared by the
// tests; each test starts program A here, which joins after it. Show lines: "path view ID owner ID [mine] at x y z".
[Collection("Program")]
public class SamplesTests : IClassFixture<SamplesTests.First>
{
	const string Address = "127.0.0.10";	// this test's own, as in OnlineTests

	public sealed class First : IDisposable
	{
		internal readonly OnlineTests.Prog b;
		public First()
		{
			Server.Start(Address, PhotonRooms.Ports(new string[0]));
			b = new OnlineTests.Prog(OnlineTests.NewDir(), Address, "--scene", "samples");
			b.Until(" me score 0 it");
		}
		public void Dispose() { b.Dispose(); Server.Stop(); }
	}

	readonly OnlineTests.Prog b;
	HostProgram a;
	int me;

	public SamplesTests(First first) { b = first.b; }

	void StartA()
	{
		a = HostProgram.Start(OnlineTests.NewDir(), Address, "samples");
		Until(() => PhotonNetwork.room != null && TNManager.channelID != 0);
		me = PhotonNetwork.player.ID;
	}

	void Until(Func<bool> done)
	{
		for (DateTime end = DateTime.Now.AddSeconds(20); !done(); a.Frame()) Assert.True(DateTime.Now < end);
	}

	/// <summary>What B showed until it showed the text; A's frames run meanwhile.</summary>
	string B(string text)
	{
		Task<string> t = Task.Run(() => b.Until(text));
		while (!t.IsCompleted) a.Frame();
		return t.Result;
	}

	string[] Lines(string part) => a.Run("show").Split('\n').Where(l => l.Contains(part)).ToArray();

	[Fact]
	public void SyncedObjectsFollowTheirOwnersDrag()
	{
		StartA();
		b.Send("mousedrag 100 50 1");	// moves B's robot, and the scene's boxes and cube (the master's)
		Until(() => !Lines("Synced Cube")[0].EndsWith("at 0.0 -3.0 0.0"));
		a.Frames(4);
		string[] theirs = Lines(" view ").Where(l => !l.Contains(" mine")).Select(l => l.Replace(" at ", " mine at ")).ToArray();
		Assert.Equal(10, theirs.Length);
		string shown = B(theirs.Single(l => l.StartsWith("Synced Cube")));
		Assert.All(theirs, l => Assert.Contains(l, shown));
	}

	[Fact]
	public void TwoCubeUpdatesInOneFrameKeepItsPositionANumber()
	{
		StartA();
		CubeExtra cube = GameObject.Find("Synced Cube").GetComponent<CubeExtra>();	// the master's: A follows it
		foreach (float x in new[] { 1f, 2f })
			cube.OnPhotonSerializeView(new PhotonStream(false, new object[] { new Vector3(x, -3f, 0f), Quaternion.identity }), new PhotonMessageInfo(null));
		cube.Update();
		Vector3 p = cube.transform.position;
		Assert.True(float.IsFinite(p.x) && float.IsFinite(p.y) && float.IsFinite(p.z), p.ToString());
	}

	[Fact]
	public void OwnersDragTheirOwnAndTheTagGoesToTheClickedOwner()
	{
		StartA();
		a.Run("mousedrag 100 50 1");
		string mine = Assert.Single(Lines(" mine at "));
		Assert.StartsWith("Robot Kyle RPG(Clone) view " + (me * 1000 + 1), mine);
		B(mine.Replace(" mine", string.Empty));
		Assert.True(Assert.Single(StandInPlayer.AllObjects(), g => g.name == "Pointer(Clone)").transform.parent.GetComponent<PhotonView>().isMine);
		a.Run("call ManualPhotonViewAllocator AllocateManualPhotonView");
		B("monsterprefab(Clone) view " + (me * 1000 + 2) + " owner " + me + " at");
		b.Send("click monsterprefab(Clone)");	// B is "it": the click tags A, the owner, and OnClickDestroy removes it everywhere
		Until(() => GameLogic.playerWhoIsIt == me && GameObject.Find("monsterprefab(Clone)") == null);
	}

	[Fact]
	public void InstantiatedAndAllocatedViewsSpawnOnBothSides()
	{
		StartA();
		a.Run("call ManualPhotonViewAllocator AllocateManualPhotonView");
		Assert.Equal(6, Lines("Physics Box(Clone) view ").Length);	// the master's scene objects, buffered
		Assert.Equal(2, Lines("Robot Kyle RPG(Clone) view ").Length);
		B("Robot Kyle RPG(Clone) view " + (me * 1000 + 1) + " owner " + me + " at");
		B("monsterprefab(Clone) view " + (me * 1000 + 2) + " owner " + me + " at");
	}

	[Fact]
	public void StatusGuiDisconnectsConnectsAndGoesToTheHub()
	{
		StartA();
		string shown = a.Run("show");
		Assert.Contains("gui: Joined\ngui: Disconnect\n", shown);
		Assert.Matches("gui: Time Offset: -?\\d{1,3}\ngui: fetch\n", shown);	// the server's clock is this machine's
		a.Run("gui fetch");
		a.Run("gui Disconnect");
		Assert.Contains("gui: Disconnected\ngui: Connect\n", a.Run("show"));
		a.Run("gui Connect");
		Until(() => PhotonNetwork.room != null);
		B("player " + PhotonNetwork.player.ID + " score 0");
		a.Run("gui ToHub");
		Assert.True(Application.loadedLevel == 0 && !PhotonNetwork.connected);
	}

	[Fact]
	public void ScoreSetByOneIsReadByTheOther()
	{
		StartA();
		foreach (string m in new[] { "SetScore", "AddScore" })
			typeof(PunPlayerScores).Assembly.GetType("ScoreExtensions").GetMethod(m).Invoke(null, new object[] { PhotonNetwork.player, 4 });
		B("player " + me + " score 8");
	}

	[Fact]
	public void TNetColourReachesALateJoinerAndCreatedObjectsGoEverywhere()
	{
		b.Send("click Colored Object");
		b.Until("Colored Object at -3.0 0.0 -20.0 colour 1 0 0");
		StartA();
		Until(() => Lines("Colored Object at").Single().EndsWith("colour 1 0 0"));
		a.Run("click Floor");	// ExampleCreate, above the point clicked
		B("Cube(Clone) at 2.4 1.4 -18.0");
		Until(() => Lines("Cube(Clone)").Length == 0);	// ExampleDestroy after five seconds
		StartA();
		a.Frames(1);
		Assert.Empty(Lines("Cube(Clone)"));	// gone from the channel's saved calls too
	}
}
