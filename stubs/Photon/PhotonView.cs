// Stand-in for PUN's PhotonView, Photon.MonoBehaviour and GameObject.GetPhotonView(): a networked object's view ID and owner;
// RPC runs its [PunRPC] methods. It observes every script of its object that has OnPhotonSerializeView (as a view whose
// observed components list them all).
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	[SerializeField] int mViewID;
	public int ownerId;
	public int prefix;
	public int instantiationId;

	/// <summary>Setting the ID sets the owner too: the player whose block of IDs holds it.</summary>
	public int viewID { get { return mViewID; } set { mViewID = value; ownerId = value / PhotonNetwork.MAX_VIEW_IDS; } }
	public bool isSceneView { get { return mViewID / PhotonNetwork.MAX_VIEW_IDS == 0; } }
	public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }
	/// <summary>Mine when I own it, or when it belongs to the scene and I am the room's master client.</summary>
	public bool isMine { get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); } }

	/// <summary>Only in a room: the server passes All and AllBuffered on to the room's others (AllBuffered to later joiners
	/// too), and they run here at once.</summary>
	public void RPC (string methodName, PhotonTargets target, params object[] parameters)
	{
		if (PhotonNetwork.room == null)
		{
			Debug.LogError("Could not execute RPC " + methodName + ". The client is not in a room (connected: " + PhotonNetwork.connected + ").");
			return;
		}
		PhotonNetwork.SendRpc(mViewID, methodName, target == PhotonTargets.AllBuffered, parameters);
		ExecuteRpc(methodName, parameters, PhotonNetwork.player);
	}

	/// <summary>The live views of the scene's active objects that have an ID.</summary>
	internal static List<PhotonView> All ()
	{
		List<PhotonView> views = new List<PhotonView>();
		foreach (GameObject go in StandInPlayer.AllObjects())
		{
			PhotonView view = go.activeInHierarchy ? go.GetComponent<PhotonView>() : null;
			if (view != null && view.mViewID != 0) views.Add(view);
		}
		return views;
	}

	internal static PhotonView Find (int viewID)
	{
		return All().Find(v => v.mViewID == viewID);
	}

	/// <summary>Writes the observed scripts' state into the stream, or reads it back, in the order of the object's scripts
	/// (enabled or not).</summary>
	internal void Serialize (PhotonStream stream, PhotonMessageInfo info)
	{
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
		{
			MethodInfo m = mb.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) continue;
			try { m.Invoke(mb, new object[] { stream, info }); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
	}

	/// <summary>Runs the named [PunRPC] method on the first script of this object that has it, adding a PhotonMessageInfo when it takes one.</summary>
	internal bool ExecuteRpc (string methodName, object[] parameters, PhotonPlayer sender)
	{
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
		{
			foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true)) continue;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = parameters;
				if (ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
				{
					args = new object[ps.Length];
					parameters.CopyTo(args, 0);
					args[parameters.Length] = new PhotonMessageInfo(sender);
				}
				else if (ps.Length != parameters.Length) continue;
				try { m.Invoke(mb, args); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				return true;
			}
		}
		Debug.LogError("PhotonView with ID " + mViewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute taking " + parameters.Length + " parameters.");
		return false;
	}
}

namespace Photon
{
	/// <summary>A script that knows its object's PhotonView.</summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView mView;

		public PhotonView photonView { get { if (mView == null) mView = GetComponent<PhotonView>(); return mView; } }
	}
}

public static class PhotonViewExtensions
{
	public static PhotonView GetPhotonView (this GameObject go)
	{
		return go.GetComponent<PhotonView>();
	}
}
