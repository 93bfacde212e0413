// The start's scene filler: fills inspector fields the way a saved scene does. A field of one of the
// scene's own component types points at that component; any other Component or GameObject field gets
// a blank placeholder child named after the field; arrays get the length the code indexes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Filler
{
	// Project components that only a scene builder places; elsewhere such a field stays empty.
	static readonly Type[] SceneTypes = {
		typeof(SessionManager), typeof(LangInternational), typeof(AdManager), typeof(NetConnector), typeof(NetworkManager),
		typeof(RFC_Manager), typeof(PhotonNetworkManager), typeof(ReplayManager), typeof(ScreenPrivacyPolicy),
		typeof(MenuManager), typeof(MenuScreen), typeof(MenuMain), typeof(MenuGame), typeof(MenuTimeControl), typeof(MenuOnline),
		typeof(MenuSettings), typeof(MenuUserInfo), typeof(MenuInitialSettings), typeof(MenuAutomatch), typeof(MenuAutomatch2),
		typeof(MenuReplay), typeof(MenuAI), typeof(ScrollManager), typeof(ColorManager), typeof(CamDemoFly),
		typeof(ChessManager), typeof(BoardVisual), typeof(GameInit), typeof(TouchManager), typeof(DragMouseOrbit),
		typeof(PlayMenuManager), typeof(PlayerTimeManager), typeof(ValilManager), typeof(ChessUtils), typeof(ElementGameOver),
		typeof(SoundPanelFx), typeof(ViewGroupButton), typeof(c0_converted),
	};

	// Array lengths that the code indexes (default 2 for object arrays, 3 for colours).
	static readonly Dictionary<string, int> Lengths = new Dictionary<string, int> {
		{ "BoardVisual.speed_curve", 1 }, { "BoardVisual.fx_selection_blue", 3 }, { "BoardVisual.fx_selection_move", 3 },
		{ "BoardVisual.fx_selection_capture", 3 },
		{ "GameInit.mat_piece_white", 3 }, { "GameInit.mat_piece_black", 3 }, { "GameInit.mat_piece_gold_white", 3 },
		{ "GameInit.mat_piece_gold_black", 3 }, { "GameInit.env_grad", 3 },
		{ "DragMouseOrbit.layoutMode_pos", 3 }, { "DragMouseOrbit.layoutMode_distance", 3 }, { "DragMouseOrbit.layoutMode_pos_portrait", 3 },
		{ "DragMouseOrbit.layoutMode_distance_portrait", 3 }, { "DragMouseOrbit.layoutMode_distance_portrait_fixed", 3 },
		{ "MenuGame.style_white", 3 }, { "MenuGame.style_black", 3 }, { "MenuGame.style_promo_mesh", 3 },
	};

	// Arrays the code fills itself at run time (their slots start empty in the scene).
	static readonly HashSet<string> Empty = new HashSet<string> {
		"BoardVisual.board_pieces", "BoardVisual.board_selection_move", "BoardVisual.board_selection_capture",
		"BoardVisual.board_pieces_cap_W", "BoardVisual.board_pieces_cap_B", "GameInit.boardSet", "GameInit.boardSet_classic",
		"GameInit.piece_Rook", "GameInit.piece_Knight", "GameInit.piece_Bishop", "GameInit.piece_King", "GameInit.piece_Queen",
		"GameInit.piece_Pawn", "MenuManager.menuScreen", "MenuInitialSettings.buttons",
	};

	// Widgets that NGUI gives a collider so they can be touched.
	static readonly Type[] Touchable = { typeof(UIButton), typeof(UIToggle), typeof(UISlider), typeof(UIScrollBar), typeof(UIPopupList), typeof(UIInput), typeof(UIButtonMessage) };

	/// <summary>
	/// Components filled first, at depth 0, and the only ones Ref hands out: a field whose type
	/// matches one of them points at it instead of getting a placeholder.
	/// </summary>
	public readonly List<Component> own = new List<Component>();
	/// <summary>
	/// Filled after all of own, starting at depth 1, and never offered by Ref as another field's
	/// target.
	/// </summary>
	public readonly List<Component> parts = new List<Component>();
	/// <summary>
	/// Every object Root made, in creation order, for Activate.
	/// </summary>
	public readonly List<GameObject> roots = new List<GameObject>();

	/// <summary>A root object, inactive until Activate, so no Awake runs before its fields are filled.</summary>
	public GameObject Root(string name, Vector3 pos)
	{
		GameObject go = new GameObject(name);
		// Switched off before anything is added, so components added later get no Awake or
		// OnEnable until Activate.
		go.SetActive(false);
		go.transform.position = pos;
		roots.Add(go);
		return go;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		// The child sits at its parent's origin with no turn of its own, so a child of a root at
		// UiPos lies at UiPos too.
		go.transform.localPosition = Vector3.zero;
		go.transform.localEulerAngles = Vector3.zero;
		return go;
	}

	public T Own<T>(GameObject go) where T : Component
	{
		// Add hands back a component already on go, so asking twice for one type on one object
		// lists that component twice.
		T c = Add(go, typeof(T)) as T;
		own.Add(c);
		return c;
	}

	/// <summary>A component filled like the scene's own but not pointed at by other fields.</summary>
	public T Part<T>(GameObject go) where T : Component
	{
		T c = Add(go, typeof(T)) as T;
		parts.Add(c);
		return c;
	}

	/// <summary>Adds a component with what it needs beside it (RequireComponent, a renderer for a mesh, a label for a LangItem).</summary>
	public static Component Add(GameObject go, Type t)
	{
		Component have = go.GetComponent(t);
		// An existing component is reused, except a BoxCollider, which is added again beside the
		// first.
		if (have != null && t != typeof(BoxCollider)) return have;
		// RequireComponent is found by attribute name; each required type missing from go is added
		// first through Add itself, so its own needs are met in turn.
		foreach (CustomAttributeData a in t.GetCustomAttributesData())
			if (a.AttributeType.Name == "RequireComponent")
				foreach (CustomAttributeTypedArgument arg in a.ConstructorArguments)
					if (arg.Value is Type rt && go.GetComponent(rt) == null) Add(go, rt);
		if (t == typeof(LangItem) || t == typeof(AnimatedDots) || t == typeof(UITextList)) Add(go, typeof(UILabel));
		if (t == typeof(Audio_FadeIn)) Add(go, typeof(AudioSource));
		if (t == typeof(MeshFilter)) AddRenderer(go);
		// Renderer is abstract, so asking for it returns the renderer AddRenderer finds or makes.
		if (t == typeof(Renderer)) return AddRenderer(go);
		if (t == typeof(Collider)) t = typeof(BoxCollider);
		Component c = go.AddComponent(t);
		// Touchable widgets get a BoxCollider when the object has none, so a ray has something to
		// hit.
		if (Array.IndexOf(Touchable, t) >= 0 && go.GetComponent<BoxCollider>() == null) go.AddComponent<BoxCollider>();
		return c;
	}

	public static Renderer AddRenderer(GameObject go)
	{
		Renderer r = go.GetComponent<Renderer>();
		if (r != null) return r;
		// MeshRenderer is looked up by name in Renderer's assembly; when missing or abstract, the
		// plain Renderer type is tried instead.
		Type mr = typeof(Renderer).Assembly.GetType("UnityEngine.MeshRenderer");
		return go.AddComponent(mr != null && !mr.IsAbstract ? mr : typeof(Renderer)) as Renderer;
	}

	public void Fill()
	{
		for (int i = 0; i < own.Count; i++) Fill(own[i], 0);
		// Parts start at depth 1, so their nested placeholders stop one level sooner than those of
		// own.
		for (int i = 0; i < parts.Count; i++) Fill(parts[i], 1);
	}

	public void Activate()
	{
		// Switching a root on runs Awake and OnEnable in its hierarchy, so roots start in the
		// order Root made them.
		foreach (GameObject go in roots) go.SetActive(true);
	}

	static bool IsProject(Type t)
	{
		// Namespaced types and the Unity base classes end Fill's climb up the base types and keep
		// Ref from filling library components.
		if (t == null || t.Namespace != null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)) return false;
		// Names starting "UI" count as library widgets unless they start "UI_".
		if (t.Name.StartsWith("UI") && !t.Name.StartsWith("UI_")) return false;
		return !t.Name.StartsWith("TN") && t.Name != "PhotonView" && t.Name != "iTween" && t.Name != "GoogleAnalytics" && t.Name != "CytarenSdk";
	}

	static bool IsNull(object v)
	{
		// A destroyed Unity object is not a null reference but compares equal to null through
		// UnityEngine.Object's ==, so that case is tested on the cast value.
		return v == null || (v is UnityEngine.Object o && o == null);
	}

	static bool IsObject(Type t)
	{
		return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
	}

	public void Fill(Component c, int depth)
	{
		// Each level is read with DeclaredOnly, so an inherited field is met once, at its
		// declaring class.
		for (Type k = c.GetType(); IsProject(k); k = k.BaseType)
		{
			foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
				// Only what Unity would serialize is filled: public fields, or non-public ones
				// marked SerializeField.
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
				FillField(c, f, depth);
			}
		}
	}

	void FillField(Component c, FieldInfo f, int depth)
	{
		Type ft = f.FieldType;
		object v = f.GetValue(c);
		// The key uses the concrete class, not the declaring one, so Lengths and Empty entries
		// match by the component's own type name.
		string key = c.GetType().Name + "." + f.Name;
		if (ft == typeof(string)) { if (v == null) f.SetValue(c, string.Empty); return; }
		if (ft == typeof(AnimationCurve)) { if (v == null) f.SetValue(c, Curve()); return; }
		if (IsObject(ft))
		{
			// A set reference is kept; a null or destroyed one gets what Ref finds or makes.
			if (IsNull(v)) f.SetValue(c, Ref(c, ft, f.Name, depth));
			return;
		}
		if (ft.IsArray)
		{
			Type et = ft.GetElementType();
			Array a = v as Array;
			if (IsObject(et))
			{
				// Run-time arrays get zero slots when null and are left alone otherwise.
				if (Empty.Contains(key)) { if (a == null) f.SetValue(c, Array.CreateInstance(et, 0)); return; }
				int n;
				// The length is the Lengths entry, else a non-empty existing length, else 2; e.g.
				// a null unlisted GameObject[] gets two placeholders, named after the field with
				// "_0" and "_1".
				if (!Lengths.TryGetValue(key, out n)) n = (a != null && a.Length > 0) ? a.Length : 2;
				Array b = Array.CreateInstance(et, n);
				for (int i = 0; i < n; i++)
				{
					object e = (a != null && i < a.Length) ? a.GetValue(i) : null;
					// Existing elements are copied in place; only empty slots and slots past the
					// old end go through Ref, and the new array always replaces the field.
					b.SetValue(IsNull(e) ? Ref(c, et, f.Name + "_" + i, depth) : e, i);
				}
				f.SetValue(c, b);
			}
			else if (a == null && Serializable(et))
			{
				int n;
				if (!Lengths.TryGetValue(key, out n)) n = et == typeof(Color) ? 3 : 0;
				Array b = Array.CreateInstance(et, n);
				for (int i = 0; i < n; i++)
				{
					// Colour slots start white, curve slots flat and string slots empty; other
					// element types keep their defaults.
					if (et == typeof(Color)) b.SetValue(Color.white, i);
					else if (et == typeof(AnimationCurve)) b.SetValue(Curve(), i);
					else if (et == typeof(string)) b.SetValue(string.Empty, i);
				}
				f.SetValue(c, b);
			}
			return;
		}
		if (v == null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Serializable(ft.GetGenericArguments()[0]))
		{
			f.SetValue(c, Activator.CreateInstance(ft));
			return;
		}
		// A null Serializable class with a parameterless constructor gets a new instance, whose
		// own fields are not filled.
		if (v == null && ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
			f.SetValue(c, Activator.CreateInstance(ft));
	}

	static bool Serializable(Type t)
	{
		return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Color) || t == typeof(Vector2) || t == typeof(Vector3)
			|| t == typeof(Quaternion) || t == typeof(AnimationCurve) || typeof(UnityEngine.Object).IsAssignableFrom(t)
			|| (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false));
	}

	public static AnimationCurve Curve()
	{
		// Constant 1 from time 0 to time 1.
		return AnimationCurve.Linear(0f, 1f, 1f, 1f);
	}

	/// <summary>What a scene would hold for a field of type t on component c.</summary>
	object Ref(Component c, Type t, string name, int depth)
	{
		// GameObject and Transform fields always get a fresh child named after the field, never an
		// existing object.
		if (t == typeof(GameObject)) return Child(c.gameObject, name);
		if (t == typeof(Transform)) return Child(c.gameObject, name).transform;
		Component found = null;
		// The first match in own other than c wins unless a later match lies on c's own branch,
		// which then takes over; with eleven MenuScreens listed, a component below the fourth
		// screen's object gets that screen's one.
		foreach (Component o in own)
		{
			if (o == c || !t.IsInstanceOfType(o)) continue;
			if (found == null || Related(o.transform, c.transform)) found = o;
		}
		if (found != null) return found;
		// A scene-only type with no instance in own stays null rather than getting a placeholder.
		if (IsProject(t) && Array.IndexOf(SceneTypes, t) >= 0) return null;
		Component k = Add(Child(c.gameObject, name), t);
		// A project placeholder is filled one level deeper, and from depth 4 no further, so
		// placeholder chains end.
		if (IsProject(k.GetType()) && depth < 4) Fill(k, depth + 1);
		return k;
	}

	static bool Related(Transform a, Transform b)
	{
		// True when either transform is the other or one of its ancestors.
		for (Transform p = b; p != null; p = p.parent) if (p == a) return true;
		for (Transform p = a; p != null; p = p.parent) if (p == b) return true;
		return false;
	}
}
