// Stand-in for Unity's Component and Behaviour: the link to the GameObject and the enabled switch.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		internal override GameObject OwnerObject() { return m_GameObject; }

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		// Switching a script on or off on an active object sends OnEnable or OnDisable.
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null) StandInPlayer.EnabledChanged(mb);
			}
		}
	}
}
