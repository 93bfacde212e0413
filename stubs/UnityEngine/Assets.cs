// Stand-in for Unity's asset and component data holders: Material, Texture, Texture2D, Mesh, MeshFilter,
// Renderer, AudioClip, AudioSource, AudioListener, Animation, CanvasGroup, Rigidbody, Rigidbody2D,
// AnimationCurve with Keyframe, and TextAsset. Nothing is drawn, played or simulated.
using System;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Vector2 mainTextureScale = Vector2.one;

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTextureScale = source.mainTextureScale;
		}
	}

	public class Texture : Object
	{
		// A blank texture: no pixels.
		public int width { get; }
		public int height { get; }
	}

	public class Texture2D : Texture { }

	public class Mesh : Object
	{
		/// <summary>
		/// These arrays are plain fields here, so an array given or taken is shared and changing it
		/// changes the mesh. Unity's Mesh properties copy the arrays on every get and set.
		/// </summary>
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] m_Materials = new Material[0];
		bool m_Instanced;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new Material[] { value }; m_Instanced = false; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = false; }
		}

		// This renderer's own copy of its first material, made on first use as in Unity.
		public Material material
		{
			get
			{
				if (!m_Instanced)
				{
					Material shared = sharedMaterial;
					Material inst = shared != null ? (Material)shared.CloneAsset() : new Material();
					inst.name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
					if (m_Materials.Length == 0) m_Materials = new Material[1];
					m_Materials[0] = inst;
					m_Instanced = true;
				}
				return m_Materials[0];
			}
			set { sharedMaterial = value; }
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		float m_Volume = 1f;
		// Kept within 0..1, as Unity does.
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		/// <summary>
		/// Both PlayOneShot overloads do nothing in this stub, unlike Unity, where they play the
		/// clip once at the source's volume.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class AudioListener : Behaviour
	{
		static float s_Volume = 1f;
		public static float volume { get { return s_Volume; } set { s_Volume = value; } }
	}

	// No clips are played: Play answers false.
	public class Animation : Behaviour
	{
		public bool Play() { return false; }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	// Keys joined by Hermite curves from their tangents; before the first and after the last key the end
	// values hold.
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
			Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			Keyframe last = keys[keys.Length - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (keys[i].time < time) i++;
			Keyframe k0 = keys[i - 1], k1 = keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt
				+ (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
		}
	}

	public class TextAsset : Object
	{
		string m_Text;
		public TextAsset(string text) { m_Text = text ?? ""; }
		public string text { get { return m_Text; } }
	}
}
