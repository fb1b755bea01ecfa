// Stand-in for the Unity engine: colliders, rays, layers. Physics.Raycast tests the ray against the world box of
// every enabled BoxCollider on an active object in the layer mask (rotation folded into an axis-aligned box).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField]
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class BoxCollider : Collider
	{
		[SerializeField]
		Vector3 m_Center;
		[SerializeField]
		Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
	}

	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin { get { return m_Origin; } }
		public Vector3 direction { get { return m_Direction; } }
		public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;

		public Collider collider { get { return m_Collider; } }
		public Vector3 point { get { return m_Point; } }
	}

	public struct LayerMask
	{
		static readonly List<string> s_Names = new List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
		};

		int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

		// Unity's built-in layers keep their numbers; the project's own layer names get user layers (8 and up) in the
		// order they are first asked for, the same number every time.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Names)
			{
				int i = s_Names.IndexOf(layerName);
				if (i >= 0) return i;
				if (s_Names.Count >= 32) return -1;
				s_Names.Add(layerName);
				return s_Names.Count - 1;
			}
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool hit = false;
			float best = distance;
			foreach (GameObject go in Engine.Objects.ToArray())
			{
				if (!go.IsNativeAlive || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.m_Components)
				{
					BoxCollider box = c as BoxCollider;
					if (box == null || !box.enabled) continue;
					float t;
					if (Intersect(ray, box, out t) && t <= best)
					{
						best = t;
						hit = true;
						hitInfo = new RaycastHit { m_Collider = box, m_Point = ray.GetPoint(t) };
					}
				}
			}
			return hit;
		}

		static bool Intersect(Ray ray, BoxCollider box, out float distance)
		{
			distance = 0f;
			Transform tr = box.transform;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = box.center + Vector3.Scale(box.size * 0.5f, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
				Vector3 w = tr.TransformPoint(corner);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
			float tMin = 0f;
			float tMax = float.MaxValue;
			for (int a = 0; a < 3; a++)
			{
				float o = ray.origin[a];
				float d = ray.direction[a];
				if (Math.Abs(d) < 1E-09f)
				{
					if (o < min[a] || o > max[a]) return false;
					continue;
				}
				float t1 = (min[a] - o) / d;
				float t2 = (max[a] - o) / d;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				tMin = Math.Max(tMin, t1);
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			// A ray that starts inside the box hits it at distance 0 here, whereas Unity's
			// raycasts do not detect a collider whose inside they start from.
			distance = tMin;
			return true;
		}
	}
}
