// A plain stand-in of Unity, its ad service and a Standard Assets character: only what the game calls.
// No rendering, scale, physics steps, animation (bones keep their first pose), adverts or viewport x, y.
global using Vector3 = System.Numerics.Vector3;
global using Quaternion = System.Numerics.Quaternion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class UnityNames {
		extension(Vector3 v) {
			public float x => v.X;
			public float y => v.Y;
			public float z => v.Z;
			public float magnitude => v.Length();
			public Vector3 normalized => Vector3.Normalize(v);
		}
		extension(Vector3) {
			public static Vector3 up => Vector3.UnitY;
			public static Vector3 right => Vector3.UnitX;
			public static Vector3 forward => Vector3.UnitZ;
		}
		extension(Quaternion) {
			public static Quaternion AngleAxis(float deg, Vector3 axis) => Quaternion.CreateFromAxisAngle(axis, deg * MathF.PI / 180);
			public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.Transform(v, q);
		}
	}

	public class Object {
		internal bool destroyed;
		int id;
		static int ids;

		public int GetInstanceID() => id == 0 ? id = ++ids : id;
		public static implicit operator bool(Object o) => o is not null && !o.destroyed;
		public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
		public static bool operator !=(Object a, Object b) => !(a == b);
		T Copy<T>() where T : Object { var c = (T)MemberwiseClone(); c.id = 0; return c; }
		public static T Instantiate<T>(T original, Vector3 pos, Quaternion rot) where T : Object {
			var map = new Dictionary<Object, Object>();
			var from = original as GameObject ?? (original as Component).gameObject;
			foreach (var g in from.Tree()) {
				var n = g.Copy<GameObject>();
				n.comps = g.comps.Select(c => { var k = c.Copy<Component>(); k.gameObject = n; map[c] = k; return k; }).ToList();
				map[g] = n;
				Engine.objects.Add(n);
			}
			foreach (var t in map.Values.OfType<Transform>()) {
				t.children = t.children.Select(c => (Transform)map[c]).ToList();
				t.parent = t.parent is {} p ? map.GetValueOrDefault(p) as Transform : null;
			}
			var root = (GameObject)map[from];
			(root.transform.localPosition, root.transform.localRotation) = (pos, rot);
			// The clone is always activated here, whereas Unity's Instantiate gives the clone the
			// original's active state, so an inactive prefab would give an inactive clone.
			root.SetActive(true);
			return (T)map[original];
		}

		public static void Destroy(Object obj, float t = 0) { if (obj) { Engine.dying.Add((obj, Time.time + t)); } }
		/// <summary>
		/// Does nothing in this stub, which has no scene loads; in Unity it keeps the object alive
		/// when a new scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object o) { }

		public static T[] FindObjectsOfType<T>() where T : Object =>
			Engine.objects.Where(g => g.active).SelectMany(g => g.comps).OfType<T>().ToArray();
	}

	public class GameObject : Object {
		internal List<Component> comps = new();
		internal bool activeSelf = true;
		internal bool active => !destroyed && activeSelf && (!transform.parent || transform.parent.gameObject.active);

		public GameObject() {
			comps.Add(new Transform { gameObject = this });
			Engine.objects.Add(this);
		}
		public Transform transform => GetComponent<Transform>();
		public void SetActive(bool value) { activeSelf = value; Engine.Refresh(this); }

		public T AddComponent<T>() where T : Component, new() {
			var c = new T { gameObject = this };
			comps.Add(c);
			Engine.Refresh(this);
			return c;
		}

		public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
		internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => gameObject.Tree().SelectMany(g => g.comps).OfType<T>().ToArray();
		public T GetComponentInParent<T>() where T : Component =>
			GetComponent<T>() ?? (transform.parent ? transform.parent.GetComponentInParent<T>() : null);
	}

	public class Transform : Component {
		internal List<Transform> children = new();
		public Transform parent { get; internal set; }
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.Identity;

		public void SetParent(Transform p) {
			var (pos, rot) = (position, rotation);
			parent?.children.Remove(this);
			parent = p;
			p?.children.Add(this);
			(position, rotation) = (pos, rot);
		}

		public Vector3 position {
			get => parent ? parent.TransformPoint(localPosition) : localPosition;
			set => localPosition = parent ? parent.InverseTransformPoint(value) : value;
		}
		public Quaternion rotation {
			get => parent ? parent.rotation * localRotation : localRotation;
			set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
		}
		public Vector3 forward => rotation * Vector3.forward;
		public Transform root => parent ? parent.root : this;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public Vector3 TransformPoint(Vector3 p) => position + rotation * p;
		public Vector3 InverseTransformPoint(Vector3 p) => Quaternion.Inverse(rotation) * (p - position);
	}

	public class MonoBehaviour : Component {
		internal bool on, started;
		internal void Call(string name) => GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

		public void Invoke(string name, float time) => InvokeRepeating(name, time, 0);
		public void InvokeRepeating(string name, float time, float rate) => Engine.invokes.Add((this, name, Time.time + time, rate));
		public static void print(object message) => Debug.Log(message);
	}

	public static class Engine {
		internal static List<GameObject> objects = new();
		internal static List<(MonoBehaviour m, string name, float at, float every)> invokes = new();
		internal static List<(Object o, float at)> dying = new();

		public static void Frame(float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			var scripts = Object.FindObjectsOfType<MonoBehaviour>();
			foreach (var s in scripts.Where(s => !s.started)) { s.started = true; s.Call("Start"); }
			foreach (var s in scripts) { s.Call("Update"); }
			foreach (var i in invokes.Where(i => i.at <= Time.time).ToList()) {
				invokes.Remove(i);
				if (!i.m) { continue; }
				if (i.every > 0) { invokes.Add(i with { at = i.at + i.every }); }
				i.m.Call(i.name);
			}
			foreach (var a in Object.FindObjectsOfType<Animator>()) { a.Pose(); }
			foreach (var s in scripts) { s.Call("LateUpdate"); }
			foreach (var d in dying.Where(d => d.at <= Time.time).ToList()) {
				dying.Remove(d);
				if (d.o) { Kill(d.o); }
			}
		}

		static void Kill(Object o) {
			if (o is Component c) {
				c.destroyed = true;
				Refresh(c.gameObject);
				c.gameObject.comps.Remove(c);
				return;
			}
			var go = (GameObject)o;
			foreach (var g in go.Tree().ToList()) {
				g.destroyed = true;
				g.comps.ForEach(k => k.destroyed = true);
				objects.Remove(g);
			}
			Refresh(go);
			go.transform.parent?.children.Remove(go.transform);
		}

		// Awake and OnEnable as scripts become active, OnDisable as they stop.
		internal static void Refresh(GameObject root) {
			foreach (var s in root.Tree().SelectMany(g => g.comps).OfType<MonoBehaviour>().ToList()) {
				if (s.on == (s.gameObject.active && !s.destroyed)) { continue; }
				s.on = !s.on;
				if (s.on) { s.Call("Awake"); }
				s.Call(s.on ? "OnEnable" : "OnDisable");
			}
		}
	}

	public static class Time { public static float time, deltaTime; }

	public static class Mathf { public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max); }

	public static class Random {
		public static float value => System.Random.Shared.NextSingle();
		public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
	}

	public static class Debug {
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void Log(object message) => Console.WriteLine(message);
	}

	public struct RaycastHit {
		public Vector3 point;
		public Rigidbody rigidbody;
		public Transform transform;
	}

	public static class Physics {
		static RaycastHit[] Hits(Vector3 o, Vector3 dir, float max) {
			var d = Vector3.Normalize(dir);
			return Object.FindObjectsOfType<Collider>().Select(c => {
				var m = o - c.transform.position;
				var b = Vector3.Dot(m, d);
				var t = -b - MathF.Sqrt(b * b - m.LengthSquared() + c.radius * c.radius);
				var rb = c.GetComponentInParent<Rigidbody>();
				return (t, hit: new RaycastHit { point = o + d * t, rigidbody = rb, transform = rb ? rb.transform : c.transform });
			}).Where(h => h.t >= 0 && h.t <= max).OrderBy(h => h.t).Select(h => h.hit).ToArray();
		}
		public static int RaycastNonAlloc(Vector3 o, Vector3 dir, RaycastHit[] results, float max) {
			var hits = Hits(o, dir, max).Take(results.Length).ToArray();
			hits.CopyTo(results, 0);
			return hits.Length;
		}
		public static bool Raycast(Vector3 o, Vector3 dir, out RaycastHit hit, float max) {
			hit = Hits(o, dir, max).FirstOrDefault();
			return hit.transform;
		}
		public static Collider[] OverlapSphere(Vector3 pos, float radius) =>
			Object.FindObjectsOfType<Collider>().Where(c => Vector3.Distance(c.transform.position, pos) <= radius + c.radius).ToArray();
	}

	/// <summary>
	/// Every collider is a sphere of this radius in this stub; Unity's Collider base class has no
	/// radius, which belongs to SphereCollider.
	/// </summary>
	public class Collider : Component { public float radius = 0.5f; }

	public class Rigidbody : Component {
		public Vector3 velocity;
		/// <summary>
		/// Changes velocity at once by force times deltaTime, as if mass were 1; Unity's default
		/// force mode divides by mass and applies the force at the next physics step.
		/// </summary>
		public void AddForce(Vector3 force) => velocity += force * Time.deltaTime;
	}

	public class Animator : Component {
		Dictionary<string, bool> bools = new();
		(Transform, Quaternion)[] pose;
		public bool isInitialized = true;

		public bool GetBool(string name) => bools.GetValueOrDefault(name);
		public void SetBool(string name, bool value) => bools[name] = value;
		internal void Pose() {
			pose ??= GetComponentsInChildren<Transform>().Skip(1).Select(t => (t, t.localRotation)).ToArray();
			foreach (var (bone, rotation) in pose) { bone.localRotation = rotation; }
		}
	}

	public class AudioSource : Component {
		public bool isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class ParticleSystem : AudioSource {
		/// <summary>
		/// Derives from AudioSource here to share Play, Stop and isPlaying, so searches for
		/// AudioSource also return particle systems; in Unity they are unrelated components.
		/// </summary>
		public float emissionRate;
	}

	public class Renderer : Component { }

	public class Camera : Component {
		/// <summary>
		/// Returns the first camera on any active object; Unity's returns the first enabled camera
		/// tagged MainCamera.
		/// </summary>
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();
		public Vector3 WorldToViewportPoint(Vector3 p) => new(0, 0, transform.InverseTransformPoint(p).z);
	}
}

namespace UnityEngine.Advertisements {
	public static class Advertisement {
		/// <summary>
		/// Always reports ready; in Unity it reports false until an advert has loaded.
		/// </summary>
		public static bool IsReady() => true;
		public static void Show() => Console.WriteLine($"[advert shown at {Time.time:0.0} s]");
	}
}

namespace UnityStandardAssets.Characters.ThirdPerson {
	public class ThirdPersonCharacter : UnityEngine.MonoBehaviour { }
}
