// A plain stand-in for the Unity engine, which cannot run here: only the members that src/ and the example
// call. No physics, rendering or audio: boxes report trigger entries; sounds and logs are printed lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		/// <summary>
		/// The cast limits this to GameObjects; Unity's Instantiate copies any Object, and copies a
		/// component together with its whole GameObject.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject clone = Clone((GameObject)original, null);
			clone.name += "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		static GameObject Clone(GameObject original, Transform parent)
		{
			var clone = new GameObject(original.name) { tag = original.tag };
			clone.transform.parent = parent;
			clone.transform.localPosition = original.transform.localPosition;
			clone.transform.localRotation = original.transform.localRotation;
			clone.transform.localScale = original.transform.localScale;
			// The first component is the object's own Transform, which the new object already has.
			clone.components.AddRange(original.components.Skip(1).Select(c => c.Clone(clone)));
			for (int i = 0; i < original.transform.childCount; i++)
				Clone(original.transform.GetChild(i).gameObject, clone.transform);
			return clone;
		}

		public static void Destroy(Object obj)
		{
			// Removes the object and its children at once, and takes only a GameObject. Unity's
			// Destroy waits until after the current Update loop and can also remove a single
			// component.
			Scene.objects.RemoveAll(g => g.transform.IsChildOf(((GameObject)obj).transform));
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly Transform transform;
		internal readonly List<Component> components = new();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Scene.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public GUIText guiText => GetComponent<GUIText>();

		public void SendMessage(string methodName, object value = null)
		{
			if (!Scene.Send(this, methodName, value))
				Debug.Log("Error: SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name) => Scene.objects.FirstOrDefault(g => g.name == name);
		/// <summary>
		/// Here any tag matches or gives null, whereas Unity throws for a tag not defined in its
		/// tag manager.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Scene.objects.FirstOrDefault(g => g.tag == tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Scene.objects.Where(g => g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public GUIText guiText => GetComponent<GUIText>();
		public GUITexture guiTexture => GetComponent<GUITexture>();
		public Renderer renderer => GetComponent<Renderer>();
		public AudioSource audio => GetComponent<AudioSource>();

		internal Component Clone(GameObject to)
		{
			// This is a shallow copy, so fields that point at objects or components of the prefab
			// still point at them. Unity's Instantiate redirects such references within the copied
			// hierarchy to the copies.
			var clone = (Component)MemberwiseClone();
			clone.gameObject = to;
			return clone;
		}
	}

	public class Transform : Component
	{
		Transform parentTransform;
		readonly List<Transform> children = new();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Transform root => parent == null ? this : parent.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public bool IsChildOf(Transform other) => this == other || parent != null && parent.IsChildOf(other);

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		public Vector3 forward => rotation * Vector3.forward;
		public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

		public Transform Find(string path)
		{
			Transform found = this;
			foreach (string part in path.Split('/'))
				found = found?.children.FirstOrDefault(child => child.name == part);
			return found;
		}
	}

	public class MonoBehaviour : Component
	{
		public bool enabled = true;
		internal bool started;

		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
				Scene.coroutines.Add((this, routine));
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public class Rigidbody : Component { public float drag; }
	public class GUIText : Component { public string text; }
	public class GUITexture : Component { public Texture texture; }
	public class Renderer : Component { public Material material; }
	public class Texture : Object { }
	public class Material : Object { }

	public class AudioSource : Component
	{
		public float volume = 1;
		public float pitch = 1;
		public void Play() => Debug.Log(name + " plays at volume " + volume.ToString("0.###") + ", pitch " + pitch);
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
	}

	public struct ContactPoint { public Vector3 normal; }

	public class WaitForSeconds
	{
		internal readonly float until;
		public WaitForSeconds(float seconds) { until = Time.time + seconds; }
	}

	public static class Time { public static float time, deltaTime; }

	public static class Input
	{
		public static readonly Dictionary<string, float> axes = new();
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
	}

	public static class PlayerPrefs
	{
		public static readonly Dictionary<string, object> keys = new();
		public static int GetInt(string key, int defaultValue) => keys.TryGetValue(key, out object value) ? (int)value : defaultValue;
		public static string GetString(string key, string defaultValue) => keys.TryGetValue(key, out object value) ? (string)value : defaultValue;
		public static void SetInt(string key, int value) => keys[key] = value;
		public static void SetString(string key, string value) => keys[key] = value;
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new();
		public static Object Load(string path) => assets.TryGetValue(path, out Object asset) ? asset : null;

		// The host registers an asset; a prefab leaves the scene, since it lives among the project's assets.
		public static void Add(string path, Object asset)
		{
			assets[path] = asset;
			if (asset is GameObject)
				Object.Destroy(asset);
		}
	}

	public static class Application
	{
		public static string loadedLevelName;

		public static void LoadLevel(string name)
		{
			// Only records the name and logs it; Unity would load that scene and end this scene's
			// objects.
			loadedLevelName = name;
			Debug.Log("LoadLevel " + name);
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine($"{Time.time,6:0.00}  {message}");
	}

	public static class Mathf
	{
		public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
		public static float Abs(float value) => Math.Abs(value);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float magnitude => MathF.Sqrt(Dot(this, this));
		public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : zero;
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 toTarget = target - current;
			float distance = toTarget.magnitude;
			return distance <= maxDistanceDelta ? target : current + toTarget * (maxDistanceDelta / distance);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
	}

	public struct Vector4
	{
		public static Vector4 zero => new Vector4();
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float half = angle * MathF.PI / 360;
			Vector3 v = axis.normalized * MathF.Sin(half);
			return new Quaternion(v.x, v.y, v.z, MathF.Cos(half));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	// The host's side: the scene's objects and the engine's frame.
	public static class Scene
	{
		public static readonly List<GameObject> objects = new();
		internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new();
		static readonly HashSet<(Collider, Collider)> touching = new();

		public static void Clear()
		{
			objects.Clear();
			Resources.assets.Clear();
			PlayerPrefs.keys.Clear();
			Time.time = 0;
			Application.loadedLevelName = null;
		}

		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			var scripts = objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour script in scripts.Where(s => !s.started))
			{
				script.started = true;
				Call(script, "Start");
			}
			foreach (MonoBehaviour script in scripts.Where(s => s.enabled && objects.Contains(s.gameObject)))
				Call(script, "Update");
			foreach (var (owner, routine) in coroutines.ToList())
			{
				bool waiting = routine.Current is WaitForSeconds wait && Time.time < wait.until;
				if (!objects.Contains(owner.gameObject) || !waiting && !routine.MoveNext())
					coroutines.Remove((owner, routine));
			}
			var colliders = objects.SelectMany(g => g.components).OfType<Collider>().ToList();
			// Boxes are compared without rotation, and only the trigger's own object gets
			// OnTriggerEnter. Unity sends the message to both objects, needs a Rigidbody on one of
			// them, and also sends OnTriggerStay and OnTriggerExit.
			foreach (Collider trigger in colliders.Where(c => c.isTrigger))
				foreach (Collider other in colliders.Where(c => c != trigger))
				{
					if (!Overlap(trigger, other))
						touching.Remove((trigger, other));
					else if (touching.Add((trigger, other)))
						Send(trigger.gameObject, "OnTriggerEnter", other);
				}
		}

		internal static bool Send(GameObject target, string methodName, object value)
		{
			bool received = false;
			foreach (MonoBehaviour script in target.components.OfType<MonoBehaviour>().ToList())
				received |= Call(script, methodName, value);
			return received;
		}

		static bool Call(MonoBehaviour script, string methodName, object value = null)
		{
			var method = script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke(script, method.GetParameters().Length == 0 ? null : new[] { value });
			return method != null;
		}

		static bool Overlap(Collider a, Collider b)
		{
			Vector3 d = a.transform.position - b.transform.position, reach = (a.size + b.size) * 0.5f;
			return Math.Abs(d.x) < reach.x && Math.Abs(d.y) < reach.y && Math.Abs(d.z) < reach.z;
		}
	}
}
