// Stand-in for the game engine (UnityEngine): renderers, colliders, cameras, text meshes, audio, animation,
// physics bodies, particles and assets. They keep their state; nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Material() { name = "Default-Material"; }
		public Material(Material source)
		{
			name = source.name;
			foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
		}
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { return floats.TryGetValue(propertyName, out float v) ? v : 0; }
		/// <summary>
		/// True only for names given to SetFloat, whereas Unity answers from the material's shader,
		/// whatever was set.
		/// </summary>
		public bool HasProperty(string propertyName) { return floats.ContainsKey(propertyName); }
	}

	public class Renderer : Component
	{
		Material shared;
		bool instanced;
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }
		/// <summary>Reading it gives this renderer its own copy of the shared material, as the engine does.</summary>
		public Material material
		{
			get
			{
				if (!instanced)
				{
					shared = shared == null ? new Material() : new Material(shared) { name = shared.name + " (Instance)" };
					instanced = true;
				}
				return shared;
			}
			set { shared = value; instanced = true; }
		}
	}
	public class MeshRenderer : Renderer { }

	public class Collider : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		/// <summary>
		/// Colliders other than BoxCollider get an empty box at the object's position, so
		/// Physics.Raycast meets them only on a ray through that exact point.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	/// <summary>A box in world space, axis aligned: its center and size scaled by the object's scale.</summary>
	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				// Rotation is ignored, so a rotated box keeps its unrotated size, while Unity's
				// bounds enclose the rotated box.
				Vector3 sz = Vector3.Scale(size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), sz);
			}
		}
	}

	/// <summary>An orthographic camera looking along +z; its view spans the whole screen.</summary>
	public class Camera : Behaviour
	{
		float aspectSet = -1;
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public int cullingMask { get; set; } = -1;
		public float aspect { get { return aspectSet > 0 ? aspectSet : (float)Screen.width / Screen.height; } set { aspectSet = value; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
					if (go.tag == "MainCamera" && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
		/// <summary>
		/// Unity's Camera.current is the camera now rendering, and null outside rendering.
		/// </summary>
		public static Camera current { get { return main; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * aspect;
			Vector3 local = new Vector3((p.x / pixelWidth * 2 - 1) * w, (p.y / pixelHeight * 2 - 1) * h, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * aspect;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((local.x / w + 1) / 2 * pixelWidth, (local.y / h + 1) / 2 * pixelHeight, local.z);
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
		}
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public float characterSize { get; set; } = 1f;
		public int fontSize { get; set; }
	}

	public sealed class AudioClip : Object { }

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public sealed class Rigidbody : Component
	{
		public bool useGravity { get; set; } = true;
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 dir = (transform.position - explosionPosition).normalized;
			// Ignores radius and mode, adding the full force at any distance, whereas Unity
			// weakens it with distance and applies none beyond the radius.
			velocity += dir * explosionForce + Vector3.up * upwardsModifier;
		}
	}

	/// <summary>No particle is simulated: a system is alive only while playing with a duration left.</summary>
	public sealed class ParticleSystem : Component
	{
		public float duration { get; set; }
		readonly float born = Time.time;
		public bool IsAlive(bool withChildren) { return Time.time - born < duration; }
		public bool IsAlive() { return IsAlive(true); }
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
		public Mesh mesh { get; set; }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
	}

	public class Texture : Object
	{
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
	}
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
}
