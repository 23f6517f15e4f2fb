// Stand-in for the engine's built-in components (UnityEngine): cameras, sphere and box trigger
// colliders with enter events and ray casts, renderers, meshes, particles, audio and text meshes
// as plain holders (a played sound is printed).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		Rect? rect;

		public Rect pixelRect { get { return rect ?? new Rect(0, 0, Screen.width, Screen.height); } set { rect = value; } }
		public float aspect { get { return pixelRect.width / pixelRect.height; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Live()) if (go.active && go.tag == "MainCamera" && go.camera) return go.camera;
				return null;
			}
		}

		/// <summary>
		/// Always maps as an orthographic camera, whatever projection the engine would use; a point
		/// at the pixel rect's centre lands at the camera position plus p.z along its forward axis.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Rect r = pixelRect;
			Vector3 local = new Vector3(((p.x - r.x) / r.width * 2 - 1) * orthographicSize * aspect, ((p.y - r.y) / r.height * 2 - 1) * orthographicSize, p.z);
			return transform.position + transform.rotation * local;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			Vector3 origin = transform.InverseTransformPoint(ray.origin);
			Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
			float t;
			if (!LocalHit(origin, direction, out t)) return false;
			hitInfo.point = transform.TransformPoint(origin + direction * t);
			hitInfo.distance = (hitInfo.point - ray.origin).magnitude;
			return hitInfo.distance <= distance;
		}

		internal virtual bool LocalHit(Vector3 origin, Vector3 direction, out float t) { t = 0; return false; }
		internal virtual bool Touches(SphereCollider sphere) { return false; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal Vector3 worldCenter { get { return transform.TransformPoint(center); } }
		internal float worldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

		internal override bool Touches(SphereCollider sphere) { return (worldCenter - sphere.worldCenter).magnitude <= worldRadius + sphere.worldRadius; }

		internal override bool LocalHit(Vector3 origin, Vector3 direction, out float t)
		{
			Vector3 o = origin - center;
			float a = Vector3.Dot(direction, direction), b = 2 * Vector3.Dot(o, direction), c = Vector3.Dot(o, o) - radius * radius;
			float d = b * b - 4 * a * c;
			t = d < 0 ? 0 : (-b - (float)Math.Sqrt(d)) / (2 * a);
			return d >= 0 && t >= 0;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// Added at run time, the box fits the object's mesh.
		internal override void Added()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null || filter.mesh == null || filter.mesh.vertices.Length == 0) return;
			Vector3[] v = filter.mesh.vertices;
			Vector3 min = new Vector3(v.Min(p => p.x), v.Min(p => p.y), v.Min(p => p.z));
			Vector3 max = new Vector3(v.Max(p => p.x), v.Max(p => p.y), v.Max(p => p.z));
			center = (min + max) * 0.5f;
			size = max - min;
		}

		internal override bool Touches(SphereCollider sphere)
		{
			Vector3 c = transform.InverseTransformPoint(sphere.worldCenter), h = size * 0.5f;
			Vector3 closest = new Vector3(Mathf.Clamp(c.x, center.x - h.x, center.x + h.x), Mathf.Clamp(c.y, center.y - h.y, center.y + h.y), Mathf.Clamp(c.z, center.z - h.z, center.z + h.z));
			return (transform.TransformPoint(closest) - sphere.worldCenter).magnitude <= sphere.worldRadius;
		}

		internal override bool LocalHit(Vector3 origin, Vector3 direction, out float t)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
			float[] lo = { center.x - size.x / 2, center.y - size.y / 2, center.z - size.z / 2 }, hi = { center.x + size.x / 2, center.y + size.y / 2, center.z + size.z / 2 };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) { t = 0; return false; } continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			t = near;
			return near <= far && far >= 0;
		}
	}

	// Trigger enter events between overlapping active colliders, one of them a sphere.
	public static class Physics
	{
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Triggers()
		{
			int ignored = LayerMask.NameToLayer("ignore Collisions");
			Collider[] all = Engine.Live().Where(go => go.active && go.layer != ignored).SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled).ToArray();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					SphereCollider a = all[i] as SphereCollider, b = all[j] as SphereCollider;
					if ((a != null && all[j].Touches(a)) || (a == null && b != null && all[i].Touches(b)))
						now.Add(all[i].instanceId < all[j].instanceId ? (all[i], all[j]) : (all[j], all[i]));
				}
			// Delivered only while neither is on "ignore Collisions": a hit earlier in the step may
			// have moved it there.
			void Enter(Collider to, Collider other)
			{
				if (to.gameObject.layer != ignored && other.gameObject.layer != ignored) to.gameObject.Deliver("OnTriggerEnter", other);
			}
			// No OnTriggerStay or OnTriggerExit is ever sent, unlike the engine; a pair that
			// separates and touches again gets a fresh enter.
			foreach ((Collider, Collider) pair in now)
			{
				if (touching.Contains(pair)) continue;
				Enter(pair.Item1, pair.Item2);
				Enter(pair.Item2, pair.Item1);
			}
			touching = now;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public int vertexCount { get { return vertices.Length; } }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Gets and sets the shared mesh itself, while the engine's mesh getter hands back a
		/// per-object copy.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
		/// <summary>
		/// material and sharedMaterial are one field here, whereas the engine's material getter
		/// makes a per-renderer copy.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public class ParticleAnimator : Component
	{
		public Color[] colorAnimation;
	}

	public class ParticleRenderer : Renderer { }

	// Plays on awake, once its level or prefab is built, when that flag is set.
	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public float pitch = 1;
		public bool playOnAwake;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			// isPlaying stays true until Stop, even for a sound that does not loop, unlike the
			// engine, where it turns false when the clip ends.
			isPlaying = true;
			Debug.Log("SOUND " + name + " volume " + volume + (loop ? " looping" : string.Empty));
		}

		public void Stop() { isPlaying = false; }
	}

	public class TextMesh : Component
	{
		public string text;
	}
}
