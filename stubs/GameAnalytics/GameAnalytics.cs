// Stand-in for the GameAnalytics SDK: records each design event it is given as a line, and
// prints it; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		/// The events logged so far, as printed.
		public static readonly List<string> Events = new List<string>();

		public static void NewDesignEvent(string eventName)
		{
			Record(eventName);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Record(eventName + " = " + eventValue);
		}

		private static void Record(string line)
		{
			Events.Add(line);
			Debug.Log("[GameAnalytics] " + line);
		}
	}
}
