// Stand-in for NGUI's EventDelegate: a callback, or a method named on a MonoBehaviour, kept in the widgets' onChange/onClick/onSubmit lists.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;
	MonoBehaviour mTarget;
	string mMethodName;
	MethodInfo mMethod;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	// A delegate whose target object was destroyed is no longer valid (Unity's null test of a destroyed object).
	bool isValid
	{
		get
		{
			if (mCallback != null)
			{
				UnityEngine.Object owner = mCallback.Target as UnityEngine.Object;
				return !(mCallback.Target is UnityEngine.Object) || owner != null;
			}
			return mTarget != null && !string.IsNullOrEmpty(mMethodName);
		}
	}

	bool Matches(EventDelegate other)
	{
		if (other == null) return false;
		if (mCallback != null || other.mCallback != null) return mCallback != null && mCallback.Equals(other.mCallback);
		return ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
	}

	// Runs the callback, or calls the named method by reflection (any visibility; parameters get their default values).
	public bool Execute()
	{
		if (!isValid) return false;
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mMethod == null)
		{
			for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != mMethodName) continue;
					if (mMethod == null || m.GetParameters().Length < mMethod.GetParameters().Length) mMethod = m;
				}
			}
			if (mMethod == null)
			{
				Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName);
				return false;
			}
		}
		ParameterInfo[] pars = mMethod.GetParameters();
		object[] args = new object[pars.Length];
		for (int i = 0; i < pars.Length; i++)
		{
			if (pars[i].HasDefaultValue) args[i] = pars[i].DefaultValue;
			else if (pars[i].ParameterType.IsValueType) args[i] = Activator.CreateInstance(pars[i].ParameterType);
		}
		mMethod.Invoke(mTarget, args);
		return true;
	}

	// Runs every delegate of the list in order; an exception in one is logged and the others still run.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++)
		{
			EventDelegate del = list[i];
			if (del == null) continue;
			try
			{
				del.Execute();
			}
			catch (Exception ex)
			{
				Exception shown = (ex is TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
				Debug.LogError(shown.ToString());
			}
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, new EventDelegate(callback));
	}

	// Adds the delegate unless an equal one is already in the list; returns the one in the list.
	public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null) return null;
		foreach (EventDelegate del in list)
		{
			if (ev.Matches(del)) return del;
		}
		list.Add(ev);
		return ev;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		return Set(list, new EventDelegate(callback));
	}

	// Replaces the whole list with this one delegate.
	public static EventDelegate Set(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return null;
		list.Clear();
		if (ev != null) list.Add(ev);
		return ev;
	}
}
