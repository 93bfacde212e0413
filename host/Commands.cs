// The start's typed commands: what a user's finger or keyboard does, one a line (call, set, type,
// tap, drag, pinch, key, gui, click, mousedrag, wait, show, quit), and show: the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Commands
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	static readonly Vector2 Center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

	/// <summary>Applies one command line; returns what show printed (else empty). Faults go to standard error.</summary>
	public static string Apply(HostProgram host, string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return string.Empty;
		int sp = line.IndexOfAny(new[] { ' ', '\t' });
		string verb = sp < 0 ? line : line.Substring(0, sp);
		string rest = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
		try
		{
			switch (verb)
			{
				case "show": return Show();
				case "wait": host.Frames(double.Parse(rest, Inv)); break;
				case "call": Call(rest); break;
				case "set": Set(rest); break;
				case "type": Type(rest); break;
				case "tap": Tap(host, rest); break;
				case "drag": Drag(host, rest); break;
				case "pinch": Pinch(host, rest); break;
				case "key": Key(host, rest); break;
				case "gui": GUI.simClick = rest; break;
				case "click": Click(host, rest); break;
				case "mousedrag": MouseDrag(host, rest); break;
				case "quit": host.Quit(); break;
				default: throw new ArgumentException("unknown command");
			}
		}
		catch (Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Console.Error.WriteLine("host: " + line + ": " + e);
		}
		return string.Empty;
	}

	// ------------------------------------------------------------ finding things
	/// <summary>The scene's active (and enabled) component with that type name.</summary>
	/// <summary>The scene's active (and enabled) component with that type name; else one whose object is
	/// hidden (a popup can hide the screen whose script its buttons call).</summary>
	public static Component Find(string typeName)
	{
		System.Type t = null;
		foreach (System.Type k in typeof(Commands).Assembly.GetTypes())
			if (k.Name == typeName && typeof(Component).IsAssignableFrom(k)) t = k;
		if (t == null) throw new ArgumentException("no component type " + typeName);
		Component hidden = null;
		foreach (GameObject go in StandInPlayer.AllObjects())
		{
			Component c = go == null ? null : go.GetComponent(t);
			if (c == null || go.transform.root.name == "Prefabs") continue;
			if (go.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled)) return c;
			if (hidden == null) hidden = c;
		}
		if (hidden != null) return hidden;
		throw new ArgumentException("no " + typeName + " in the scene");
	}

	/// <summary>A GameObject by name or path: first below near, then anywhere active, then anywhere.
	/// "name[k]" is the k-th active one of that name or path, in show's order (rows copied from one template).</summary>
	public static GameObject FindObject(string name, Component near)
	{
		int k;
		int br = name.LastIndexOf('[');
		if (br > 0 && name.EndsWith("]") && int.TryParse(name.Substring(br + 1, name.Length - br - 2), out k)) name = name.Substring(0, br);
		else k = -1;
		List<GameObject> hits = new List<GameObject>();
		if (near != null && k < 0) Collect(near.transform, name, hits);
		if (hits.Count > 0) return hits[0];
		foreach (GameObject go in StandInPlayer.AllObjects())
			if (go != null && go.transform.parent == null) Collect(go.transform, name, hits);
		if (k >= 0 && k < hits.Count) return hits[k];
		if (k < 0 && hits.Count > 0) return hits[0];
		if (k < 0)
			foreach (GameObject go in StandInPlayer.AllObjects())
				if (go != null && (go.name == name || Path(go) == name)) return go;
		throw new ArgumentException("no object " + name + (k >= 0 ? "[" + k + "]" : string.Empty));
	}

	// The active objects at or below t with that name or path, depth first.
	static void Collect(Transform t, string name, List<GameObject> hits)
	{
		if (!t.gameObject.activeInHierarchy) return;
		if (t.name == name || Path(t.gameObject) == name) hits.Add(t.gameObject);
		foreach (Transform c in t) Collect(c, name, hits);
	}

	static T InChildren<T>(GameObject go) where T : Component
	{
		T c = go.GetComponent<T>();
		if (c != null) return c;
		foreach (Transform t in go.transform)
		{
			c = InChildren<T>(t.gameObject);
			if (c != null) return c;
		}
		return null;
	}

	public static string Path(GameObject go)
	{
		string p = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
		return p;
	}

	static object Convert(string s, System.Type t, Component near)
	{
		if (t == typeof(string)) return s;
		if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (t == typeof(GameObject)) return FindObject(s, near);
		if (typeof(Component).IsAssignableFrom(t)) return FindObject(s, near).GetComponent(t);
		return System.Convert.ChangeType(s, t, Inv);
	}

	// ------------------------------------------------------------ call, set, type
	/// <summary>call Component Method [arg]: what an NGUI button does.</summary>
	static void Call(string rest)
	{
		string[] w = rest.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length < 2) throw new ArgumentException("call <Component> <Method> [arg]");
		Component c = Find(w[0]);
		string arg = w.Length > 2 ? w[2] : null;
		foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
		{
			if (m.Name != w[1]) continue;
			ParameterInfo[] ps = m.GetParameters();
			string[] args = arg == null ? new string[0] : ps.Length <= 1 ? new[] { arg } : arg.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (ps.Length != args.Length) continue;
			object[] vals = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++) vals[i] = Convert(args[i], ps[i].ParameterType, c);
			m.Invoke(c, vals);
			return;
		}
		throw new ArgumentException("no public " + w[0] + "." + w[1] + " taking " + (arg == null ? "nothing" : "'" + arg + "'"));
	}

	/// <summary>Component.field or Component.field[i]: the component, the field, the index (-1 for none).</summary>
	static object Target(string spec, out Component c, out FieldInfo f, out int index)
	{
		int dot = spec.IndexOf('.');
		if (dot < 0) throw new ArgumentException("expected <Component>.<field>");
		c = Find(spec.Substring(0, dot));
		string field = spec.Substring(dot + 1);
		index = -1;
		int br = field.IndexOf('[');
		if (br >= 0)
		{
			index = int.Parse(field.Substring(br + 1, field.IndexOf(']') - br - 1), Inv);
			field = field.Substring(0, br);
		}
		f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (f == null) throw new ArgumentException("no field " + spec);
		object v = f.GetValue(c);
		return index >= 0 ? ((Array)v).GetValue(index) : v;
	}

	static GameObject ObjectOf(object v)
	{
		if (v is GameObject g) return g;
		if (v is Component k) return k.gameObject;
		throw new ArgumentException("not an object in the scene");
	}

	/// <summary>set Component.field value: the user moves a slider, flips a toggle, picks a popup item.</summary>
	static void Set(string rest)
	{
		int sp = rest.IndexOfAny(new[] { ' ', '\t' });
		if (sp < 0) throw new ArgumentException("set <Component>.<field> <value>");
		string value = rest.Substring(sp + 1).Trim();
		Component c; FieldInfo f; int index;
		object v = Target(rest.Substring(0, sp), out c, out f, out index);
		System.Type vt = index >= 0 ? f.FieldType.GetElementType() : f.FieldType;
		if (!(v is UnityEngine.Object))
		{
			// A plain value of the inspector.
			object nv = Convert(value, vt, c);
			if (index >= 0) ((Array)f.GetValue(c)).SetValue(nv, index); else f.SetValue(c, nv);
			return;
		}
		GameObject go = ObjectOf(v);
		UIToggle toggle = go.GetComponent<UIToggle>();
		if (toggle != null)
		{
			bool on = (bool)Convert(value, typeof(bool), c);
			// A toggle of a group: the others of its array go off first, as NGUI's toggle groups do.
			if (on && index >= 0)
				foreach (object o in (Array)f.GetValue(c))
					if (o is UIToggle other && other != toggle && other.value) other.value = false;
			toggle.value = on;
			return;
		}
		UISlider slider = go.GetComponent<UISlider>();
		if (slider != null) { slider.value = float.Parse(value, Inv); return; }
		UIScrollBar bar = go.GetComponent<UIScrollBar>();
		if (bar != null) { bar.value = float.Parse(value, Inv); return; }
		UIPopupList popup = go.GetComponent<UIPopupList>();
		if (popup != null) { popup.value = value; return; }
		UIInput input = go.GetComponent<UIInput>();
		if (input != null) { input.value = value; return; }
		throw new ArgumentException("no slider, toggle, popup list or input on " + Path(go));
	}

	/// <summary>type Component.field text: the user types into the input on that object and submits.</summary>
	static void Type(string rest)
	{
		int sp = rest.IndexOfAny(new[] { ' ', '\t' });
		string text = sp < 0 ? string.Empty : rest.Substring(sp + 1);
		Component c; FieldInfo f; int index;
		GameObject go = ObjectOf(Target(sp < 0 ? rest : rest.Substring(0, sp), out c, out f, out index));
		UIInput input = InChildren<UIInput>(go);
		if (input == null) throw new ArgumentException("no input on " + Path(go));
		input.value = text;
		input.Submit();
	}

	// ------------------------------------------------------------ touches and keys
	/// <summary>tap e2: a mouse press for one frame on the square's screen point through the main camera.</summary>
	static void Tap(HostProgram host, string square)
	{
		square = square.Trim().ToLowerInvariant();
		if (square.Length != 2 || square[0] < 'a' || square[0] > 'h' || square[1] < '1' || square[1] > '8')
			throw new ArgumentException("a square is a1 to h8");
		BoardVisual bv = (BoardVisual)Find("BoardVisual");
		Camera cam = Camera.main;
		if (cam == null) throw new ArgumentException("no main camera");
		Vector3 p = cam.WorldToScreenPoint(bv.square_positions[(square[0] - 'a') + 8 * (square[1] - '1')]);
		Input.simMousePosition = new Vector3(p.x, p.y, 0f);
		Input.simMouseHeld = true;
		host.Frame();
		Input.simMouseHeld = false;
		host.Frame();
	}

	static Touch Finger(int id, Vector2 pos, Vector2 delta, TouchPhase phase)
	{
		Touch t = new Touch();
		t.fingerId = id;
		t.position = pos;
		t.deltaPosition = delta;
		t.phase = phase;
		return t;
	}

	/// <summary>drag dx dy: one finger from the screen's middle, moved over ten frames.</summary>
	static void Drag(HostProgram host, string rest)
	{
		string[] w = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		Vector2 d = new Vector2(float.Parse(w[0], Inv), float.Parse(w[1], Inv));
		const int n = 10;
		Input.simTouches = new[] { Finger(0, Center, Vector2.zero, TouchPhase.Began) };
		host.Frame();
		for (int k = 1; k <= n; k++)
		{
			Input.simTouches = new[] { Finger(0, Center + d * k / n, d / n, TouchPhase.Moved) };
			host.Frame();
		}
		Input.simTouches = new[] { Finger(0, Center + d, Vector2.zero, TouchPhase.Ended) };
		host.Frame();
		Input.simTouches = new Touch[0];
	}

	/// <summary>pinch d: two fingers whose distance grows by d pixels (shrinks when d is negative) over ten frames.</summary>
	static void Pinch(HostProgram host, string rest)
	{
		float d = float.Parse(rest, Inv);
		const int n = 10;
		Vector2 half = new Vector2(100f, 0f), step = new Vector2(d / (2f * n), 0f);
		Input.simTouches = new[] { Finger(0, Center - half, Vector2.zero, TouchPhase.Began), Finger(1, Center + half, Vector2.zero, TouchPhase.Began) };
		host.Frame();
		for (int k = 1; k <= n; k++)
		{
			Input.simTouches = new[] { Finger(0, Center - half - step * k, -step, TouchPhase.Moved), Finger(1, Center + half + step * k, step, TouchPhase.Moved) };
			host.Frame();
		}
		Input.simTouches = new Touch[0];
		host.Frame();
	}

	/// <summary>click name: a mouse press for one frame on the object, through the first camera whose ray there meets it.</summary>
	static void Click(HostProgram host, string name)
	{
		GameObject go = FindObject(name, null);
		foreach (GameObject c in StandInPlayer.AllObjects())
		{
			Camera cam = c.activeInHierarchy ? c.GetComponent<Camera>() : null;
			if (cam == null || !cam.enabled) continue;
			Vector3 p = cam.WorldToScreenPoint(go.transform.position);
			RaycastHit hit;
			if (p.z <= 0f || !Physics.Raycast(cam.ScreenPointToRay(p), out hit, 1000f) || hit.collider.gameObject != go) continue;
			Input.simMousePosition = new Vector3(p.x, p.y, 0f);
			Input.simMouseHeld = true;
			host.Frame();
			Input.simMouseHeld = false;
			host.Frame();
			return;
		}
		throw new ArgumentException("no camera sees " + name);
	}

	/// <summary>mousedrag dx dy seconds: the mouse pressed in the screen's corner, moved by (dx, dy) and held there that long.</summary>
	static void MouseDrag(HostProgram host, string rest)
	{
		string[] w = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		Input.simMousePosition = Vector3.zero;
		Input.simMouseHeld = true;
		host.Frame();
		Input.simMousePosition = new Vector3(float.Parse(w[0], Inv), float.Parse(w[1], Inv), 0f);
		host.Frames(double.Parse(w[2], Inv));
		Input.simMouseHeld = false;
		host.Frame();
	}

	static void Key(HostProgram host, string name)
	{
		Input.simKeysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), name.Trim(), true));
		host.Frame();
	}

	// ------------------------------------------------------------ show
	/// <summary>The screen as text: active labels and widgets by object path, IMGUI texts, and the board.</summary>
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("== scene ").Append(Application.loadedLevel).Append('\n');
		foreach (GameObject go in StandInPlayer.AllObjects())
			if (go != null && go.transform.parent == null) Walk(go, go.name, sb);
		foreach (string g in GUI.simRecorded) sb.Append("gui: ").Append(OneLine(g)).Append('\n');
		SamplesScene.Show(sb);
		ShowBoard(sb);
		return sb.ToString();
	}

	static string OneLine(string s)
	{
		return (s ?? string.Empty).Replace("\r", string.Empty).Replace("\n", " | ");
	}

	static void Walk(GameObject go, string path, StringBuilder sb)
	{
		if (!go.activeSelf) return;
		UILabel l = go.GetComponent<UILabel>();
		if (l != null && l.enabled && !string.IsNullOrEmpty(l.text)) sb.Append(path).Append(": ").Append(OneLine(l.text)).Append('\n');
		UIButton b = go.GetComponent<UIButton>();
		if (b != null && b.enabled) sb.Append(b.isEnabled ? "[button] " : "[button off] ").Append(path).Append('\n');
		UIToggle t = go.GetComponent<UIToggle>();
		if (t != null) sb.Append(t.value ? "[toggle on] " : "[toggle off] ").Append(path).Append('\n');
		UISlider s = go.GetComponent<UISlider>();
		if (s != null) sb.Append("[slider ").Append(s.value.ToString("0.00", Inv)).Append("] ").Append(path).Append('\n');
		UIPopupList p = go.GetComponent<UIPopupList>();
		if (p != null) sb.Append("[popup ").Append(p.value).Append("] ").Append(path).Append('\n');
		UIInput i = go.GetComponent<UIInput>();
		if (i != null) sb.Append("[input ").Append(OneLine(i.value)).Append("] ").Append(path).Append('\n');
		foreach (Transform c in go.transform) Walk(c.gameObject, path + "/" + c.name, sb);
	}

	/// <summary>The pieces as an 8x8 board (white capitals), read from the piece objects' positions.</summary>
	static void ShowBoard(StringBuilder sb)
	{
		BoardVisual bv = null;
		List<PieceObject> pieces = new List<PieceObject>();
		foreach (GameObject go in StandInPlayer.AllObjects())
		{
			if (go == null || !go.activeInHierarchy) continue;
			BoardVisual b = go.GetComponent<BoardVisual>();
			if (b != null && b.enabled) bv = b;
			PieceObject p = go.GetComponent<PieceObject>();
			if (p != null) pieces.Add(p);
		}
		if (bv == null || bv.square_positions == null || bv.square_positions.Length < 64) return;
		Vector3[] sq = bv.square_positions;
		float half = Vector3.Distance(sq[0], sq[1]) * 0.5f;
		if (half <= 0f) return;
		char[] grid = new char[64];
		for (int i = 0; i < 64; i++) grid[i] = '.';
		string beside = string.Empty;
		foreach (PieceObject p in pieces)
		{
			Vector3 pos = p.transform.position;
			char ch = string.IsNullOrEmpty(p.type) ? '?' : char.ToUpperInvariant(p.type[0]);
			if (p.side == -1) ch = char.ToLowerInvariant(ch);
			bool on = false;
			for (int i = 0; i < 64; i++)
			{
				if (Mathf.Abs(pos.x - sq[i].x) >= half || Mathf.Abs(pos.z - sq[i].z) >= half) continue;
				grid[i] = ch;
				on = true;
			}
			if (!on) beside += " " + ch;
		}
		for (int r = 7; r >= 0; r--)
		{
			sb.Append(r + 1);
			for (int f = 0; f < 8; f++) sb.Append(' ').Append(grid[r * 8 + f]);
			sb.Append('\n');
		}
		sb.Append("  a b c d e f g h\n");
		if (beside.Length > 0) sb.Append("beside the board:").Append(beside).Append('\n');
		// The board camera: yaw 0 looks from white's side, 180 from black's (the screen's top, forward plus up, over
		// the board, so a camera looking straight down counts too); distance to the board's middle.
		Camera cam = Camera.main;
		if (cam == null) { sb.Append("camera: none\n"); return; }
		Vector3 top = cam.transform.forward + cam.transform.up;
		int yaw = ((int)Math.Round(Math.Atan2(top.x, top.z) * 180 / Math.PI) + 360) % 360;
		sb.Append("camera: ").Append(cam.name).Append(" yaw ").Append(yaw).Append(" pitch ").Append(Mathf.RoundToInt(cam.transform.eulerAngles.x))
			.Append(" distance ").Append(cam.transform.position.magnitude.ToString("0.0", Inv)).Append('\n');
	}
}
