// Stand-in for Unity's MonoBehaviour (coroutines, Invoke) and the yield instructions WaitForSeconds and Coroutine.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	// The handle StartCoroutine returns; yielding it waits until that coroutine ends.
	public sealed class Coroutine : YieldInstruction
	{
		internal StandInPlayer.Routine m_Routine;
		internal Coroutine(StandInPlayer.Routine r) { m_Routine = r; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_StartQueued, m_OnEnabled;

		public Coroutine StartCoroutine(IEnumerator routine) { return StandInPlayer.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r = StandInPlayer.CallByName(this, methodName, value);
			if (!(r is IEnumerator))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StandInPlayer.StartRoutine(this, (IEnumerator)r, methodName);
		}

		public void StopCoroutine(string methodName) { StandInPlayer.StopRoutines(this, r => r.methodName == methodName); }
		public void StopCoroutine(Coroutine routine) { StandInPlayer.StopRoutines(this, r => routine != null && r == routine.m_Routine); }
		public void StopAllCoroutines() { StandInPlayer.StopRoutines(this, r => true); }

		/// <summary>
		/// Only this one-shot Invoke is offered here; Unity's MonoBehaviour also has
		/// InvokeRepeating, CancelInvoke and IsInvoking.
		/// </summary>
		public void Invoke(string methodName, float time) { StandInPlayer.AddInvoke(this, methodName, time); }
	}
}
