using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using SolvoTix;

namespace TELRELOR
{
	public static class Utils
	{
		/// <summary>
		/// The scene that loads the others (LoaderScene).
		/// </summary>
		public const string LoaderSceneName = "loader";

		#region Numbers and texts
		/// <summary>
		/// Thousands grouped with commas: 1234567 gives "1,234,567".
		/// </summary>
		public static string GetNumber(long value)
		{
			return value.ToString("#,0", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// "+1,234" above zero, "-1,234" below, "0" for zero.
		/// </summary>
		public static string GetNumberWithSign(long value)
		{
			return value > 0 ? "+" + GetNumber(value) : GetNumber(value);
		}

		/// <summary>
		/// Values from limit up (either sign) are shortened with GetBigNumberText.
		/// </summary>
		public static string GetNumberOrBig(long value, long limit)
		{
			return Math.Abs(value) < limit ? GetNumber(value) : GetBigNumberText(value);
		}

		/// <summary>
		/// Shortens to K, M or B with at most one decimal, cut not rounded: 1500 gives "1.5K",
		/// 2000000 gives "2M"; below 1000 the number is shown whole.
		/// </summary>
		public static string GetBigNumberText(long value)
		{
			long abs = Math.Abs(value);
			string sign = value < 0 ? "-" : string.Empty;
			if (abs >= 1000000000L)
			{
				return sign + Shorten(abs, 1000000000L) + "B";
			}
			if (abs >= 1000000L)
			{
				return sign + Shorten(abs, 1000000L) + "M";
			}
			if (abs >= 1000L)
			{
				return sign + Shorten(abs, 1000L) + "K";
			}
			return GetNumber(value);
		}

		private static string Shorten(long abs, long unit)
		{
			long tenths = abs / (unit / 10);
			return tenths % 10 == 0 ? GetNumber(tenths / 10) : (tenths / 10.0).ToString("#,0.0", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The nearest multiple of step: 667 with step 50 gives 650.
		/// </summary>
		public static int RoundToNumber(int value, int step)
		{
			return (int)Math.Round(value / (double)step, MidpointRounding.AwayFromZero) * step;
		}

		public static string UppercaseFirst(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return s;
			}
			return char.ToUpper(s[0]) + s.Substring(1);
		}

		public static string JoinValues<T>(IEnumerable<T> values, string separator)
		{
			return string.Join(separator, values);
		}
		#endregion

		#region Math and time
		/// <summary>
		/// Angle in degrees.
		/// </summary>
		public static float Sin(float angle)
		{
			return Mathf.Sin(angle * Mathf.Deg2Rad);
		}

		/// <summary>
		/// Angle in degrees.
		/// </summary>
		public static float Cos(float angle)
		{
			return Mathf.Cos(angle * Mathf.Deg2Rad);
		}

		public static DateTime Now()
		{
			return DateTime.Now;
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC.
		/// </summary>
		public static double DateTimeToTimestamp(DateTime value)
		{
			return (value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC, as local time.
		/// </summary>
		public static DateTime TimeStampToDateTime(double timeStamp)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timeStamp).ToLocalTime();
		}
		#endregion

		#region Prefs
		public static bool GetBoolPref(string key, bool def)
		{
			return Storage.GetBool(key, def);
		}

		public static void SetBoolPref(string key, bool value)
		{
			Storage.SetBool(key, value);
			Storage.Save();
		}

		/// <summary>
		/// DateTime.MinValue when nothing is stored.
		/// </summary>
		public static DateTime GetDateTimePref(string key)
		{
			long binary;
			if (long.TryParse(Storage.GetString(key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out binary))
			{
				return DateTime.FromBinary(binary);
			}
			return DateTime.MinValue;
		}

		public static void SetDateTimePref(string key, DateTime value)
		{
			Storage.SetString(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
			Storage.Save();
		}
		#endregion

		#region Objects
		/// <summary>
		/// The component on the first object with the tag, or null.
		/// </summary>
		public static T GetComponentByObjectTag<T>(string tag) where T : Component
		{
			GameObject go = GameObject.FindGameObjectWithTag(tag);
			return go == null ? null : go.GetComponent<T>();
		}

		/// <summary>
		/// The component on the active object with the name, or null.
		/// </summary>
		public static T GetComponentFromObject<T>(string objectName) where T : Component
		{
			GameObject go = GameObject.Find(objectName);
			return go == null ? null : go.GetComponent<T>();
		}

		/// <summary>
		/// Runs act when it is an Action (LeanTween completion parameters).
		/// </summary>
		public static void CallAction(object act)
		{
			Action action = act as Action;
			if (action != null)
			{
				action();
			}
		}

		/// <summary>
		/// Sets the sprite and scale when the sprite's collection has that name.
		/// </summary>
		public static void SetSpriteIfExists(tk2dBaseSprite sprite, string spriteName, float scale)
		{
			if (sprite.GetSpriteIdByName(spriteName) < 0)
			{
				return;
			}
			sprite.SetSprite(spriteName);
			sprite.scale = new Vector3(scale, scale, 1f);
		}

		/// <summary>
		/// The machine camera's x: the game scene's objects are placed relative to it.
		/// </summary>
		public static float GetMachineCameraOffsetX()
		{
			return Camera.main == null ? 0f : Camera.main.transform.position.x;
		}

		/// <summary>
		/// Reads Resources/name (an XML data file).
		/// </summary>
		public static XDocument LoadConfigXML(string name)
		{
			TextAsset asset = Resources.Load<TextAsset>(name);
			return asset == null ? null : XDocument.Parse(asset.text);
		}

		/// <summary>
		/// Closes the curtain, then loads the loader scene, which loads level; the curtain opens
		/// when level is ready.
		/// </summary>
		public static void LoadTELRELORLevel(string level)
		{
			GameManagerStatics.sceneToLoad = level;
			CSingleton<LoadingController>.Instance.Show(true, null, () => SceneManager.LoadScene(LoaderSceneName));
		}

		/// <summary>
		/// True when the game server cannot be reached.
		/// </summary>
		public static bool IsOffline(string host)
		{
			return CSingleton<TCPConnection>.IsNull || !CSingleton<TCPConnection>.Instance.Connected();
		}

		/// <summary>
		/// Facebook players ("f_" ids) have a Facebook picture URL; others have none.
		/// </summary>
		public static string GetPlayerImageUrl(string userId, int size, out bool isFacebookImage)
		{
			isFacebookImage = userId.StartsWith("f_");
			if (!isFacebookImage)
			{
				return string.Empty;
			}
			return "http://graph.facebook.com/" + userId.Substring(2) + "/picture?type=normal&height=" + size + "&width=" + size;
		}

		public static void LogError(string message)
		{
			Debug.LogError(message);
		}
		#endregion

		#region Analytics
		public static void GoogleAnalyticsEvent(string category, string action, string label, long value = 0)
		{
			GoogleAnalyticsV3.instance.LogEvent(category, action, label, value);
		}

		/// <summary>
		/// "game" in a machine, else "levelSelect".
		/// </summary>
		public static string GoogleAnalyticsGetSceneLabel()
		{
			return GameManagerStatics.sceneMode.ToString();
		}

		public static void LogGAScreen(string screen)
		{
			GoogleAnalyticsV3.instance.LogScreen(screen);
		}
		#endregion
	}
}
