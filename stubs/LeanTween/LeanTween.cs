// Stand-in for LeanTween: tweens of values, positions, scales, alpha and rotation, delayed calls,
// and listeners for numbered events. One hidden object kept across scene loads steps every tween
// by Time.deltaTime each frame; a tween whose GameObject was destroyed is dropped.
using System;
using System.Collections.Generic;
using tk2d;
using UnityEngine;

public static class LeanTween
{
	/// <summary>
	/// This list has no bound, unlike LeanTween, which keeps a fixed pool of tweens (400 unless
	/// init sets another) and logs an error when it is full.
	/// </summary>
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	/// <summary>
	/// Any event id and any number of listeners are kept here, while LeanTween holds a fixed table,
	/// by default ten event ids with ten listeners each.
	/// </summary>
	static readonly Dictionary<int, List<KeyValuePair<GameObject, Action<LTEvent>>>> listeners = new Dictionary<int, List<KeyValuePair<GameObject, Action<LTEvent>>>>();
	static LeanTweenDriver driver;
	static int lastId;

	static LTDescr Add(GameObject gameObject, float time, Action begin, Action<float> apply)
	{
		if (driver == null)
		{
			// A new world (the old driver is gone): tweens of the old one go with it.
			tweens.Clear();
			GameObject holder = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(holder);
			driver = holder.AddComponent<LeanTweenDriver>();
		}
		LTDescr tween = new LTDescr { id = ++lastId, target = gameObject, hasTarget = !ReferenceEquals(gameObject, null), time = time, begin = begin, apply = apply };
		tweens.Add(tween);
		return tween;
	}

	internal static void Update(float dt)
	{
		foreach (LTDescr tween in tweens.ToArray())
		{
			if (tween.removed)
			{
				continue;
			}
			if (tween.hasTarget && tween.target == null)
			{
				Remove(tween);
				continue;
			}
			try
			{
				if (tween.Step(dt))
				{
					Remove(tween);
					tween.Complete();
				}
			}
			catch (Exception e)
			{
				// As Unity logs an exception thrown in an update; the failing tween is dropped.
				Remove(tween);
				Debug.LogException(e);
			}
		}
	}

	internal static void Remove(LTDescr tween)
	{
		tween.removed = true;
		tweens.Remove(tween);
	}

	static Vector3 Lerp(Vector3 from, Vector3 to, float t)
	{
		return from + (to - from) * t;
	}

	static float Lerp(float from, float to, float t)
	{
		return from + (to - from) * t;
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Add(gameObject, time, null, t => callOnUpdate(Lerp(from, to, t)));
	}

	public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
	{
		return Add(gameObject, time, null, t => callOnUpdate(new Color(Lerp(from.r, to.r, t), Lerp(from.g, to.g, t), Lerp(from.b, to.b, t), Lerp(from.a, to.a, t))));
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform tr = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = tr.position, t => tr.position = Lerp(from, to, t));
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform tr = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = tr.localPosition, t => tr.localPosition = Lerp(from, to, t));
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		Transform tr = gameObject.transform;
		float from = 0f;
		return Add(gameObject, time, () => from = tr.localPosition.x, t =>
		{
			Vector3 p = tr.localPosition;
			p.x = Lerp(from, to, t);
			tr.localPosition = p;
		});
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		Transform tr = gameObject.transform;
		float from = 0f;
		return Add(gameObject, time, () => from = tr.localPosition.y, t =>
		{
			Vector3 p = tr.localPosition;
			p.y = Lerp(from, to, t);
			tr.localPosition = p;
		});
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform tr = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = tr.localScale, t => tr.localScale = Lerp(from, to, t));
	}

	public static LTDescr rotateZ(GameObject gameObject, float to, float time)
	{
		Transform tr = gameObject.transform;
		float from = 0f;
		return Add(gameObject, time, () => from = tr.localEulerAngles.z, t =>
		{
			Vector3 angles = tr.localEulerAngles;
			angles.z = Lerp(from, to, t);
			tr.localEulerAngles = angles;
		});
	}

	public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
	{
		Transform tr = gameObject.transform;
		Quaternion from = Quaternion.identity;
		return Add(gameObject, time, () => from = tr.localRotation, t => tr.localRotation = from * Quaternion.AngleAxis(add * t, axis));
	}

	// Fades the tk2d sprites and text meshes under the object, or else its renderers' materials.
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		// LeanTween itself has no tk2d code; its alpha works on the object's renderers and
		// materials.
		var setters = new List<Action<float>>();
		var froms = new List<float>();
		return Add(gameObject, time, () =>
		{
			foreach (tk2dBaseSprite sprite in gameObject.GetComponentsInChildren<tk2dBaseSprite>(true))
			{
				froms.Add(sprite.color.a);
				setters.Add(a =>
				{
					Color c = sprite.color;
					c.a = a;
					sprite.color = c;
				});
			}
			foreach (tk2dTextMesh textMesh in gameObject.GetComponentsInChildren<tk2dTextMesh>(true))
			{
				froms.Add(textMesh.color.a);
				setters.Add(a =>
				{
					Color c = textMesh.color;
					Color c2 = textMesh.color2;
					c.a = a;
					c2.a = a;
					textMesh.color = c;
					textMesh.color2 = c2;
				});
			}
			if (setters.Count > 0)
			{
				return;
			}
			foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
			{
				froms.Add(renderer.material.color.a);
				setters.Add(a =>
				{
					Color c = renderer.material.color;
					c.a = a;
					renderer.material.color = c;
				});
			}
		}, t =>
		{
			for (int i = 0; i < setters.Count; i++)
			{
				setters[i](Lerp(froms[i], to, t));
			}
		});
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		LTDescr tween = Add(null, delayTime, null, null).setOnComplete(callback);
		tween.isDelayedCall = true;
		return tween;
	}

	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action<object> callback)
	{
		LTDescr tween = Add(gameObject, delayTime, null, null).setOnComplete(callback);
		tween.isDelayedCall = true;
		return tween;
	}

	public static void cancel(GameObject gameObject)
	{
		foreach (LTDescr tween in tweens.ToArray())
		{
			if (ReferenceEquals(tween.target, gameObject))
			{
				Remove(tween);
			}
		}
	}

	public static void cancel(GameObject gameObject, int id)
	{
		foreach (LTDescr tween in tweens.ToArray())
		{
			if (ReferenceEquals(tween.target, gameObject) && tween.id == id)
			{
				Remove(tween);
			}
		}
	}

	public static bool isTweening(GameObject gameObject)
	{
		return tweens.Exists(tween => ReferenceEquals(tween.target, gameObject));
	}

	public static void addListener(GameObject caller, int eventId, Action<LTEvent> callback)
	{
		List<KeyValuePair<GameObject, Action<LTEvent>>> list;
		if (!listeners.TryGetValue(eventId, out list))
		{
			list = new List<KeyValuePair<GameObject, Action<LTEvent>>>();
			listeners[eventId] = list;
		}
		if (list.FindIndex(l => ReferenceEquals(l.Key, caller) && l.Value == callback) < 0)
		{
			list.Add(new KeyValuePair<GameObject, Action<LTEvent>>(caller, callback));
		}
	}

	public static bool removeListener(GameObject caller, int eventId, Action<LTEvent> callback)
	{
		List<KeyValuePair<GameObject, Action<LTEvent>>> list;
		if (!listeners.TryGetValue(eventId, out list))
		{
			return false;
		}
		int index = list.FindIndex(l => ReferenceEquals(l.Key, caller) && l.Value == callback);
		if (index < 0)
		{
			return false;
		}
		list.RemoveAt(index);
		return true;
	}

	// Listeners whose GameObject was destroyed are dropped instead of called.
	public static void dispatchEvent(int eventId, object data = null)
	{
		List<KeyValuePair<GameObject, Action<LTEvent>>> list;
		if (!listeners.TryGetValue(eventId, out list))
		{
			return;
		}
		LTEvent ev = new LTEvent(eventId, data);
		foreach (KeyValuePair<GameObject, Action<LTEvent>> listener in list.ToArray())
		{
			if (listener.Key == null && !ReferenceEquals(listener.Key, null))
			{
				list.Remove(listener);
				continue;
			}
			listener.Value(ev);
		}
	}
}

class LeanTweenDriver : MonoBehaviour
{
	void Update()
	{
		LeanTween.Update(Time.deltaTime);
	}
}
