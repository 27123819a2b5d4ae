// Stand-in for the game engine's API: objects, game objects, components, behaviours, transforms
// and messages. Plain: it keeps the state that the game's scripts read and write.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute { }

	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		public static implicit operator bool(Object o) => !IsNull(o);
		static bool IsNull(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : o is null && IsNull(this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().Name + ")";

		public static Object Instantiate(Object original) => Scene.Clone(original, null, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Scene.Clone(original, position, rotation, null);
		internal Object ShallowCopy() => (Object)MemberwiseClone();

		public static void Destroy(Object obj) => Destroy(obj, 0);
		public static void Destroy(Object obj, float t)
		{
			if (obj) Scene.destroyQueue.Add((obj, Time.time + t));
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) go.transform.root.gameObject.kept = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			IEnumerable<Object> found = type == typeof(GameObject)
				? Scene.objects.Where(g => g.active)
				: Scene.objects.Where(g => g.active).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c));
			var list = found.ToList();
			var array = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) array.SetValue(list[i], i);
			return (Object[])array;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public AudioSource audio => gameObject.audio;
		public Renderer renderer => gameObject.renderer;
		public Rigidbody rigidbody => gameObject.rigidbody;
		public Collider collider => gameObject.collider;
		public NetworkView networkView => gameObject.networkView;
		public Animation animation => gameObject.animation;

		public bool CompareTag(string tag) => gameObject.CompareTag(tag);
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public Component GetComponentInChildren(Type type) => gameObject.GetComponentInChildren(type);
		public Component[] GetComponentsInChildren(Type type) => gameObject.GetComponentsInChildren(type);
		public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) =>
			gameObject.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) =>
			gameObject.BroadcastMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken, started;

		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (awoken && gameObject.active && this is MonoBehaviour mb)
					Messages.Call(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		internal bool isActive = true, isPrefab, kept;
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			isPrefab = Scene.buildingPrefab > 0;
			if (!isPrefab) Scene.objects.Add(this);
			transform = (Transform)AddComponent(typeof(Transform));
		}

		public bool active
		{
			get => isActive && !destroyed;
			set
			{
				if (isActive == value) return;
				isActive = value;
				foreach (var b in components.OfType<MonoBehaviour>().ToList())
				{
					if (value && !b.awoken) Scene.Awaken(b);
					else if (b.enabled && b.awoken) Messages.Call(b, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		public AudioSource audio => GetComponent<AudioSource>();
		public Renderer renderer => GetComponent<Renderer>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Collider collider => GetComponent<Collider>();
		public NetworkView networkView => GetComponent<NetworkView>();
		public Animation animation => GetComponent<Animation>();

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour mb && !isPrefab) Scene.Added(mb);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type).FirstOrDefault();
		public Component[] GetComponentsInChildren(Type type) =>
			transform.Hierarchy().Where(t => t.gameObject.active).SelectMany(t => t.gameObject.GetComponents(type)).ToArray();

		/// <summary>
		/// This stub compares against any string; Unity reports an error when the tag is not
		/// defined.
		/// </summary>
		public bool CompareTag(string tag) => this.tag == tag;

		public static GameObject Find(string name)
		{
			if (name.Contains('/')) return Scene.objects.Where(g => g.active && g.transform.parent == null)
				.Select(g => g.transform.Find(name.Substring(name.IndexOf('/') + 1)) is Transform t && g.name == name.Split('/')[0] ? t.gameObject : null)
				.FirstOrDefault(g => g != null);
			return Scene.objects.FirstOrDefault(g => g.active && g.name == name);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) => Scene.objects.Where(g => g.active && g.tag == tag).ToArray();

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) =>
			Messages.Send(new[] { this }, methodName, value, options);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) =>
			Messages.Send(transform.Hierarchy().Select(t => t.gameObject), methodName, value, options);
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>The GUI.depth its last OnGUI set.</summary>
		internal int guiDepth;
		public Coroutine StartCoroutine(IEnumerator routine) => Scene.StartCoroutine(this, routine);
		public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			Scene.invokes.Add(new Scene.Invoke { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> routine = new Stack<IEnumerator>();
		internal object waitFor;
		internal float resumeAt;
		internal bool done;
		/// <summary>The frame of its last yield: it goes on in a later frame.</summary>
		internal int frame;
	}

	/// <summary>Calls methods by name, as the engine's messages do.</summary>
	static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			if (!cache.TryGetValue((type, name), out var m))
			{
				for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(Flags | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && x.GetParameters().Length <= 1)
						.OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
				cache[(type, name)] = m;
			}
			return m;
		}

		/// <summary>Calls name on the behaviour if it has it; returns whether it had it.</summary>
		internal static bool Call(MonoBehaviour b, string name, object value = null)
		{
			var m = Find(b.GetType(), name);
			if (m == null || b.destroyed) return m != null;
			Invoke(b, m, value == null ? Array.Empty<object>() : new[] { value });
			return true;
		}

		internal static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
		{
			var ps = m.GetParameters();
			var call = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				object a = i < args.Length ? args[i] : null;
				if (a == null) a = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
				else if (!ps[i].ParameterType.IsInstanceOfType(a) && a is IConvertible) a = Convert.ChangeType(a, ps[i].ParameterType);
				call[i] = a;
			}
			object result;
			try { result = m.Invoke(b, call); }
			catch (TargetInvocationException e)
			{
				// The engine logs a script's exception and goes on with the frame.
				Debug.LogException(e.InnerException);
				return null;
			}
			if (result is IEnumerator routine) b.StartCoroutine(routine);
			return result;
		}

		internal static void Send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var go in targets.ToList())
				foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
					received |= Call(b, name, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}
	}
}
