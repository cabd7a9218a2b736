using System;
using UnityEngine;

namespace SolvoTix
{
	/// <summary>
	/// One instance per type, made on first use as a new GameObject named after the type. With
	/// [CSingleton(true)] it is kept across scene loads.
	/// </summary>
	public abstract class CSingleton<T> : MonoBehaviour where T : CSingleton<T>
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = UnityEngine.Object.FindObjectOfType<T>();
					if (instance == null)
					{
						new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				return instance;
			}
		}

		public static bool IsNull
		{
			get { return instance == null; }
		}

		protected virtual void Awake()
		{
			if (instance != null && instance != this)
			{
				// A second copy, e.g. from reloading the scene that holds a kept singleton.
				Destroy(gameObject);
				return;
			}
			instance = (T)this;

			object[] attrs = typeof(T).GetCustomAttributes(typeof(CSingletonAttribute), true);
			if (attrs.Length > 0 && ((CSingletonAttribute)attrs[0]).DontDestroy)
			{
				DontDestroyOnLoad(gameObject);
			}

			Init();
		}

		protected virtual void Init()
		{
		}

		protected virtual void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
