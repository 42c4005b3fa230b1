// Stand-in for the Unity engine: scene objects, components and the frame loop that calls the scripts.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Base of what a scene holds; a destroyed or null object tests false.
	/// </summary>
	public class Object
	{
		public string name;
		internal bool destroyed;
		internal virtual bool Gone => destroyed;

		public static implicit operator bool(Object obj) => obj != null && !obj.Gone;

		/// <summary>
		/// Copies the object with its children and components into the scene; returns the copy's part
		/// that matches the original.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = Copy(source, null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return original is GameObject ? copy : copy.components[source.components.IndexOf((Component)original)];
		}

		static GameObject Copy(GameObject source, Transform parent)
		{
			GameObject copy = (GameObject)source.MemberwiseClone();
			copy.prefab = false;
			copy.components = source.components.Select(c => (Component)c.MemberwiseClone()).ToList();
			foreach (Component c in copy.components)
				c.gameObject = copy;
			copy.transform = (Transform)copy.GetComponent(typeof(Transform));
			copy.transform.children = new List<Transform>();
			copy.transform.parent = parent;
			Engine.objects.Add(copy);
			foreach (Transform child in source.transform.children)
				Copy(child.gameObject, copy.transform);
			return copy;
		}

		/// <summary>
		/// Removes the game object at the end of the frame in which the delay has passed.
		/// </summary>
		public static void Destroy(Object obj, float delay = 0)
		{
			Engine.dying.Add(((GameObject)obj, Time.time + delay));
		}
	}

	/// <summary>
	/// A named, tagged object of the scene holding components; a prefab stays out of the scene.
	/// </summary>
	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool active = true;
		public bool prefab;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		internal bool Live => !destroyed && active && (transform.parent ? transform.parent.gameObject.Live : !prefab);

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.Live && o.name == name);
		public Component GetComponent(System.Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public bool CompareTag(string tag) => this.tag == tag;
	}

	/// <summary>
	/// A part of a game object, with the shortcuts to its object's other parts.
	/// </summary>
	public class Component : Object
	{
		public GameObject gameObject;
		internal override bool Gone => gameObject.Gone;

		public Transform transform => gameObject.transform;
		public bool active { get => gameObject.active; set => gameObject.active = value; }
		public Component GetComponent(System.Type type) => gameObject.GetComponent(type);
		public bool CompareTag(string tag) => gameObject.CompareTag(tag);
		public GUIText guiText => (GUIText)GetComponent(typeof(GUIText));
		public Animation animation => (Animation)GetComponent(typeof(Animation));
		public Rigidbody rigidbody => (Rigidbody)GetComponent(typeof(Rigidbody));
	}

	/// <summary>
	/// A script; the frame loop calls its messages by name.
	/// </summary>
	public class MonoBehaviour : Component
	{
		internal bool awake, started;
	}

	/// <summary>
	/// Position and rotation; a child's position is its parent's plus its localPosition.
	/// </summary>
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion rotation;
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;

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

		public Vector3 position
		{
			get => parent ? parent.position + localPosition : localPosition;
			set => localPosition = parent ? value - parent.position : value;
		}

		public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
		public void Translate(Vector3 translation) => position = position + translation;
		public void Rotate(Vector3 eulerAngles) => rotation.eulerAngles = rotation.eulerAngles + eulerAngles;
	}

	/// <summary>
	/// The host's side of the engine: loads a fresh scene and runs one frame at a time.
	/// </summary>
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<(GameObject obj, float due)> dying = new List<(GameObject, float)>();
		static List<(MonoBehaviour owner, IEnumerator routine, float due)> coroutines = new List<(MonoBehaviour, IEnumerator, float)>();

		/// <summary>
		/// Empties the scene and resets time, input, random numbers and the loaded prefs.
		/// </summary>
		public static void Load()
		{
			objects.Clear();
			dying.Clear();
			coroutines.Clear();
			Physics.contacts.Clear();
			Time.time = 0;
			Time.timeScale = 1;
			AudioListener.pause = false;
			Random.generator = new System.Random(1);
			PlayerPrefs.values = null;
			Input.keys.Clear();
			Input.keysDown.Clear();
			Input.acceleration = Vector3.zero;
		}

		public static void Frame(float step)
		{
			Time.deltaTime = step * Time.timeScale;
			Time.time += Time.deltaTime;
			if (Time.deltaTime > 0)
				Physics.Step();
			List<MonoBehaviour> behaviours = Live<MonoBehaviour>();
			foreach (MonoBehaviour b in behaviours.Where(b => !b.awake)) {
				b.awake = true;
				Call(b, "Awake");
			}
			foreach (MonoBehaviour b in behaviours.Where(b => !b.started)) {
				b.started = true;
				if (Call(b, "Start") is IEnumerator routine)
					Resume(b, routine);
			}
			foreach (MonoBehaviour b in behaviours)
				Call(b, "Update");
			foreach (var c in coroutines.ToList()) {
				if (c.due <= Time.time && c.owner.gameObject.Live) {
					coroutines.Remove(c);
					Resume(c.owner, c.routine);
				}
			}
			GUI.drawn.Clear();
			foreach (MonoBehaviour b in Live<MonoBehaviour>())
				Call(b, "OnGUI");
			foreach (var d in dying.Where(d => d.due <= Time.time).ToList()) {
				dying.Remove(d);
				Remove(d.obj);
			}
			Input.keysDown.Clear();
			Input.touches = new Touch[0];
			GUI.click = null;
		}

		static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				coroutines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
		}

		static void Remove(GameObject obj)
		{
			obj.destroyed = true;
			objects.Remove(obj);
			foreach (Transform child in obj.transform.children)
				Remove(child.gameObject);
		}

		internal static List<T> Live<T>() => objects.Where(o => o.Live).SelectMany(o => o.components.OfType<T>()).ToList();

		internal static void Send(GameObject target, string message, object argument)
		{
			foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList())
				Call(b, message, argument);
		}

		static object Call(MonoBehaviour b, string message, params object[] arguments)
		{
			MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			return method?.Invoke(b, method.GetParameters().Length == 0 ? null : arguments);
		}
	}
}
