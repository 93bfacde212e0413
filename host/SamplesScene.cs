// The start's samples scene (--scene samples), used by nothing in the game: the Photon and TNet component scripts from
// the libraries' samples, each on an object with what it needs, in the room "samples" and TNet channel 10 of the server
// stand-in. Level 1 is the scene; level 0 is the demos' hub that ToHubButton goes back to, empty here. The prefabs the
// scripts instantiate are blank placeholders under an inactive "Prefabs" object, registered under the names they use.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class SamplesScene
{
	public const int Level = 1;
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	public static void Build(int level)
	{
		Scenes.builds++;
		if (level != Level) return;
		HostProgram.PointNetworkAtServer();
		Filler s = new Filler();
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);

		// Photon: the main camera turns the mouse into clicks and drags; the objects stand before it.
		GameObject cam = s.Root("Main Camera", new Vector3(0f, 0f, -10f));
		cam.tag = "MainCamera";
		Add(cam, typeof(Camera), typeof(PointedAtGameObjectInfo));
		GameObject room = Add(s.Root("Room", Vector3.zero), typeof(SampleRoom), typeof(DemoBoxesGui), typeof(ServerTime), typeof(PunPlayerScores), typeof(Demo2DJumpAndRun));
		room.AddComponent<DemoRPGMovement>().Camera = s.Root("RPG Camera", Vector3.zero).AddComponent<RPGCamera>();
		s.Root("ToHubButton", Vector3.zero).AddComponent<ToHubButton>().ButtonTexture = new Texture2D { name = "ToHub" };
		View(s.Root("GameLogic", new Vector3(-6f, 3f, 0f)), 1, typeof(GameLogic), typeof(ClickDetector));
		View(s.Root("Allocator", new Vector3(6f, 3f, 0f)), 2, typeof(ManualPhotonViewAllocator)).GetComponent<ManualPhotonViewAllocator>().Prefab =
			View(Filler.Child(prefabs, "monsterprefab"), 0, typeof(OnClickDestroy));
		View(s.Root("Synced Cube", new Vector3(0f, -3f, 0f)), 3, typeof(CubeExtra), typeof(ClickAndDrag));
		GameObject kyle = View(Filler.Child(prefabs, "Robot Kyle RPG"), 0, typeof(myThirdPersonController), typeof(NetworkCharacter),
			typeof(PhotonRigidbodyView), typeof(ClickAndDrag), typeof(HighlightOwnedGameObj), typeof(MaterialPerOwner));
		kyle.GetComponent<HighlightOwnedGameObj>().PointerPrefab = Filler.Child(prefabs, "Pointer");
		PhotonNetwork.PrefabCache[kyle.name] = kyle;
		GameObject box = View(Filler.Child(prefabs, "Physics Box"), 0, typeof(PhotonRigidbody2DView), typeof(CubeLerp), typeof(ClickAndDrag));
		PhotonNetwork.PrefabCache[box.name] = box;

		// TNet: a camera of its own facing the other way, so that a click never reaches both sides.
		GameObject tcam = s.Root("TNet Camera", new Vector3(0f, 0f, -10f));
		tcam.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		Add(tcam, typeof(Camera), typeof(TouchHandler));
		Add(s.Root("Colored Object", new Vector3(-3f, 0f, -20f)), typeof(ColoredObject), typeof(BoxCollider), typeof(Renderer));
		GameObject floor = Add(s.Root("Floor", new Vector3(3f, -2f, -20f)), typeof(ExampleCreate), typeof(BoxCollider));
		floor.transform.localScale = new Vector3(4f, 1f, 4f);
		TNManager.objects = new[] { Add(Filler.Child(prefabs, "Cube"), typeof(ExampleDestroy), typeof(BoxCollider), typeof(Renderer)) };
		floor.GetComponent<ExampleCreate>().objectToCreate = TNManager.objects[0];
		s.Activate();
	}

	static GameObject Add(GameObject go, params Type[] types)
	{
		foreach (Type t in types) Filler.Add(go, t);
		return go;
	}

	/// <summary>A networked object that can be clicked and is seen: a view (of the scene when viewID is not 0), a collider, a renderer.</summary>
	static GameObject View(GameObject go, int viewID, params Type[] types)
	{
		Add(go, typeof(PhotonView), typeof(BoxCollider), typeof(Renderer));
		go.GetComponent<PhotonView>().viewID = viewID;
		return Add(go, types);
	}

	/// <summary>show's part: each networked object (view and owner, position, colour) and the room's players with their
	/// scores and who is "it".</summary>
	public static void Show(StringBuilder sb)
	{
		if (Host.scene != "samples") return;
		foreach (GameObject go in StandInPlayer.AllObjects())
		{
			PhotonView v = go.GetComponent<PhotonView>();
			if (!go.activeInHierarchy || (v == null && go.GetComponent<TNObject>() == null)) continue;
			sb.Append(Commands.Path(go));
			if (v != null) sb.Append(" view ").Append(v.viewID).Append(" owner ").Append(v.ownerId).Append(v.isMine ? " mine" : string.Empty);
			Vector3 p = go.transform.position;
			sb.AppendFormat(Inv, " at {0:0.0} {1:0.0} {2:0.0}", p.x, p.y, p.z);
			Renderer r = go.GetComponent<Renderer>();
			if (r != null && r.sharedMaterial != null) sb.AppendFormat(Inv, " colour {0:0.##} {1:0.##} {2:0.##}", r.sharedMaterial.color.r, r.sharedMaterial.color.g, r.sharedMaterial.color.b);
			sb.Append('\n');
		}
		foreach (PhotonPlayer p in PhotonNetwork.playerList)
			sb.Append("player ").Append(p.ID).Append(p.isLocal ? " me" : string.Empty).Append(" score ").Append(p.GetScore())
				.Append(p.ID == GameLogic.playerWhoIsIt ? " it" : string.Empty).Append('\n');
	}
}

/// <summary>The start's own part in the samples scene, as each demo scene has a connecting script: it connects both
/// transports to the server stand-in and joins the room "samples" (again whenever DemoBoxesGui connects) and TNet channel 10.</summary>
public class SampleRoom : MonoBehaviour
{
	void Start()
	{
		if (string.IsNullOrEmpty(Host.server)) return;
		PhotonNetwork.ConnectUsingSettings("1");
		TNManager.Connect(Host.server, 5227);
	}

	void OnConnectedToMaster()
	{
		PhotonNetwork.JoinOrCreateRoom("samples", new RoomOptions(), null);
	}

	void OnNetworkConnect(bool success, string message)
	{
		if (success) TNManager.JoinChannel(10, null, false, 0, null);
	}
}
