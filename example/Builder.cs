using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Builds objects as a Unity scene or prefab would hold them: the real components, and each serialized reference
	/// (a public or [SerializeField] field of a component or GameObject type) filled with a blank child object named
	/// after the field; a reference to one of the scene's own single objects points at that object.
	/// </summary>
	public class Builder
	{
		const int MaxDepth = 8;
		readonly List<Component> sceneObjects = new List<Component>();
		readonly Dictionary<string, int> listCounts = new Dictionary<string, int>();
		readonly Dictionary<string, Type> fieldTypes = new Dictionary<string, Type>();
		readonly Dictionary<Type, Component> created = new Dictionary<Type, Component>();
		readonly Dictionary<string, Type[]> companions = new Dictionary<string, Type[]>();
		readonly List<Component> filling = new List<Component>();

		/// <summary>The scene's own single objects: references of their types point at them.</summary>
		public Builder Share(params Component[] components)
		{
			sceneObjects.AddRange(components);
			return this;
		}

		/// <summary>A list or array field (Type.field) gets this many items.</summary>
		public Builder ListCount(string typeAndField, int count)
		{
			listCounts[typeAndField] = count;
			return this;
		}

		/// <summary>A field (Type.field) holds a component of this subclass of its type, as the prefab it names does.</summary>
		public Builder Use(string typeAndField, Type type)
		{
			if (type != null)
			{
				fieldTypes[typeAndField] = type;
			}
			return this;
		}

		/// <summary>An object with a component of the named class (or of a subclass) also holds these, as its prefab does.</summary>
		public Builder Companions(string typeName, params Type[] types)
		{
			companions[typeName] = types.Where(t => t != null).ToArray();
			return this;
		}

		void AddCompanions(Component c)
		{
			for (Type b = c.GetType(); b != null; b = b.BaseType)
			{
				Type[] types;
				if (companions.TryGetValue(b.Name, out types))
				{
					foreach (Type t in types)
					{
						if (c.gameObject.GetComponent(t) == null)
						{
							AddCompanions(c.gameObject.AddComponent(t));
						}
					}
				}
			}
		}

		/// <summary>An inactive object with the component; Fill it, then activate it.</summary>
		public static T Create<T>(string name, Transform parent = null, string tag = null) where T : Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			if (tag != null)
			{
				go.tag = tag;
			}
			go.transform.SetParent(parent, false);
			return go.AddComponent<T>();
		}

		public void Fill(GameObject go)
		{
			foreach (Component c in go.GetComponents<Component>())
			{
				AddCompanions(c);
			}
			foreach (Component c in go.GetComponents<Component>())
			{
				Fill(c, 0);
			}
		}

		public void Fill(Component c, int depth)
		{
			if (depth > MaxDepth || c is Transform)
			{
				return;
			}
			filling.Add(c);
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				Type t;
				if (!fieldTypes.TryGetValue(c.GetType().Name + "." + f.Name, out t))
				{
					t = f.FieldType;
				}
				object value = f.GetValue(c);
				if (IsAsset(t))
				{
					if (value == null || value.Equals(null))
					{
						// Missing art and sound are blank placeholders.
						f.SetValue(c, t == typeof(Material) ? new Material((Shader)null) { name = f.Name } : Resources.Load(f.Name, t));
					}
				}
				else if (IsReference(t))
				{
					if (value == null || value.Equals(null))
					{
						f.SetValue(c, Make(t, f.Name, c.transform, depth, false));
					}
				}
				else if ((t.IsArray && IsReference(t.GetElementType())) ||
					(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && IsReference(t.GetGenericArguments()[0])))
				{
					int count;
					if (!listCounts.TryGetValue(c.GetType().Name + "." + f.Name, out count))
					{
						continue;
					}
					Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
					var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
					for (int i = 0; i < count; i++)
					{
						list.Add(Make(item, f.Name + i, c.transform, depth, true));
					}
					if (t.IsArray)
					{
						Array array = Array.CreateInstance(item, count);
						list.CopyTo(array, 0);
						f.SetValue(c, array);
					}
					else
					{
						f.SetValue(c, list);
					}
				}
			}
			filling.Remove(c);
		}

		object Make(Type t, string name, Transform parent, int depth, bool listItem)
		{
			if (t == typeof(GameObject) || t == typeof(Transform))
			{
				var child = new GameObject(name) { layer = parent.gameObject.layer };
				child.transform.SetParent(parent, false);
				return t == typeof(Transform) ? (object)child.transform : child;
			}
			// The scene's own single objects (controller, windows, machine ...) are shared by type.
			Component shared = sceneObjects.FirstOrDefault(s => t.IsInstanceOfType(s));
			if (shared != null)
			{
				return shared;
			}
			// A reference back to an object that holds this one points at that object.
			Component holder = filling.Take(filling.Count - 1).LastOrDefault(h => h.GetType() == t);
			if (holder != null)
			{
				return holder;
			}
			// A scene holds one of each of the game's own parts (a window, a menu, a page) wherever it is referenced.
			bool single = !listItem && IsGamePart(t);
			Component made;
			if (single && created.TryGetValue(t, out made))
			{
				return made;
			}
			if (t.IsAbstract || depth >= MaxDepth)
			{
				return null;
			}
			// A prefab's parts are on its layer.
			var go = new GameObject(name) { layer = parent.gameObject.layer };
			go.transform.SetParent(parent, false);
			Component c = go.AddComponent(t);
			if (single)
			{
				created[t] = c;
			}
			AddCompanions(c);
			foreach (Component part in go.GetComponents<Component>())
			{
				Fill(part, depth + 1);
			}
			return c;
		}

		static bool IsGamePart(Type t)
		{
			for (Type b = t.BaseType; b != null; b = b.BaseType)
			{
				if (b.Name == "MonoBehaviourGM")
				{
					return t.Name != "Window";
				}
			}
			return false;
		}

		static bool IsAsset(Type t)
		{
			return t == typeof(Material) || t == typeof(Texture2D) || t == typeof(Texture) || t == typeof(AudioClip);
		}

		static bool IsReference(Type t)
		{
			return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && t != typeof(Component));
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)))
					{
						yield return f;
					}
				}
			}
		}
	}
}
