// Stand-in for TNet's TNObject: a networked object; Send calls its [TNet.RFC] functions here and, through the server, on other clients.
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using TNet;

public class TNObject : MonoBehaviour
{
	/// <summary>Set on an object that TNManager.Create made; the others are known by name (alike in every program).</summary>
	internal string id;

	/// <summary>All and AllSaved run here at once when offline or in a channel, and the server passes them on to the
	/// others (AllSaved also to those who join later); connected but outside a channel they go nowhere.</summary>
	public void Send (string rfcName, Target target, params object[] objs)
	{
		TNManager.Forward(TcpProtocol.Others, target == Target.AllSaved, id ?? name, rfcName, objs);
		if (!TNManager.isConnected || TNManager.channelID != 0) Execute(rfcName, objs);
	}

	/// <summary>A call for one other player goes through the server; without a channel or a player it goes nowhere.</summary>
	public void Send (string rfcName, Player target, params object[] objs)
	{
		if (target != null) TNManager.Forward(target.id, false, id ?? name, rfcName, objs);
	}

	/// <summary>A call from the server runs on the object of that id or name.</summary>
	internal static void Receive (string objName, string rfcName, object[] objs)
	{
		TNObject tno = Find(objName);
		if (tno != null) tno.Execute(rfcName, objs);
		else Debug.LogWarning("[TNet] No object '" + objName + "' for the call " + rfcName);
	}

	internal static TNObject Find (string objName)
	{
		foreach (GameObject go in StandInPlayer.AllObjects())
		{
			TNObject tno = go.GetComponent<TNObject>();
			if (tno != null && (tno.id ?? go.name) == objName && go.activeInHierarchy) return tno;
		}
		return null;
	}

	/// <summary>Runs the named RFC with these arguments on the first script of this object that has it.</summary>
	internal bool Execute (string rfcName, object[] objs)
	{
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
		{
			foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (m.Name != rfcName || !m.IsDefined(typeof(RFC), true) || m.GetParameters().Length != objs.Length) continue;
				try { m.Invoke(mb, objs); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				return true;
			}
		}
		Debug.LogError("[TNet] Unable to execute function '" + rfcName + "' with " + objs.Length + " parameters on " + name + ". Did you forget the RFC attribute?");
		return false;
	}
}
