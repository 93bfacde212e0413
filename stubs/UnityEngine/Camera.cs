// Stand-in for Unity's Camera (projection from the camera's transform onto the fixed Screen), Ray,
// RaycastHit, Collider, BoxCollider and Physics.Raycast against the active box colliders.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in StandInPlayer.LiveObjects())
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// Half extents of the view at distance 1 (perspective) or of the view box (orthographic).
		Vector2 HalfExtents()
		{
			float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		// x and y in pixels from the bottom left, z the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			Vector2 half = HalfExtents();
			float nx, ny;
			if (orthographic) { nx = local.x / half.x; ny = local.y / half.y; }
			else
			{
				float z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
				nx = local.x / (z * half.x);
				ny = local.y / (z * half.y);
			}
			return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, local.z);
		}

		// The ray from the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			Vector2 half = HalfExtents();
			float nx = position.x / Screen.width * 2f - 1f, ny = position.y / Screen.height * 2f - 1f;
			Quaternion rot = t.rotation;
			if (orthographic)
				return new Ray(t.position + rot * new Vector3(nx * half.x, ny * half.y, nearClipPlane), rot * Vector3.forward);
			Vector3 dir = new Vector3(nx * half.x, ny * half.y, 1f);
			return new Ray(t.position + rot * (dir * nearClipPlane), rot * dir);
		}
	}

	public struct Ray
	{
		Vector3 m_Origin, m_Direction;

		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;

		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
		public Vector3 point { get { return m_Point; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// Distance along the ray to where it enters the collider, or -1.
		internal virtual float Intersect(Ray ray) { return -1f; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// The box in the object's own space (its transform's scale and rotation included); a ray starting
		// inside the box does not hit it.
		internal override float Intersect(Ray ray)
		{
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin);
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9f)
				{
					if (os[i] < mins[i] || os[i] > maxs[i]) return -1f;
					continue;
				}
				float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > enter) enter = t1;
				if (t2 < exit) exit = t2;
				if (enter > exit) return -1f;
			}
			return enter >= 0f ? enter : -1f;
		}
	}

	public static class Physics
	{
		// The nearest enabled collider on an active object along the ray (triggers too), within maxDistance.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (GameObject go in StandInPlayer.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
				{
					Collider col = c as Collider;
					if (col == null || !col.enabled || col.m_Destroyed) continue;
					float d = col.Intersect(ray);
					if (d < 0f || d > maxDistance || d >= best) continue;
					best = d;
					hitInfo.m_Collider = col;
					hitInfo.m_Point = ray.GetPoint(d);
				}
			}
			return hitInfo.m_Collider != null;
		}
	}
}
