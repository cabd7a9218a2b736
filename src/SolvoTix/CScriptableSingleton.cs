using UnityEngine;

namespace SolvoTix
{
	/// <summary>
	/// A settings asset loaded once from the Resources path named by [CAssetPath].
	/// </summary>
	public abstract class CScriptableSingleton<T> : ScriptableObject where T : CScriptableSingleton<T>
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					object[] attrs = typeof(T).GetCustomAttributes(typeof(CAssetPathAttribute), true);
					string path = attrs.Length > 0 ? ((CAssetPathAttribute)attrs[0]).Path : typeof(T).Name;
					instance = Resources.Load<T>(path);
				}
				return instance;
			}
		}
	}
}
