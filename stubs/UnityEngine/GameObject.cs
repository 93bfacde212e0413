// Stand-in for Unity's GameObject: name, tag, active state, components, messages and the Find family.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal Transform m_Transform;
		internal List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			StandInPlayer.Attach(this, m_Transform);
			StandInPlayer.Register(this);
		}

		internal override GameObject OwnerObject() { return this; }

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any string, even one never defined as a tag, is stored here, and null becomes
		/// "Untagged"; Unity throws when a tag that is not defined is assigned.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return !m_Destroyed && m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || value == m_ActiveSelf) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (was != now) StandInPlayer.ActiveChanged(this, now);
		}

		public T AddComponent<T>() where T : Component { return (T)StandInPlayer.AddComponent(this, typeof(T)); }
		public Component AddComponent(Type componentType) { return StandInPlayer.AddComponent(this, componentType); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_Components)
				if (c is T) found.Add((T)(object)c);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() { return (T)(object)FindInChildren(this, typeof(T)); }

		static Component FindInChildren(GameObject go, Type type)
		{
			if (!go.activeInHierarchy) return null;
			Component c = go.GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in go.m_Transform.m_Children)
			{
				c = FindInChildren(child.m_GameObject, type);
				if (c != null) return c;
			}
			return null;
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!StandInPlayer.SendTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// SendMessage to this object and all its children.
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Broadcast(this, methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			bool found = StandInPlayer.SendTo(go, methodName, parameter);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (Broadcast(child.m_GameObject, methodName, parameter)) found = true;
			return found;
		}

		// An active object by name, or by path ("a/b/c"; a leading "/" means a root object).
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in StandInPlayer.LiveObjects())
					if (go.name == name && go.activeInHierarchy) return go;
				return null;
			}
			bool rooted = name.StartsWith("/");
			string path = rooted ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in StandInPlayer.LiveObjects())
			{
				if (go.name != first || (rooted && go.m_Transform.m_Parent != null)) continue;
				Transform t = slash < 0 ? go.m_Transform : go.m_Transform.Find(path.Substring(slash + 1));
				if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined simply yields null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in StandInPlayer.LiveObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}
	}
}
