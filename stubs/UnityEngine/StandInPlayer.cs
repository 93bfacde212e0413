// Stand-in for the Unity player loop: object registry, message dispatch by name, frames, coroutines,
// Invoke timers, end-of-frame Destroy, Instantiate's cloning and scene loading. The host drives it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class StandInPlayer
	{
		public static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
		public static Action<int> sceneBuilder;
		public static bool quitRequested;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		static readonly List<Routine> s_Routines = new List<Routine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly ConcurrentQueue<Action> s_Posts = new ConcurrentQueue<Action>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static int s_PendingLevel = -1;
		static bool s_Dirty;

		internal sealed class Routine
		{
			internal MonoBehaviour owner;
			internal IEnumerator root;
			internal string methodName;
			internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
			internal float waitUntil;
			internal Routine waitFor;
			internal bool done;
			internal int lastFrame;
		}

		sealed class InvokeEntry
		{
			internal MonoBehaviour owner;
			internal string name;
			internal float time;
			internal bool cancelled;
		}

		// ---- the runtime API the host and the network stand-ins call ----

		// Immediate load: every object not kept by DontDestroyOnLoad goes, then the builder makes the level.
		public static void LoadSceneNow(int level)
		{
			s_PendingLevel = -1;
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
			Compact();
			Application.s_LoadedLevel = level;
			if (sceneBuilder != null)
			{
				try { sceneBuilder(level); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		/// <summary>
		/// This loop has no FixedUpdate or physics step, and it calls OnGUI once per frame. Unity
		/// runs FixedUpdate on a fixed timestep and calls OnGUI once for each GUI event, such as
		/// layout, repaint and input.
		/// </summary>
		public static void Frame()
		{
			Time.BeginFrame();
			DrainPosts();
			Input.BeginFrame();
			RunStarts();
			RunMessage("Update");
			RunRoutines();
			RunInvokes();
			RunMessage("LateUpdate");
			GUI.simRecorded.Clear();
			RunMessage("OnGUI");
			RunDestroys();
			Input.EndFrame();
			Compact();
			if (s_PendingLevel >= 0) LoadSceneNow(s_PendingLevel);
		}

		public static void Post(Action a) { if (a != null) s_Posts.Enqueue(a); }

		// Calls a method by name (any visibility, matching argument count) on every active and enabled script.
		public static void Broadcast(string method, params object[] args)
		{
			if (args == null) args = new object[0];
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_OnEnabled) continue;
				MethodInfo m = FindMethod(mb.GetType(), method, args.Length);
				if (m == null) continue;
				object r = InvokeMethod(mb, m, args);
				if (r is IEnumerator) StartRoutine(mb, (IEnumerator)r, method);
			}
		}

		public static List<GameObject> AllObjects()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject go in s_Objects) if (!go.m_Destroyed) all.Add(go);
			return all;
		}

		/// <summary>
		/// Quitting here only sends OnApplicationQuit and saves PlayerPrefs. Unity also calls
		/// OnDisable and OnDestroy on the scene's scripts when the application quits.
		/// </summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy) CallMessage(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_StartQueue.Clear();
			s_Routines.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			Action a;
			while (s_Posts.TryDequeue(out a)) { }
			s_PendingLevel = -1;
			quitRequested = false;
			Application.s_LoadedLevel = 0;
			Time.Reset();
			Input.Reset();
			GUI.simRecorded.Clear();
			GUI.simClick = null;
			PlayerPrefs.Reload();
			SystemInfo.s_DeviceId = null;
		}

		// ---- registry ----

		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static List<GameObject> LiveObjects() { Compact(); return s_Objects; }

		static void Compact()
		{
			if (!s_Dirty) return;
			s_Dirty = false;
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) s_Behaviours.Add(mb);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			Attach(go, c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && go.activeInHierarchy) AwakeAndEnable(mb);
			return c;
		}

		// ---- messages ----

		// The first method of that name with argc parameters (any count when argc < 0), from the script class up.
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			MethodInfo found;
			var key = (type, name, argc);
			if (s_Methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && (argc < 0 || m.GetParameters().Length == argc)) { found = m; break; }
			s_Methods[key] = found;
			return found;
		}

		// An exception in a script is logged and the frame goes on, as in Unity.
		internal static object InvokeMethod(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); }
			catch (ArgumentException e) { Debug.LogException(e, target as Object); }
			catch (TargetParameterCountException e) { Debug.LogException(e, target as Object); }
			return null;
		}

		static void CallMessage(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			if (m == null) return;
			object r = InvokeMethod(mb, m, null);
			if (name == "Start" && r is IEnumerator) StartRoutine(mb, (IEnumerator)r, null);
		}

		// The receiver SendMessage and StartCoroutine(string) use: one argument or none.
		static MethodInfo FindReceiver(Type type, string name, object value)
		{
			return value != null ? (FindMethod(type, name, 1) ?? FindMethod(type, name, 0)) : (FindMethod(type, name, 0) ?? FindMethod(type, name, 1));
		}

		static object[] ReceiverArgs(MethodInfo m, object value)
		{
			if (m.GetParameters().Length == 0) return null;
			Type pt = m.GetParameters()[0].ParameterType;
			if (value == null && pt.IsValueType) value = Activator.CreateInstance(pt);
			return new object[] { value };
		}

		internal static object CallByName(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = FindReceiver(mb.GetType(), name, value);
			if (m == null) return null;
			return InvokeMethod(mb, m, ReceiverArgs(m, value));
		}

		// SendMessage to one object: every script on it that has the method, disabled ones included.
		internal static bool SendTo(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool found = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				MethodInfo m = FindReceiver(mb.GetType(), name, value);
				if (m == null) continue;
				found = true;
				object r = InvokeMethod(mb, m, ReceiverArgs(m, value));
				if (r is IEnumerator) StartRoutine(mb, (IEnumerator)r, name);
			}
			return found;
		}

		// ---- activation ----

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (nowActive) ActivateTree(go); else DeactivateTree(go);
		}

		static void ActivateTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed) AwakeAndEnable(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (go.activeInHierarchy && child.m_GameObject.m_ActiveSelf) ActivateTree(child.m_GameObject);
		}

		static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				StopRoutines(mb, r => true);
				if (mb.m_OnEnabled)
				{
					mb.m_OnEnabled = false;
					CallMessage(mb, "OnDisable");
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf) DeactivateTree(child.m_GameObject);
		}

		static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				CallMessage(mb, "Awake");
			}
			if (mb.m_Destroyed || !mb.m_Enabled || mb.m_OnEnabled || !mb.m_GameObject.activeInHierarchy) return;
			mb.m_OnEnabled = true;
			if (!mb.m_Started && !mb.m_StartQueued)
			{
				mb.m_StartQueued = true;
				s_StartQueue.Add(mb);
			}
			CallMessage(mb, "OnEnable");
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !mb.m_Awoken || !mb.m_GameObject.activeInHierarchy) return;
			if (mb.m_Enabled) AwakeAndEnable(mb);
			else if (mb.m_OnEnabled)
			{
				mb.m_OnEnabled = false;
				CallMessage(mb, "OnDisable");
			}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj, float t)
		{
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void RunDestroys()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				List<Object> due = new List<Object>();
				s_DestroyQueue.RemoveAll(e =>
				{
					if (e.Value > Time.time) return false;
					due.Add(e.Key);
					return true;
				});
				if (due.Count == 0) return;
				foreach (Object o in due) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject) DestroyObject((GameObject)obj);
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			else if (obj is Component) DestroyComponent((Component)obj);
			else obj.m_Destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, all);
		}

		static void DestroyObject(GameObject go)
		{
			if (go.activeInHierarchy) DeactivateTree(go);
			List<GameObject> all = new List<GameObject>();
			Collect(go, all);
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_Awoken && !mb.m_Destroyed) CallMessage(mb, "OnDestroy");
				}
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) Forget(mb);
					c.m_Destroyed = true;
				}
				g.m_Destroyed = true;
			}
			s_Dirty = true;
			Transform p = go.m_Transform.m_Parent;
			if (p != null) p.m_Children.Remove(go.m_Transform);
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_OnEnabled)
				{
					mb.m_OnEnabled = false;
					CallMessage(mb, "OnDisable");
				}
				if (mb.m_Awoken) CallMessage(mb, "OnDestroy");
				Forget(mb);
			}
			c.m_GameObject.m_Components.Remove(c);
			c.m_Destroyed = true;
			s_Dirty = true;
		}

		static void Forget(MonoBehaviour mb)
		{
			StopRoutines(mb, r => true);
			CancelInvokes(mb);
		}

		// ---- frame phases ----

		static void DrainPosts()
		{
			int n = s_Posts.Count;
			Action a;
			while (n-- > 0 && s_Posts.TryDequeue(out a))
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		static void RunStarts()
		{
			MonoBehaviour[] queued = s_StartQueue.ToArray();
			s_StartQueue.Clear();
			foreach (MonoBehaviour mb in queued)
			{
				mb.m_StartQueued = false;
				if (mb.m_Destroyed || mb.m_Started || !mb.m_OnEnabled) continue;
				mb.m_Started = true;
				CallMessage(mb, "Start");
			}
		}

		static void RunMessage(string name)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_OnEnabled || !mb.m_Started) continue;
				MethodInfo m = FindMethod(mb.GetType(), name, 0);
				if (m != null) InvokeMethod(mb, m, null);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Routine r = new Routine { owner = mb, root = routine, methodName = methodName, lastFrame = Time.frameCount };
			r.stack.Push(routine);
			s_Routines.Add(r);
			Step(r);
			return new Coroutine(r);
		}

		// Runs the routine to its next yield: null waits a frame, WaitForSeconds a time, a Coroutine its end,
		// and a yielded IEnumerator runs nested.
		static void Step(Routine r)
		{
			r.waitUntil = 0f;
			r.waitFor = null;
			while (!r.done)
			{
				if (r.stack.Count == 0) { r.done = true; break; }
				IEnumerator top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, r.owner); r.done = true; break; }
				if (r.done) break;
				if (!more) { r.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { r.stack.Push((IEnumerator)y); continue; }
				// Any other yielded value only waits until the next frame's RunRoutines. That
				// includes a plain YieldInstruction. Unity's WaitForEndOfFrame, by contrast,
				// resumes later in the same frame.
				if (y is WaitForSeconds) r.waitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
				else if (y is Coroutine) r.waitFor = ((Coroutine)y).m_Routine;
				break;
			}
		}

		static void RunRoutines()
		{
			foreach (Routine r in s_Routines.ToArray())
			{
				if (r.done || r.lastFrame == Time.frameCount) continue;
				if (r.owner.m_Destroyed) { r.done = true; continue; }
				if (r.waitFor != null && !r.waitFor.done) continue;
				if (Time.time < r.waitUntil) continue;
				r.lastFrame = Time.frameCount;
				Step(r);
			}
			s_Routines.RemoveAll(r => r.done);
		}

		internal static void StopRoutines(MonoBehaviour mb, Predicate<Routine> which)
		{
			foreach (Routine r in s_Routines)
				if (r.owner == mb && which(r)) r.done = true;
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour mb, string name, float time)
		{
			s_Invokes.Add(new InvokeEntry { owner = mb, name = name, time = Time.time + time });
		}

		internal static void CancelInvokes(MonoBehaviour mb)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (e.owner == mb) e.cancelled = true;
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.cancelled || e.time > Time.time) continue;
				if (e.owner.m_Destroyed) { e.cancelled = true; continue; }
				e.cancelled = true;
				MethodInfo m = FindMethod(e.owner.GetType(), e.name, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
				else InvokeMethod(e.owner, m, null);
			}
			s_Invokes.RemoveAll(e => e.cancelled);
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if (src == null && original is Component) src = ((Component)original).m_GameObject;
			if (src == null) return original.CloneAsset();

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields((Component)kv.Key, (Component)kv.Value, map);
			Transform rt = root.m_Transform;
			rt.m_LocalPosition = place ? position : src.m_Transform.position;
			rt.m_LocalRotation = place ? rotation : src.m_Transform.rotation;
			if (root.activeInHierarchy) ActivateTree(root);
			return original is GameObject ? root : (Object)map[original];
		}

		// New objects, transforms and blank components in the same tree shape; no messages yet.
		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(src.name);
			g.m_ActiveSelf = src.m_ActiveSelf;
			g.tag = src.tag;
			map[src] = g;
			Transform t = g.m_Transform, st = src.m_Transform;
			map[st] = t;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				Attach(g, nc);
				map[c] = nc;
			}
			foreach (Transform child in st.m_Children) CopyTree(child.m_GameObject, t, map);
			return g;
		}

		// Copies what Unity serializes: a script's public or [SerializeField] fields (engine components: all
		// their state), with references to objects inside the cloned tree pointed at the clones.
		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				if (t == typeof(Component) || t == typeof(MonoBehaviour) || t == typeof(Transform)) continue;
				bool engine = t.Namespace == "UnityEngine" && !typeof(MonoBehaviour).IsAssignableFrom(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engine && !Serialized(f)) continue;
					object v;
					if (Remap(f.GetValue(src), map, engine, 0, out v)) f.SetValue(dst, v);
				}
			}
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}

		static bool Remap(object v, Dictionary<object, object> map, bool lenient, int depth, out object result)
		{
			result = v;
			// A null field is copied as null. Unity's serializer turns a null field of a
			// [Serializable] class type into a new instance when it copies a component.
			if (v == null) return true;
			if (v is Object)
			{
				object m;
				if (map.TryGetValue(v, out m)) result = m;
				return true;
			}
			Type vt = v.GetType();
			if (vt.IsValueType || v is string) return true;
			if (depth > 10) return false;
			// Arrays and lists whose elements are themselves arrays or lists are copied here,
			// element by element, up to the depth limit. Unity's serializer does not serialize
			// such nested collections, so it leaves them out of a clone.
			if (v is Array)
			{
				Array a = (Array)v;
				Array na = Array.CreateInstance(vt.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (!Remap(a.GetValue(i), map, lenient, depth + 1, out e)) return false;
					na.SetValue(e, i);
				}
				result = na;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)v)
				{
					object e;
					if (!Remap(item, map, lenient, depth + 1, out e)) return false;
					nl.Add(e);
				}
				result = nl;
				return true;
			}
			if (vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(vt) && !typeof(IEnumerable).IsAssignableFrom(vt)
				&& (vt.Namespace == null || !vt.Namespace.StartsWith("System")))
			{
				object n = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(vt, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!Serialized(f)) continue;
						object fv;
						if (Remap(f.GetValue(v), map, false, depth + 1, out fv)) f.SetValue(n, fv);
					}
				result = n;
				return true;
			}
			return lenient;
		}
	}
}
