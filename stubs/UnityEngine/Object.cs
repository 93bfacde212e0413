// Stand-in for Unity's Object: names, the "destroyed equals null" comparison, Destroy, DestroyImmediate,
// DontDestroyOnLoad, Instantiate and FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get { GameObject go = OwnerObject(); return go != null && !ReferenceEquals(go, this) ? go.name : m_Name; }
			set { GameObject go = OwnerObject(); if (go != null && !ReferenceEquals(go, this)) go.name = value; else m_Name = value ?? ""; }
		}

		// The GameObject whose name this object shares (components share their object's name).
		internal virtual GameObject OwnerObject() { return null; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && m_Destroyed); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destroyed at the end of the frame (or t seconds later).
		public static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null)) return;
			StandInPlayer.QueueDestroy(obj, t);
		}
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void DestroyImmediate(Object obj)
		{
			if (ReferenceEquals(obj, null)) return;
			StandInPlayer.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go == null) return;
			if (go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
			else go.m_DontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original) { return StandInPlayer.Clone(original, null, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return StandInPlayer.Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		// Unity-made copy of an object that is not a GameObject or component (materials and other assets).
		internal virtual Object CloneAsset()
		{
			// MemberwiseClone is shallow, so lists and other reference-type fields stay shared
			// between the asset and its copy. Unity's Instantiate instead copies the asset's
			// serialized data into the clone.
			Object o = (Object)MemberwiseClone();
			o.m_Name = m_Name + "(Clone)";
			return o;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in StandInPlayer.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			}
			return null;
		}
	}
}
