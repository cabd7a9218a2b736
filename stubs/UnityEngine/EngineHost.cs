// Stand-in for the Unity engine's player loop: what Unity does between the game's scripts.
// The host program (example/) registers a builder for each scene and each prefab loaded by name,
// loads the first scene and steps frames; each frame advances Time by a fixed step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameTime = 1f / 30f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
		static readonly List<Action> mainThreadActions = new List<Action>();
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };

		internal static bool BuildingAsset;

		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static string ActiveScene { get; private set; }

		/// <summary>Names a layer for LayerMask.NameToLayer, as the project's layer settings do.</summary>
		public static void AddLayer(string name, int index)
		{
			layers[name] = index;
		}

		internal static int LayerIndex(string name)
		{
			int index;
			return layers.TryGetValue(name, out index) ? index : -1;
		}

		internal static string LayerName(int index)
		{
			return layers.FirstOrDefault(l => l.Value == index).Key ?? "";
		}

		public static void RegisterScene(string name, Action builder)
		{
			sceneBuilders[name] = builder;
			if (!sceneOrder.Contains(name))
			{
				sceneOrder.Add(name);
			}
		}

		public static void RegisterPrefab(string name, Func<GameObject> builder)
		{
			prefabBuilders[name] = builder;
			prefabs.Remove(name);
		}

		/// <summary>Runs an action on the main thread at the start of the next frame.</summary>
		public static void RunOnMainThread(Action action)
		{
			lock (mainThreadActions)
			{
				mainThreadActions.Add(action);
			}
		}

		/// <summary>Destroys every object and forgets scenes, prefabs and time: a fresh engine for a test.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList())
			{
				if (!go.destroyed && go.transform.parent == null)
				{
					DestroyNow(go);
				}
			}
			objects.Clear();
			coroutines.Clear();
			invocations.Clear();
			toDestroy.Clear();
			sceneBuilders.Clear();
			sceneOrder.Clear();
			prefabBuilders.Clear();
			prefabs.Clear();
			pendingLoads.Clear();
			lock (mainThreadActions)
			{
				mainThreadActions.Clear();
			}
			ActiveScene = null;
			Time.Reset();
			// Nothing is pressed on a fresh start.
			Input.touches = new Touch[0];
			Input.mousePosition = Vector3.zero;
			Input.SetMouseButton(0, false);
			PlayerPrefs.Reload();
		}

		internal static void Register(GameObject go)
		{
			if (!go.isAsset)
			{
				objects.Add(go);
			}
		}

		internal static IEnumerable<GameObject> AllSceneObjects()
		{
			return objects.Where(g => !g.destroyed).ToList();
		}

		internal static GameObject LoadPrefab(string name)
		{
			GameObject prefab;
			if (prefabs.TryGetValue(name, out prefab))
			{
				return prefab;
			}
			Func<GameObject> builder;
			if (!prefabBuilders.TryGetValue(name, out builder))
			{
				return null;
			}
			bool was = BuildingAsset;
			BuildingAsset = true;
			try
			{
				prefab = builder();
			}
			finally
			{
				BuildingAsset = was;
			}
			prefabs[name] = prefab;
			return prefab;
		}

		// ---- the player loop ----

		/// <summary>
		/// Activates a scene's root objects together, as a scene load does: all are active before the first Awake,
		/// so each object's Awake can find the others.
		/// </summary>
		public static void ActivateScene(IEnumerable<GameObject> roots)
		{
			List<GameObject> list = roots.Where(r => !r.activeSelf).ToList();
			foreach (GameObject go in list)
			{
				go.SetActiveQuiet(true);
			}
			foreach (GameObject go in list)
			{
				if (go.activeInHierarchy)
				{
					ActiveChanged(go, true);
				}
			}
		}

		public static void LoadFirstScene(string name)
		{
			LoadSceneNow(name, false);
		}

		/// <summary>Runs one frame: Start, Update, invokes, coroutines, LateUpdate, end of frame, destroys, scene loads.</summary>
		public static void Frame()
		{
			// This frame sends no FixedUpdate and renders nothing, so end-of-frame coroutines
			// resume right after LateUpdate; Unity runs FixedUpdate on its own fixed step and
			// resumes them after rendering.
			Time.Advance(FrameTime);
			List<Action> actions;
			lock (mainThreadActions)
			{
				actions = mainThreadActions.ToList();
				mainThreadActions.Clear();
			}
			foreach (Action a in actions)
			{
				a();
			}
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed)
				{
					mb.started = true;
					SendMessageTo(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
				{
					SendMessageTo(mb, "Update");
				}
			}
			RunInvokes();
			StepCoroutines(false);
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
				{
					SendMessageTo(mb, "LateUpdate");
				}
			}
			StepCoroutines(true);
			foreach (var pair in toDestroy.ToList())
			{
				if (pair.Value <= Time.time)
				{
					toDestroy.Remove(pair);
					DestroyNow(pair.Key);
				}
			}
			foreach (AsyncOperation op in pendingLoads.ToList())
			{
				if (op.allowSceneActivation)
				{
					pendingLoads.Remove(op);
					LoadSceneNow(op.sceneName, op.additive);
					op.isDone = true;
					op.progress = 1f;
				}
			}
		}

		/// <summary>Runs frames for the given game time; each frame also lets a millisecond of real time pass, so
		/// that what other threads bring (the server's replies, downloads) arrives as it would between frames.</summary>
		public static void Run(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time < end - FrameTime / 2)
			{
				Frame();
				System.Threading.Thread.Sleep(1);
			}
		}

		/// <summary>Runs frames until the condition holds or the game time runs out; tells whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, float seconds)
		{
			float end = Time.time + seconds;
			while (!condition())
			{
				if (Time.time >= end)
				{
					return false;
				}
				Frame();
				System.Threading.Thread.Sleep(1);
			}
			return true;
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToList())
			{
				if (go.activeInHierarchy)
				{
					list.AddRange(go.components.OfType<MonoBehaviour>());
				}
			}
			return list;
		}

		// ---- scenes ----

		internal static AsyncOperation QueueScene(string name, bool additive)
		{
			var op = new AsyncOperation { sceneName = name, additive = additive };
			pendingLoads.Add(op);
			return op;
		}

		internal static string SceneName(int index)
		{
			return sceneOrder[index];
		}

		static void LoadSceneNow(string name, bool additive)
		{
			Action builder;
			if (!sceneBuilders.TryGetValue(name, out builder))
			{
				// An unregistered scene throws here; Unity only logs an error and stays in the
				// scene it has.
				throw new ArgumentException("Scene '" + name + "' is not registered by the host.");
			}
			if (!additive)
			{
				foreach (GameObject go in objects.Where(g => !g.destroyed && g.transform.parent == null && !g.keepOnLoad).ToList())
				{
					DestroyNow(go);
				}
				objects.RemoveAll(g => g.destroyed);
				ActiveScene = name;
				Time.LevelLoaded();
			}
			builder();
			if (!additive)
			{
				foreach (GameObject go in objects.ToList())
				{
					if (go.activeInHierarchy)
					{
						foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
						{
							SendMessageTo(mb, "OnLevelWasLoaded", sceneOrder.IndexOf(name));
						}
					}
				}
			}
		}

		// ---- messages ----

		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (!methodCache.TryGetValue(key, out m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
				{
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && x.GetParameters().Length <= 1)
						.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				}
				methodCache[key] = m;
			}
			return m;
		}

		/// <summary>Calls the named method of the object, private ones too, as the engine's messages do.</summary>
		public static object SendMessageTo(object target, string name, object arg = null)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null)
			{
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
			try
			{
				object result = m.Invoke(m.IsStatic ? null : target, args);
				if (result is IEnumerator && target is MonoBehaviour)
				{
					((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
				}
				return result;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void Awaken(Component c)
		{
			if (c.awoken || c.destroyed)
			{
				return;
			}
			c.awoken = true;
			SendMessageTo(c, "Awake");
			var b = c as Behaviour;
			if (b != null && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy)
			{
				SendMessageTo(c, "OnEnable");
			}
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			// Only what this change turns on: an object that an OnEnable on the way activates itself got its own messages,
			// and so did a component that an Awake on the way woke by activating its object.
			List<GameObject> subtree = Subtree(go).Where(g => !active || g.activeInHierarchy).ToList();
			var asleep = new HashSet<Component>(subtree.SelectMany(g => g.components).Where(c => !c.awoken));
			foreach (GameObject g in subtree)
			{
				if (active && !g.activeInHierarchy)
				{
					continue;
				}
				if (!active && !g.activeSelf && g != go)
				{
					continue;
				}
				foreach (Component c in g.components.ToList())
				{
					if (active)
					{
						if (!c.awoken)
						{
							Awaken(c);
						}
						else if (c is Behaviour && ((Behaviour)c).enabled && !asleep.Contains(c))
						{
							SendMessageTo(c, "OnEnable");
						}
					}
					else if (c.awoken && c is Behaviour && ((Behaviour)c).enabled)
					{
						SendMessageTo(c, "OnDisable");
						if (c is MonoBehaviour)
						{
							StopAllCoroutines((MonoBehaviour)c);
						}
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			if (b.awoken && b.gameObject.activeInHierarchy)
			{
				SendMessageTo(b, enabled ? "OnEnable" : "OnDisable");
			}
		}

		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToList())
			{
				foreach (GameObject g in Subtree(child.gameObject))
				{
					yield return g;
				}
			}
		}

		// ---- destroying ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			var go = obj as GameObject;
			var comp = obj as Component;
			// A Transform is skipped here without a word; Unity logs an error when asked to
			// destroy one.
			if (comp is Transform)
			{
				return;
			}
			if (go != null)
			{
				// Every part is disabled before any is destroyed.
				List<GameObject> tree = Subtree(go).ToList();
				var wasActive = tree.ToDictionary(g => g, g => g.activeInHierarchy);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToList())
					{
						if (wasActive[g] && c.awoken && c is Behaviour && ((Behaviour)c).enabled)
						{
							SendMessageTo(c, "OnDisable");
						}
					}
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToList())
					{
						DestroyComponent(c, false);
					}
				}
				foreach (GameObject g in Subtree(go).ToList())
				{
					g.destroyed = true;
				}
				if (go.transform.parent != null)
				{
					go.transform.parent.children.Remove(go.transform);
				}
			}
			else if (comp != null)
			{
				DestroyComponent(comp, comp.gameObject.activeInHierarchy);
				comp.gameObject.components.Remove(comp);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.destroyed)
			{
				return;
			}
			if (c.awoken)
			{
				if (active && c is Behaviour && ((Behaviour)c).enabled)
				{
					SendMessageTo(c, "OnDisable");
				}
				SendMessageTo(c, "OnDestroy");
			}
			if (c is MonoBehaviour)
			{
				StopAllCoroutines((MonoBehaviour)c);
				CancelInvoke((MonoBehaviour)c, null);
			}
			c.destroyed = true;
		}

		// ---- cloning ----

		internal static Object Clone(Object original, Transform parent)
		{
			var go = original as GameObject;
			var comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? comp.gameObject;
			var map = new Dictionary<object, object>();
			bool was = BuildingAsset;
			BuildingAsset = true;
			GameObject clone;
			try
			{
				clone = CloneTree(source, map);
			}
			finally
			{
				BuildingAsset = was;
			}
			foreach (var pair in map.ToList())
			{
				if (pair.Value is Component)
				{
					Remap(pair.Value, map);
				}
			}
			clone.name = source.name + "(Clone)";
			foreach (GameObject g in Subtree(clone))
			{
				g.isAsset = false;
				objects.Add(g);
			}
			bool activeBefore = clone.activeSelf;
			clone.SetActiveQuiet(false);
			clone.transform.SetParent(parent, false);
			if (activeBefore)
			{
				clone.SetActive(true);
			}
			return go != null ? clone : (Object)map[comp];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			var clone = new GameObject(source.name);
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.SetActiveQuiet(source.activeSelf);
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localRotation = source.transform.localRotation;
			clone.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				var copy = (Component)c.ShallowCopy();
				copy.awoken = false;
				var mb = copy as MonoBehaviour;
				if (mb != null)
				{
					mb.started = false;
				}
				copy.Attach(clone);
				clone.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childClone = CloneTree(child.gameObject, map);
				childClone.transform.SetParent(clone.transform, false);
			}
			return clone;
		}

		static void Remap(object target, Dictionary<object, object> map)
		{
			for (Type t = target.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				// Only the component's own fields, arrays and generic lists are remapped; a
				// reference held inside a nested class or struct is left as it is, whereas Unity's
				// copy remaps those too.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(target);
					object mapped;
					if (value == null)
					{
						continue;
					}
					// Events and other delegates are not serialized: a copy starts without the original's handlers.
					if (value is Delegate)
					{
						f.SetValue(target, null);
					}
					else if (map.TryGetValue(value, out mapped))
					{
						f.SetValue(target, mapped);
					}
					else if (value is Array && value.GetType().GetElementType().IsSubclassOf(typeof(Object)))
					{
						var array = (Array)((Array)value).Clone();
						for (int i = 0; i < array.Length; i++)
						{
							object item = array.GetValue(i);
							if (item != null && map.TryGetValue(item, out mapped))
							{
								array.SetValue(mapped, i);
							}
						}
						f.SetValue(target, array);
					}
					else if (value is IList && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
					{
						var list = (IList)Activator.CreateInstance(value.GetType());
						foreach (object item in (IList)value)
						{
							list.Add(item != null && map.TryGetValue(item, out mapped) ? mapped : item);
						}
						f.SetValue(target, list);
					}
				}
			}
		}

		// ---- coroutines and invokes ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine(owner, routine);
			coroutines.Add(co);
			co.Step();
			return co;
		}

		internal static void StopCoroutine(MonoBehaviour owner, object routine)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner).ToList())
			{
				// A name stops any of the owner's coroutines whose method has that name, however
				// it was started; Unity's string form stops only those begun with
				// StartCoroutine(string).
				if (co == routine as Coroutine || co.root == routine as IEnumerator || (routine is string && co.methodName == (string)routine))
				{
					co.Stop();
					coroutines.Remove(co);
				}
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner).ToList())
			{
				co.Stop();
				coroutines.Remove(co);
			}
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done || co.owner.destroyed)
				{
					coroutines.Remove(co);
					continue;
				}
				if (co.WaitsForEndOfFrame == endOfFrame && co.Ready())
				{
					co.Step();
				}
				if (co.done)
				{
					coroutines.Remove(co);
				}
			}
		}

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public float repeat;
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invocations.Add(new Invocation { owner = owner, method = method, due = Time.time + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invocations.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invocations.Any(i => i.owner == owner && i.method == method);
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in invocations.ToList())
			{
				if (inv.due > Time.time + FrameTime / 2 || !invocations.Contains(inv))
				{
					continue;
				}
				if (inv.repeat > 0)
				{
					inv.due += inv.repeat;
				}
				else
				{
					invocations.Remove(inv);
				}
				if (!inv.owner.destroyed && inv.owner.gameObject.activeInHierarchy)
				{
					SendMessageTo(inv.owner, inv.method);
				}
			}
		}
	}
}
