// Stand-in for Unity's value types and plain components (UnityEngine): vectors, Euler-angle
// rotations, colours, Mathf, the 2D rigid body, colliders, renderers and materials, audio,
// particles, the animator, the camera and fog settings. Not Unity: only what the game calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class HideInInspector : Attribute { }
	public class ExecuteInEditMode : Attribute { }

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public void Normalize() { float m = magnitude; if (m > 1e-5f) { x /= m; y /= m; z /= m; } else this = zero; }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 v && this == v; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
		public override string ToString() { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ", " + z.ToString("0.00") + ")"; }
	}

	/// <summary>A rotation kept as Euler angles, which is all the game needs.</summary>
	public struct Quaternion
	{
		internal Vector3 raw;
		public static Quaternion identity { get { return new Quaternion(); } }
		public static Quaternion Euler(Vector3 e) { return new Quaternion { raw = e }; }
		public static Quaternion Euler(float x, float y, float z) { return Euler(new Vector3(x, y, z)); }
		public Vector3 eulerAngles { get { return new Vector3(Mathf.Repeat(raw.x, 360f), Mathf.Repeat(raw.y, 360f), Mathf.Repeat(raw.z, 360f)); } }
		/// <summary>
		/// Slerp here moves each Euler angle on its own by its shortest signed step, unlike Unity,
		/// which interpolates the quaternion along the arc; for a turn about z alone both agree, so
		/// z 350 to z 10 at t 0.5 gives 360, read back as 0.
		/// </summary>
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			Vector3 e = a.eulerAngles, f = b.eulerAngles;
			return Euler(e.x + Mathf.DeltaAngle(e.x, f.x) * t, e.y + Mathf.DeltaAngle(e.y, f.y) * t, e.z + Mathf.DeltaAngle(e.z, f.z) * t);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public override string ToString() { return "RGBA(" + r.ToString("0.00") + ", " + g.ToString("0.00") + ", " + b.ToString("0.00") + ", " + a.ToString("0.00") + ")"; }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
		public static float Abs(float v) { return Math.Abs(v); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
		public static int RoundToInt(float f) { return (int)Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		/// <summary>
		/// The result is clamped to at most length - 0.0001, unlike Unity, which clamps it to
		/// length.
		/// </summary>
		public static float Repeat(float t, float length) { return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length - 1e-4f); }
		public static float DeltaAngle(float a, float b) { float d = Repeat(b - a, 360f); return d > 180f ? d - 360f : d; }
	}

	public enum ForceMode2D { Force, Impulse }

	/// <summary>A 2D body: gravity, drag, forces and torque; no collisions (the host keeps the ground).</summary>
	public class Rigidbody2D : Component
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		public Vector2 velocity;
		public float angularVelocity, rotation, gravityScale = 1f, drag, angularDrag = 0.05f, mass = 1f, inertia = 1f;
		public bool isKinematic;
		public Vector2 centerOfMass;
		Vector2 force;
		float torque;
		Vector3 written;
		float writtenZ;
		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) { if (!isKinematic) velocity += f * (1f / mass); }
			else force += f;
		}
		public void AddRelativeForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			float r = transform.eulerAngles.z * Mathf.Deg2Rad;
			AddForce(new Vector2(f.x * (float)Math.Cos(r) - f.y * (float)Math.Sin(r), f.x * (float)Math.Sin(r) + f.y * (float)Math.Cos(r)), mode);
		}
		public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) { if (!isKinematic) angularVelocity += t / inertia * Mathf.Rad2Deg; }
			else torque += t;
		}
		/// <summary>
		/// Only this call moves a body in this stub, unlike Unity, which steps each simulated body
		/// itself; it first takes up position or z-angle edits made on the transform since the last
		/// Sync, then applies gravity, force, torque and drag.
		/// </summary>
		internal void Integrate(float dt)
		{
			Transform tr = transform;
			if (tr.position != written) written = tr.position;
			if (Mathf.Abs(Mathf.DeltaAngle(tr.eulerAngles.z, writtenZ)) > 1e-3f) rotation = tr.eulerAngles.z > 180f ? tr.eulerAngles.z - 360f : tr.eulerAngles.z;
			if (!isKinematic)
			{
				velocity += (gravity * gravityScale + force * (1f / mass)) * dt;
				velocity *= 1f / (1f + drag * dt);
				angularVelocity += torque / inertia * Mathf.Rad2Deg * dt;
				angularVelocity *= 1f / (1f + angularDrag * dt);
			}
			force = Vector2.zero;
			torque = 0;
			if (isKinematic && velocity.magnitude == 0 && angularVelocity == 0) { Sync(); return; }
			written = new Vector3(written.x + velocity.x * dt, written.y + velocity.y * dt, tr.position.z);
			rotation += angularVelocity * dt;
			Sync();
		}
		// Writes the body's place and angle to its transform.
		void Sync()
		{
			Vector3 e = transform.eulerAngles;
			transform.position = written;
			transform.rotation = Quaternion.Euler(e.x, e.y, rotation);
			writtenZ = transform.eulerAngles.z;
		}
		/// <summary>
		/// MovePosition and MoveRotation place the body at once through Sync, unlike Unity, which
		/// moves it during the next physics step.
		/// </summary>
		public void MovePosition(Vector2 p) { written = new Vector3(p.x, p.y, transform.position.z); Sync(); }
		public void MoveRotation(float angle) { rotation = angle; Sync(); }
	}

	public class Collider2D : Behaviour { public bool isTrigger; }
	public class BoxCollider2D : Collider2D { }
	public class CapsuleCollider2D : Collider2D { }
	public class CircleCollider2D : Collider2D { }

	public class Material : Object
	{
		public Color color = Color.white;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Material(params string[] properties) { name = "Material"; foreach (string p in properties) floats[p] = 0f; }
		public Material(Material source) { name = source.name; color = source.color; floats = new Dictionary<string, float>(source.floats); }
		/// <summary>
		/// HasProperty is true only for names given to the constructor or set through SetFloat,
		/// unlike Unity, where the shader decides and SetFloat adds no property.
		/// </summary>
		public bool HasProperty(string p) { return floats.ContainsKey(p); }
		public void SetFloat(string p, float v) { floats[p] = v; }
		public float GetFloat(string p) { return floats.TryGetValue(p, out float v) ? v : 0f; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
		Material[] own;
		/// <summary>This renderer's own copies of its materials, made on first use as Unity does.</summary>
		public Material[] materials
		{
			get { return own ?? (own = sharedMaterial != null ? new[] { new Material(sharedMaterial) } : new Material[0]); }
		}
		public Material material { get { return materials.FirstOrDefault(); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Camera : Behaviour { public float farClipPlane = 1000f; }

	public static class RenderSettings
	{
		public static Color fogColor;
		public static float fogStartDistance, fogEndDistance;
	}

	public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool isPlaying;
		/// <summary>What was played last, for the host to show.</summary>
		public static Action<AudioSource, AudioClip> onPlay;
		/// <summary>
		/// isPlaying stays true after Play, since nothing here clears it, unlike Unity, where it
		/// turns false when the clip ends; PlayOneShot leaves it unchanged.
		/// </summary>
		public void Play() { isPlaying = true; onPlay?.Invoke(this, clip); }
		public void PlayOneShot(AudioClip c) { onPlay?.Invoke(this, c); }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	/// <summary>Keeps the parameters set on it.</summary>
	public class Animator : Behaviour
	{
		public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public void SetBool(string n, bool v) { parameters[n] = v; }
		public void SetFloat(string n, float v) { parameters[n] = v; }
		public void SetTrigger(string n) { parameters[n] = "trigger"; }
	}
}

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public readonly string text;
		public TextAsset(string text) { this.text = text; }
	}
}
