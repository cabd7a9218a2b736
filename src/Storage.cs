/*
 * Wraps PlayerPrefs in static calls and adds bools stored as ints. Setters change values in
 * memory. Save writes them out, which is why callers follow important changes with Save.
 */
using UnityEngine;

namespace TELRELOR
{
	/// <summary>
	/// The game's saved values, kept in PlayerPrefs.
	/// </summary>
	public static class Storage
	{
		public static int GetInt(string key, int def = 0)
		{
			return PlayerPrefs.GetInt(key, def);
		}

		public static void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		public static float GetFloat(string key, float def = 0f)
		{
			return PlayerPrefs.GetFloat(key, def);
		}

		public static void SetFloat(string key, float value)
		{
			PlayerPrefs.SetFloat(key, value);
		}

		public static string GetString(string key, string def = "")
		{
			return PlayerPrefs.GetString(key, def);
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		/// <summary>
		/// Stored as the int 1 or 0.
		/// </summary>
		public static bool GetBool(string key, bool def = false)
		{
			// Any stored int other than 1 reads as false; e.g. a stored 2 gives false.
			return PlayerPrefs.GetInt(key, def ? 1 : 0) == 1;
		}

		public static void SetBool(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
		}

		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		public static void DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(key);
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}
	}
}
