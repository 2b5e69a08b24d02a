// Stand-in for the Unity engine: only the members that the game's scripts call, with plain
// behaviour, and the few that the host needs to build scenes and run frames (30 a second).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Unity also treats a destroyed object as false; this stub checks only for null.
		/// </summary>
		public static implicit operator bool (Object o) => o != null;

		// Copies a GameObject with its components into the scene.
		public static Object Instantiate (Object original)
		{
			// Unlike Unity, this stub accepts only a GameObject, copies none of its children, and
			// leaves the copy active whatever the source's state.
			var source = (GameObject)original;
			var copy = new GameObject (source.name + "(Clone)");
			copy.components.Clear ();
			foreach (var c in source.components) {
				var k = (Component)c.MemberwiseClone ();
				k.gameObject = copy;
				copy.components.Add (k);
			}
			return copy;
		}
	}

	public class GameObject : Object
	{
		public readonly List<Component> components = new List<Component> ();
		public GameObject parent;
		public bool isStatic;
		bool active = true;

		public GameObject (string name, GameObject parent = null)
		{
			this.name = name;
			this.parent = parent;
			AddComponent<Transform> ();
			Application.objects.Add (this);
		}

		public Transform transform => GetComponent<Transform> ();
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (parent == null || parent.activeInHierarchy);
		public void SetActive (bool value) => active = value;

		public T AddComponent<T> () where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add (c);
			return c;
		}

		public T GetComponent<T> () where T : class => components.OfType<T> ().FirstOrDefault ();

		/// <summary>
		/// Unity's default logs an error when no component has the method; this stub skips
		/// silently.
		/// </summary>
		public void SendMessage (string methodName)
		{
			foreach (var c in components.ToList ())
				Application.Method (c, methodName)?.Invoke (c, null);
		}

		public static GameObject Find (string name) => Application.objects.FirstOrDefault (o => o.activeInHierarchy && o.name == name);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () where T : class => gameObject.GetComponent<T> ();
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour
	{
		// Runs the named method at once up to its first yield.
		public void StartCoroutine (string methodName, object value = null)
		{
			var body = (IEnumerator)Application.Method (this, methodName).Invoke (this, value == null ? null : new[] { value });
			var routine = new Coroutine { owner = this, name = methodName, body = body };
			Application.routines.Add (routine);
			routine.Step ();
		}

		public void StopCoroutine (string methodName)
		{
			foreach (var r in Application.routines.Where (r => r.owner == this && r.name == methodName))
				r.done = true;
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator body;
		internal float until;
		internal bool done;

		internal void Step ()
		{
			if (done)
				return;
			if (body.MoveNext ())
				until = Time.time + ((body.Current as WaitForSeconds)?.seconds ?? 0);
			else
				done = true;
		}
	}

	public class WaitForSeconds
	{
		public readonly float seconds;
		public WaitForSeconds (float seconds) => this.seconds = seconds;
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 up => new Vector3 (0, 1, 0);
		public float magnitude => (float)Math.Sqrt (x * x + y * y + z * z);
		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => a + -b;
		public static Vector3 operator - (Vector3 a) => a * -1;
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public override string ToString () => $"({Round (x)}, {Round (y)}, {Round (z)})";
		static float Round (float v) => MathF.Round (v, 2) + 0f;
	}

	// Held as Euler angles in degrees.
	public struct Quaternion
	{
		public Vector3 eulerAngles { get; set; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Vector3 extents => size * 0.5f;
	}

	public struct RaycastHit { }

	public class Transform : Component
	{
		/// <summary>
		/// Unlike Unity, this is a plain field: moving a parent does not move its children.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation;

		public Vector3 forward {
			get {
				var e = rotation.eulerAngles * (float)(Math.PI / 180);
				return new Vector3 ((float)(Math.Sin (e.y) * Math.Cos (e.x)), (float)-Math.Sin (e.x), (float)(Math.Cos (e.y) * Math.Cos (e.x)));
			}
		}

		public void LookAt (Vector3 target)
		{
			var d = target - position;
			if (d.magnitude > 0)
				rotation.eulerAngles = new Vector3 ((float)-Math.Asin (d.y / d.magnitude), (float)Math.Atan2 (d.x, d.z), 0) * (float)(180 / Math.PI);
		}

		public void Rotate (float x, float y, float z) => rotation.eulerAngles += new Vector3 (x, y, z);
	}

	public class Collider : Component
	{
		public Vector3 size;
		public Bounds bounds => new Bounds { center = transform.position, size = size };
	}

	public class CharacterController : Collider
	{
		public bool isGrounded;
		/// <summary>
		/// Unlike Unity, this moves without any collision and never sets isGrounded.
		/// </summary>
		public void Move (Vector3 motion) => transform.position += motion;
	}

	public static class Physics
	{
		// True where the ray meets the bounds of an active collider that does not hold its origin.
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit ();
			float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
			// Unlike Unity, every collider counts as its axis-aligned box, ignoring rotation and
			// collider shape.
			foreach (var c in Application.objects.Where (g => g.activeInHierarchy).SelectMany (g => g.components.OfType<Collider> ())) {
				Bounds b = c.bounds;
				var lo = b.center - b.extents;
				var hi = b.center + b.extents;
				float[] l = { lo.x, lo.y, lo.z }, h = { hi.x, hi.y, hi.z };
				float near = 0, far = maxDistance / direction.magnitude;
				bool inside = true;
				for (int i = 0; i < 3; i++) {
					inside &= o[i] >= l[i] && o[i] <= h[i];
					if (d[i] == 0) {
						if (o[i] < l[i] || o[i] > h[i])
							far = -1;
						continue;
					}
					float t1 = (l[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
					near = Math.Max (near, Math.Min (t1, t2));
					far = Math.Min (far, Math.Max (t1, t2));
				}
				if (!inside && near <= far)
					return true;
			}
			return false;
		}
	}

	public class AnimationState
	{
		public float speed = 1;
	}

	// Records the clip it was last asked to play.
	public class Animation : Component
	{
		public string playing;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState> ();

		public AnimationState this [string clip] => states.TryGetValue (clip, out var s) ? s : states[clip] = new AnimationState ();
		public void PlayQueued (string clip) => playing = clip;
		public void CrossFade (string clip) => playing = clip;
	}

	// Counts the times it was asked to play.
	public class AudioSource : Component
	{
		public AudioClip clip;
		public int plays;
		public void Play () => plays++;
	}

	// Blank placeholders for the game's art and sound.
	public class AudioClip : Object { }
	public class Texture2D : Object { }
	public class Sprite : Object { }

	public class CanvasRenderer : Component
	{
		float alpha = 1;
		public void SetAlpha (float value) => alpha = value;
		public float GetAlpha () => alpha;
	}

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public RequireComponent (Type type) { }
	}

	public static class Time
	{
		public static float deltaTime, time, timeScale = 1;
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random ();
		public static float Range (float min, float max) => min + (float)random.NextDouble () * (max - min);
	}

	public static class Debug
	{
		public static void Log (object message) => Console.WriteLine (message);
	}

	// Kept in memory for the run.
	public static class PlayerPrefs
	{
		public static readonly Dictionary<string, int> saved = new Dictionary<string, int> ();
		public static int GetInt (string key, int defaultValue = 0) => saved.TryGetValue (key, out var v) ? v : defaultValue;
		public static void SetInt (string key, int value) => saved[key] = value;
	}

	// Holds the loaded scene and runs its frames; the host registers the scene builder.
	public static class Application
	{
		public static Action<int> sceneBuilder;
		public static List<GameObject> objects = new List<GameObject> ();
		internal static List<Coroutine> routines = new List<Coroutine> ();
		static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour> ();
		static int levelToLoad = -1;

		public static int loadedLevel { get; private set; }
		public static string loadedLevelName => "Level" + loadedLevel;
		public static void LoadLevel (int index) => levelToLoad = index;
		public static void OpenURL (string url) => Console.WriteLine ("Open URL: " + url);

		internal static MethodInfo Method (object target, string name) =>
			target.GetType ().GetMethod (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

		public static void Run (float seconds)
		{
			for (int i = (int)Math.Round (seconds * 30); i > 0; i--) {
				Time.deltaTime = Time.timeScale / 30;
				Time.time += Time.deltaTime;
				foreach (var c in objects.SelectMany (o => o.components).OfType<MonoBehaviour> ().ToList ()) {
					if (!c.gameObject.activeInHierarchy)
						continue;
					// Unlike Unity, no Awake, OnEnable or other messages are called, only Start
					// and Update.
					if (started.Add (c))
						Method (c, "Start")?.Invoke (c, null);
					Method (c, "Update")?.Invoke (c, null);
				}
				foreach (var r in routines.Where (r => Time.time >= r.until - 0.0001f).ToList ())
					r.Step ();
				routines.RemoveAll (r => r.done);
				if (levelToLoad >= 0) {
					loadedLevel = levelToLoad;
					levelToLoad = -1;
					objects = new List<GameObject> ();
					routines = new List<Coroutine> ();
					started.Clear ();
					sceneBuilder (loadedLevel);
				}
			}
		}
	}
}
