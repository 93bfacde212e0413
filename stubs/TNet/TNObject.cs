// Stand-in for TNet's TNObject: a networked object; Send calls its [TNet.FieldId] functions here and, through the server, on other clients.
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using TNet;

public class TNObject : MonoBehaviour
{
	/// <summary>All and AllSaved run here at once when offline or in a channel (there the server passes them on to the others);
	/// connected but outside a channel they go nowhere.</summary>
	public void Send (string rfcName, Target target, params object[] objs)
	{
		if (!TNManager.isConnected || TNManager.channelID != 0) Execute(rfcName, objs);
	}

	/// <summary>A call for one other player goes through the server; without a connection it goes nowhere.</summary>
	public void Send (string rfcName, Player target, params object[] objs) { }

	/// <summary>Runs the named RFC with these arguments on the first script of this object that has it.</summary>
	internal bool Execute (string rfcName, object[] objs)
	{
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
		{
			foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (m.Name != rfcName || !m.IsDefined(typeof(FieldIdAttribute), true) || m.GetParameters().Length != objs.Length) continue;
				try { m.Invoke(mb, objs); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				return true;
			}
		}
		Debug.LogError("[TNet] Unable to execute function '" + rfcName + "' with " + objs.Length + " parameters on " + name + ". Did you forget the RFC attribute?");
		return false;
	}
}
