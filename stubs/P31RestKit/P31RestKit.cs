// Stand-in for Prime31's P31RestKit: only the dictionary extension that the game calls.
using System.Collections.Generic;

namespace P31RestKit
{
	public static class DictionaryExtensions
	{
		/// <summary>Adds each entry of the other dictionary; a key already there throws, as Add does.</summary>
		public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Dictionary<TKey, TValue> other)
		{
			foreach (KeyValuePair<TKey, TValue> pair in other)
			{
				dictionary.Add(pair.Key, pair.Value);
			}
		}
	}
}
