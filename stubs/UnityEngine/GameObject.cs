// Stand-in for the Unity engine: GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		internal bool isAsset;
		bool activeSelfFlag = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = EngineHost.BuildingAsset;
			tag = "Untagged";
			transform = new Transform();
			transform.Attach(this);
			this.components.Add(transform);
			EngineHost.Register(this);
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		public Transform transform { get; private set; }

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when a tag that is not
		/// defined is set.
		/// </summary>
		public string tag { get; set; }

		public int layer { get; set; }

		public bool activeSelf
		{
			get { return activeSelfFlag; }
		}

		public bool activeInHierarchy
		{
			get
			{
				return !destroyed && !isAsset && activeSelfFlag &&
					(transform.parent == null || transform.parent.gameObject.activeInHierarchy);
			}
		}

		public bool CompareTag(string t)
		{
			return tag == t;
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfFlag)
			{
				return;
			}
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			bool now = activeInHierarchy;
			if (was != now)
			{
				EngineHost.ActiveChanged(this, now);
			}
		}

		internal void SetActiveQuiet(bool value)
		{
			activeSelfFlag = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(r.requiredType) == null)
				{
					AddComponent(r.requiredType);
				}
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			if (activeInHierarchy)
			{
				EngineHost.Awaken(c);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(transform, includeInactive, found);
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			// Parents are walked whether or not they are active, unlike Unity, whose default skips
			// components on inactive objects.
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !c.Equals(null))
				{
					return c;
				}
			}
			return default(T);
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy)
			{
				return;
			}
			found.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform child in t.children.ToList())
			{
				Collect(child, includeInactive, found);
			}
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToList())
			{
				EngineHost.SendMessageTo(c, methodName, value);
			}
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				foreach (GameObject root in EngineHost.AllSceneObjects().Where(g => g.transform.parent == null && g.activeInHierarchy))
				{
					string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
					if (root.name == parts[0])
					{
						Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
						if (t != null && t.gameObject.activeInHierarchy)
						{
							return t.gameObject;
						}
					}
				}
				return null;
			}
			return EngineHost.AllSceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, unlike Unity, which throws.
			return EngineHost.AllSceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			return EngineHost.AllSceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		internal bool awoken;

		public GameObject gameObject { get; private set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		internal void Attach(GameObject go)
		{
			gameObject = go;
		}

		public bool CompareTag(string t)
		{
			return gameObject.tag == t;
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return gameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return gameObject.GetComponentInParent<T>();
		}

		public void SendMessage(string methodName, object value = null)
		{
			gameObject.SendMessage(methodName, value);
		}
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (value == enabledFlag)
				{
					return;
				}
				enabledFlag = value;
				EngineHost.EnabledChanged(this, value);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledFlag && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			var m = EngineHost.FindMethod(GetType(), methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}

		public void StopCoroutine(Coroutine routine)
		{
			EngineHost.StopCoroutine(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			EngineHost.StopCoroutine(this, routine);
		}

		public void StopCoroutine(string methodName)
		{
			EngineHost.StopCoroutine(this, methodName);
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopAllCoroutines(this);
		}

		public void Invoke(string methodName, float time)
		{
			EngineHost.Invoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineHost.Invoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			EngineHost.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineHost.CancelInvoke(this, methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineHost.IsInvoking(this, methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
