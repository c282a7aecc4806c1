// Stand-in for the Unity engine (UnityEngine): objects, components and transforms, the player
// loop that calls the game's messages, coroutines, Invoke, PlayerPrefs on disk and 2D rigid
// bodies without collision. Not Unity: only what the game calls, done plainly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name;
		public virtual string name { get { return _name; } set { _name = value; } }
		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }
		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }
		/// <summary>
		/// Destroy takes effect at once in this stub, just like DestroyImmediate. In Unity, Destroy
		/// is delayed until after the current Update loop, so the object stays usable for the rest
		/// of that frame.
		/// </summary>
		public static void Destroy(Object o) { Engine.Destroy(o); }
		public static void DestroyImmediate(Object o) { Engine.Destroy(o); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool active = true;
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.objects.Add(this);
		}
		internal void Attach(Component c) { c.gameObject = this; comps.Add(c); }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool CompareTag(string t) { return tag == t; }
		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			bool now = activeInHierarchy;
			if (was == now || !Engine.playing) return;
			var tree = new[] { this }.Concat(transform.children.ToArray().SelectMany(c => Engine.Tree(c.gameObject, false)));
			foreach (Component c in tree.SelectMany(g => g.comps.ToArray()))
			{
				if (now) Engine.Wake(c);
				else if (c.awake && c.IsOn) Engine.Send(c, "OnDisable");
			}
		}
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			if (Engine.playing) Engine.Wake(c);
			return c;
		}
		public T GetComponent<T>() where T : class { return comps.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() where T : class { return comps.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) where T : class { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
		{
			if (!includeInactive && !activeInHierarchy) return new T[0];
			return Engine.Tree(this, includeInactive).SelectMany(g => g.comps.OfType<T>()).ToArray();
		}
		public void SendMessage(string method, object arg = null)
		{
			// A message that no component handles is silently dropped here. Unity's SendMessage by
			// default requires a receiver and logs an error when there is none.
			foreach (Component c in comps.ToArray()) if (c is MonoBehaviour) Engine.Send(c, method, arg);
		}
	}

	public class Component : Object
	{
		internal bool awake, started;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		internal virtual bool IsOn { get { return true; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : class { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) where T : class { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string method, object arg = null) { gameObject.SendMessage(method, arg); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal override bool IsOn { get { return _enabled; } }
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (!awake || !Engine.playing || !gameObject.activeInHierarchy) return;
				Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string method, float time) { Engine.invokes.Add(new Engine.Pending { owner = this, method = method, at = Time.time + time }); }
		public void CancelInvoke(string method) { Engine.invokes.RemoveAll(p => p.owner == (object)this && p.method == method); }
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { owner = this, routine = routine };
			// On an inactive object, Resume returns without running the routine, so the coroutine
			// is dropped silently. Unity refuses to start a coroutine on an inactive game object
			// and logs an error instead.
			Engine.Resume(co);
			return co;
		}
		public void StopAllCoroutines() { Engine.coroutines.RemoveAll(c => c.owner == (object)this); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 world = position;
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) position = world;
		}
		public Vector3 position
		{
			// World position here is only the parent's position plus the local one. Unity also
			// applies the parent's rotation and scale, so children of rotated or scaled parents
			// land elsewhere in Unity. In the same way, rotation below adds Euler angles where
			// Unity multiplies quaternions.
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : Quaternion.Euler(_parent.rotation.raw + localRotation.raw); }
			set { localRotation = _parent == null ? value : Quaternion.Euler(value.raw - _parent.rotation.raw); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		/// <summary>
		/// Only direct children are matched, by exact name. Unity's Transform.Find also accepts a
		/// path such as "a/b" to reach deeper descendants.
		/// </summary>
		public Transform Find(string n) { return children.FirstOrDefault(c => c.name == n); }
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float resumeAt;
		internal bool endOfFrame;
	}
	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
	public class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>The player loop and the object registry; the host builds a scene, calls Load, then Step.</summary>
	public static class Engine
	{
		internal class Pending { public MonoBehaviour owner; public string method; public float at; }
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static bool playing;
		static float fixedAccum;
		/// <summary>Called after each physics step: the host's ground contact and triggers.</summary>
		public static Action onFixedStep;
		/// <summary>Where the host shows an exception raised by a game message.</summary>
		public static Action<string> onException = s => Console.WriteLine(s);
		internal static Action<float, float> tweens;

		internal static IEnumerable<GameObject> Tree(GameObject root, bool includeInactive)
		{
			if (root.destroyed || (!includeInactive && !root.active)) yield break;
			yield return root;
			foreach (Transform c in root.transform.children.ToArray())
				foreach (GameObject g in Tree(c.gameObject, includeInactive)) yield return g;
		}

		internal static MethodInfo Method(Type t, string name)
		{
			if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
			for (Type k = t; k != null && m == null; k = k.BaseType)
				m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
			return methods[(t, name)] = m;
		}

		internal static object Send(Component c, string name, object arg = null)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null || c.destroyed) return null;
			try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { onException("EXCEPTION in " + c.GetType().Name + "." + name + ": " + e.InnerException); }
			return null;
		}

		internal static void Wake(Component c)
		{
			if (c.destroyed || !c.gameObject.activeInHierarchy) return;
			if (!c.awake)
			{
				c.awake = true;
				if (c is MonoBehaviour) Send(c, "Awake");
			}
			if (c.IsOn && c is MonoBehaviour && !c.destroyed) Send(c, "OnEnable");
		}

		/// <summary>The scene has been built: Awake and OnEnable for every active object in creation order.</summary>
		public static void Load()
		{
			playing = true;
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.comps.ToArray())
					if (!c.awake) Wake(c);
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (GameObject g in objects.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.comps.ToArray())
					if (c is MonoBehaviour b && b.awake && b.enabled && !b.destroyed && g.activeInHierarchy) yield return b;
			}
		}

		static void Call(string name)
		{
			foreach (MonoBehaviour b in Live())
			{
				if (!b.started) { b.started = true; Send(b, "Start"); }
				Send(b, name);
			}
		}

		/// <summary>One frame of dt real seconds.</summary>
		public static void Step(float dt)
		{
			Time.unscaledDeltaTime = dt;
			Time.unscaledTime += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.smoothDeltaTime = Time.deltaTime;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Live()) if (!b.started) { b.started = true; Send(b, "Start"); }
			fixedAccum += Time.deltaTime;
			while (fixedAccum >= Time.fixedDeltaTime - 1e-5f)
			{
				fixedAccum -= Time.fixedDeltaTime;
				Call("FixedUpdate");
				foreach (GameObject g in objects.ToArray())
					if (g.activeInHierarchy) foreach (Rigidbody2D rb in g.comps.OfType<Rigidbody2D>()) rb.Integrate(Time.fixedDeltaTime);
				onFixedStep?.Invoke();
			}
			Call("Update");
			foreach (Pending p in invokes.Where(p => p.at <= Time.time).OrderBy(p => p.at).ToArray())
			{
				if (!invokes.Remove(p) || !p.owner) continue;
				Send(p.owner, p.method);
			}
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.endOfFrame && co.resumeAt <= Time.time && coroutines.Remove(co)) Resume(co);
			tweens?.Invoke(Time.deltaTime, dt);
			Call("LateUpdate");
			foreach (Coroutine co in coroutines.ToArray())
				if (co.endOfFrame && coroutines.Remove(co)) Resume(co);
		}

		internal static void Resume(Coroutine co)
		{
			if (!co.owner || !co.owner.gameObject.activeInHierarchy) return;
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { onException("EXCEPTION in coroutine of " + co.owner.GetType().Name + ": " + e); return; }
			if (!more) return;
			object y = co.routine.Current;
			co.endOfFrame = y is WaitForEndOfFrame;
			// Any yield other than WaitForSeconds or WaitForEndOfFrame resumes once Time.time has
			// moved past now. While timeScale is 0, Time.time stops, so a plain yield null never
			// resumes here. In Unity, yield null resumes every frame whatever the time scale.
			co.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : Time.time + 1e-6f;
			coroutines.Add(co);
		}

		internal static void Destroy(Object o)
		{
			if (!o) return;
			if (o is GameObject g)
			{
				foreach (GameObject x in Tree(g, true).ToArray())
				{
					foreach (Component c in x.comps.ToArray())
						if (c.awake && c.IsOn && x.activeInHierarchy) Send(c, "OnDisable");
					foreach (Component c in x.comps) c.destroyed = true;
					x.destroyed = true;
					objects.Remove(x);
				}
				g.transform.SetParent(null, false);
			}
			else if (o is Component c)
			{
				c.destroyed = true;
				c.gameObject.comps.Remove(c);
			}
			else o.destroyed = true;
			coroutines.RemoveAll(co => !co.owner);
		}

		/// <summary>Instantiate: copies the object tree with its components, pointing references inside the tree at the copies.</summary>
		internal static Object Clone(Object original)
		{
			if (original is Material m) return new Material(m);
			GameObject root = original is Component oc ? oc.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			var made = new List<Component>();
			foreach (GameObject src in Tree(root, true).ToArray())
			{
				var copy = new GameObject(src == root ? src.name + "(Clone)" : src.name) { tag = src.tag, active = src.active };
				map[src] = copy;
				map[src.transform] = copy.transform;
				copy.transform.localPosition = src.transform.localPosition;
				copy.transform.localRotation = src.transform.localRotation;
				copy.transform.localScale = src.transform.localScale;
				if (src != root) copy.transform.SetParent((Transform)map[src.transform.parent], false);
				foreach (Component c in src.comps)
				{
					if (c is Transform) continue;
					var k = (Component)c.ShallowCopy();
					k.awake = k.started = false;
					copy.Attach(k);
					map[c] = k;
					made.Add(k);
				}
			}
			foreach (Component k in made)
				for (Type t = k.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object v = f.GetValue(k);
						if (v is Object ov && map.TryGetValue(ov, out Object nv)) f.SetValue(k, nv);
						else if (v is Array arr && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
						{
							var a2 = (Array)arr.Clone();
							for (int i = 0; i < a2.Length; i++)
								if (a2.GetValue(i) is Object e && map.TryGetValue(e, out Object ne)) a2.SetValue(ne, i);
							f.SetValue(k, a2);
						}
					}
			var top = (GameObject)map[root];
			if (playing) foreach (GameObject g in Tree(top, false).ToArray()) foreach (Component c in g.comps.ToArray()) Wake(c);
			return original is Component ? map[original] : top;
		}

		/// <summary>Sends OnApplicationPause(paused) to every live script, as a phone does when the app leaves or returns.</summary>
		public static void Pause(bool paused)
		{
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy) g.SendMessage("OnApplicationPause", paused);
		}

		public static IEnumerable<GameObject> All { get { return objects.Where(g => !g.destroyed); } }
	}

	public static class Time
	{
		public static float time, deltaTime, unscaledTime, unscaledDeltaTime, smoothDeltaTime, timeScale = 1f, fixedDeltaTime = 0.02f;
	}

	public static class Application
	{
		public static bool isPlaying { get { return Engine.playing; } }
	}

	public static class Debug
	{
		public static void Log(object m) { Console.Error.WriteLine(m); }
		public static void LogError(object m) { Console.WriteLine("ERROR " + m); }
	}

	/// <summary>Kept in the file that the host names, as Unity keeps them on disk.</summary>
	public static class PlayerPrefs
	{
		public static string FilePath;
		static Dictionary<string, string> data;
		static Dictionary<string, string> Data()
		{
			if (data != null) return data;
			data = new Dictionary<string, string>();
			if (FilePath != null && File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0) data[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
			return data;
		}
		static void Set(string k, string v)
		{
			Data()[k] = v;
			// The whole file is rewritten on every Set. Unity keeps changes in memory and writes
			// them on Save or when the application quits.
			if (FilePath != null) File.WriteAllLines(FilePath, data.Select(p => p.Key + "\t" + p.Value));
		}
		static string Get(string k) { return Data().TryGetValue(k, out string v) ? v : null; }
		/// <summary>
		/// Every type shares one string per key, so GetInt on a key stored with SetString or
		/// SetFloat parses that text and throws if it is not an integer. Unity keeps the types
		/// apart and returns the default when the stored type differs.
		/// </summary>
		public static int GetInt(string k, int d = 0) { return Get(k) is string v ? int.Parse(v) : d; }
		public static float GetFloat(string k, float d = 0f) { return Get(k) is string v ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : d; }
		public static string GetString(string k, string d = "") { return Get(k) ?? d; }
		public static void SetInt(string k, int v) { Set(k, v.ToString()); }
		public static void SetFloat(string k, float v) { Set(k, v.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string k, string v) { Set(k, v); }
	}

	public static class Random
	{
		public struct State { internal uint a, b, c, d; }
		static State s = Seed(Environment.TickCount);
		static State Seed(int seed)
		{
			uint x = (uint)seed;
			Func<uint> next = () => { x = x * 1812433253u + 1u; return x ^ (x >> 15); };
			return new State { a = next() | 1, b = next(), c = next(), d = next() };
		}
		public static State state { get { return s; } set { s = value; } }
		public static void InitState(int seed) { s = Seed(seed); }
		static uint Next()
		{
			uint t = s.a ^ (s.a << 11);
			s.a = s.b; s.b = s.c; s.c = s.d;
			s.d = s.d ^ (s.d >> 19) ^ t ^ (t >> 8);
			return s.d;
		}
		public static float value { get { return (Next() & 0xFFFFFF) / 16777215f; } }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max) { return max <= min ? min : min + (int)(Next() % (uint)(max - min)); }
	}
}
