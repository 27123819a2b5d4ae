// Stand-in for the game engine's API: the engine's own loop (objects, Awake/Start, frame order,
// coroutines, invokes, destruction, level loading and Instantiate). Not part of the engine's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Scene
	{
		internal class Invoke { public MonoBehaviour owner; public string method; public float due, rate; }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invoke> invokes = new List<Invoke>();
		internal static int buildingPrefab, buildingLevel;
		static List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		internal static Dictionary<int, (string name, Action build)> levels = new Dictionary<int, (string, Action)>();
		internal static int? levelToLoad;
		internal static int frameCount;

		internal static void Reset()
		{
			objects = new List<GameObject>();
			behaviours = new List<MonoBehaviour>();
			destroyQueue = new List<(Object, float)>();
			coroutines = new List<Coroutine>();
			invokes = new List<Invoke>();
			pendingAwake = new List<MonoBehaviour>();
			buildingPrefab = buildingLevel = 0;
			levels.Clear();
			levelToLoad = null;
			frameCount = 0;
		}

		static bool Live(MonoBehaviour b) => !b.destroyed && b.gameObject.active;

		internal static void Added(MonoBehaviour b)
		{
			behaviours.Add(b);
			if (buildingLevel > 0) pendingAwake.Add(b);
			else if (b.gameObject.active) Awaken(b);
		}

		internal static void Awaken(MonoBehaviour b)
		{
			if (b.awoken || b.destroyed) return;
			b.awoken = true;
			Messages.Call(b, "Awake");
			if (b.enabled && Live(b)) Messages.Call(b, "OnEnable");
		}

		static void ForEach(string message)
		{
			foreach (var b in behaviours.ToList())
				if (Live(b) && b.enabled && b.started) Messages.Call(b, message);
		}

		internal static void Frame()
		{
			frameCount++;
			// Time moves by one fixed deltaTime per frame, so it depends only on the frame count.
			// For example, with a deltaTime of 0.02, frame 50 gives Time.time 1.0. Unity instead
			// measures the real time that has passed.
			Time.time = frameCount * Time.deltaTime;
			Input.BeginFrame();
			Network.Poll();
			foreach (var b in behaviours.ToList())
				if (Live(b) && b.enabled && b.awoken && !b.started)
				{
					b.started = true;
					Messages.Call(b, "Start");
				}
			// FixedUpdate and the physics step run exactly once per frame here. Unity runs them
			// zero or more times per frame to keep pace with its fixed timestep.
			ForEach("FixedUpdate");
			Physics.Step();
			ForEach("Update");
			RunCoroutines();
			RunInvokes();
			ForEach("LateUpdate");
			GUI.Draw();
			foreach (var d in destroyQueue.Where(d => d.at <= Time.time + 1e-4f).ToList())
			{
				destroyQueue.Remove(d);
				DestroyNow(d.obj);
			}
			if (levelToLoad is int level)
			{
				levelToLoad = null;
				LoadLevel(level);
			}
		}

		internal static void LoadLevel(int index)
		{
			if (!levels.TryGetValue(index, out var level))
			{
				Debug.LogError("Level " + index + " is not registered.");
				return;
			}
			foreach (var go in objects.Where(g => g.transform.parent == null && !g.kept).ToList())
				DestroyNow(go);
			Application.loadedLevelName = level.name;
			int before = objects.Count;
			buildingLevel++;
			try { level.build(); }
			finally { buildingLevel--; }
			var awake = pendingAwake;
			pendingAwake = new List<MonoBehaviour>();
			foreach (var b in awake)
				if (b.gameObject.active) Awaken(b);
			PlayOnAwake(objects.Skip(before).ToList());
			if (frameCount > 0 || index != 0)
				Messages.Send(objects.ToList(), "OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
		}

		static void PlayOnAwake(IEnumerable<GameObject> created)
		{
			foreach (var a in created.Where(g => g.active).SelectMany(g => g.components.OfType<AudioSource>()))
				a.Awake();
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				foreach (var t in go.transform.Hierarchy().Reverse().ToList())
				{
					var g = t.gameObject;
					foreach (var c in g.components.ToList()) DestroyComponent(c);
					g.destroyed = true;
					objects.Remove(g);
				}
				go.transform.parent?.children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour b && b.awoken && b.enabled && b.gameObject.active)
				Messages.Call(b, "OnDisable");
			c.destroyed = true;
			if (c is MonoBehaviour mb) behaviours.Remove(mb);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.routine.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		/// <summary>Runs a coroutine to its next yield.</summary>
		static void Step(Coroutine co)
		{
			while (co.routine.Count > 0)
			{
				var top = co.routine.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					co.routine.Clear();
					break;
				}
				if (!more)
				{
					co.routine.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					co.routine.Push(nested);
					continue;
				}
				co.waitFor = y;
				co.frame = frameCount;
				if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
				return;
			}
			co.done = true;
			coroutines.Remove(co);
		}

		static void RunCoroutines()
		{
			foreach (var co in coroutines.ToList())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.active)
				{
					co.done = true;
					coroutines.Remove(co);
					continue;
				}
				// One that yielded in this frame's Update (or before it) goes on in the next, as in the engine.
				if (co.frame == frameCount) continue;
				bool ready = co.waitFor switch
				{
					WaitForSeconds _ => Time.time + 1e-4f >= co.resumeAt,
					Coroutine inner => inner.done,
					_ => true
				};
				if (ready) Step(co);
			}
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.ToList())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (Time.time + 1e-4f < i.due) continue;
				i.due += i.rate;
				Messages.Call(i.owner, i.method);
			}
		}

		/// <summary>Instantiate: copies the whole hierarchy of a game object or component, and other
		/// objects as they are.</summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Action<GameObject> beforeAwake)
		{
			if (!(original is GameObject) && !(original is Component))
			{
				var copy = original.ShallowCopy();
				copy.destroyed = false;
				return copy;
			}
			var root = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var added = new List<MonoBehaviour>();
			buildingPrefab++;
			GameObject CopyObject(Transform source, Transform parent)
			{
				var go = new GameObject(source.gameObject.name) { tag = source.gameObject.tag, layer = source.gameObject.layer };
				go.isActive = source.gameObject.isActive;
				map[source.gameObject] = go;
				map[source] = go.transform;
				go.transform.localPosition = source.localPosition;
				go.transform.localRotation = source.localRotation;
				go.transform.localScale = source.localScale;
				if (parent != null)
				{
					go.transform.SetParentLocal(parent);
				}
				foreach (var c in source.gameObject.components.Where(c => !(c is Transform) && !c.destroyed))
				{
					var n = (Component)Activator.CreateInstance(c.GetType());
					n.gameObject = go;
					go.components.Add(n);
					map[c] = n;
				}
				foreach (var child in source.children) CopyObject(child, go.transform);
				return go;
			}
			var newRoot = CopyObject(root.transform, null);
			buildingPrefab--;
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
				CopyFields(pair.Key, pair.Value, map);
			newRoot.transform.name = root.name + "(Clone)";
			if (position is Vector3 p) newRoot.transform.position = p;
			if (rotation is Quaternion r) newRoot.transform.rotation = r;
			foreach (var t in newRoot.transform.Hierarchy())
			{
				t.gameObject.isPrefab = false;
				objects.Add(t.gameObject);
			}
			beforeAwake?.Invoke(newRoot);
			foreach (var t in newRoot.transform.Hierarchy().ToList())
				foreach (var b in t.gameObject.components.OfType<MonoBehaviour>().ToList())
					Added(b);
			PlayOnAwake(newRoot.transform.Hierarchy().Select(t => t.gameObject));
			return map[original];
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			bool engine = from.GetType().Assembly == typeof(Object).Assembly;
			for (var t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || !(engine || f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
					// Only mapped Objects and arrays of Objects get new values. Any other field is
					// copied by reference, so a List, an int array or a plain class instance is
					// shared by the original and the clone. Unity's Instantiate serializes such
					// fields and gives the clone its own copy.
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o && map.TryGetValue(o, out var mapped)) return mapped;
			if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
			{
				var copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			return value;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}
