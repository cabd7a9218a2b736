using System;
using System.Collections;
using UnityEngine;

namespace TELRELOR
{
	/// <summary>
	/// Fetches a player's picture and hands it with the user id to the callback; null when there
	/// is none.
	/// </summary>
	public class PlayerImageDownloader : MonoBehaviour
	{
		public IEnumerator FetchImageAtUrl(string url, string userId, Action<string, Texture2D> OnDone)
		{
			Texture2D picture = null;
			yield return StartCoroutine(Prime31.Facebook.instance.fetchImageAtUrl(url, tex => picture = tex));
			OnDone(userId, picture);
		}

		/// <summary>
		/// Players signed in with Google have no picture source here.
		/// </summary>
		public IEnumerator FetchGoogleImage(string userId, int size, Action<string, Texture2D> OnDone)
		{
			yield return null;
			OnDone(userId, null);
		}
	}
}
