// Stand-in for Prime31's Facebook plug-in: signs in the user named in the setting
// TELRELOR_FACEBOOK_USER (unset: "Player"; set but empty: sign-in fails), serves a blank picture,
// and shares nowhere. No network.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class P31Error
	{
		public string message { get; private set; }

		public P31Error(string message)
		{
			this.message = message;
		}

		public override string ToString()
		{
			return message;
		}
	}

	public class FacebookMeResult
	{
		public class Location
		{
			public string name;
		}

		public string id;
		public string name;
		public string gender;
		public Location location;
	}

	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<P31Error> gameDialogFailedEvent;
		public static event Action<string> shareDialogSucceededEvent;
		public static event Action<P31Error> shareDialogFailedEvent;

		internal static void RaiseSessionOpened()
		{
			if (sessionOpenedEvent != null)
			{
				sessionOpenedEvent();
			}
		}

		internal static void RaiseLoginFailed(P31Error error)
		{
			if (loginFailedEvent != null)
			{
				loginFailedEvent(error);
			}
		}

		internal static void RaiseShareDialogSucceeded(string postId)
		{
			if (shareDialogSucceededEvent != null)
			{
				shareDialogSucceededEvent(postId);
			}
		}
	}

	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();

		internal string userName;
		internal string userId;

		public bool SignedIn
		{
			get { return userName != null; }
		}

		/// Signs in the user named in TELRELOR_FACEBOOK_USER; the id is made from the name on this machine.
		internal P31Error SignIn()
		{
			string name = Environment.GetEnvironmentVariable("TELRELOR_FACEBOOK_USER") ?? "Player";
			if (name.Length == 0)
			{
				return new P31Error("no Facebook user set");
			}
			uint hash = 2166136261;
			foreach (char c in name)
			{
				hash = (hash ^ c) * 16777619;
			}
			userName = name;
			userId = hash.ToString();
			return null;
		}

		public void getMe(Action<P31Error, FacebookMeResult> completionHandler)
		{
			if (!SignedIn)
			{
				completionHandler(new P31Error("not signed in"), null);
				return;
			}
			// Only id and name are filled here, with gender empty and location null; the plug-in
			// fills them from the Graph API's answer.
			completionHandler(null, new FacebookMeResult { id = userId, name = userName, gender = string.Empty });
		}

		/// Waits a frame and hands back a blank picture.
		public IEnumerator fetchImageAtUrl(string url, Action<Texture2D> completionHandler)
		{
			Debug.Log("[Facebook] picture " + url);
			yield return null;
			completionHandler(new Texture2D(60, 60));
		}

		public void checkSessionValidityOnServer(Action<bool> completionHandler)
		{
			completionHandler(SignedIn);
		}
	}

	public static class FacebookCombo
	{
		public static void init()
		{
			Debug.Log("[Facebook] init");
		}

		public static void login()
		{
			// Sign-in and its event happen at once, inside login; the plug-in opens the native
			// login and raises the event later, from its callback.
			P31Error error = Facebook.instance.SignIn();
			if (error != null)
			{
				Debug.Log("[Facebook] login failed: " + error);
				FacebookManager.RaiseLoginFailed(error);
				return;
			}
			Debug.Log("[Facebook] logged in: " + Facebook.instance.userName + " (" + Facebook.instance.userId + ")");
			FacebookManager.RaiseSessionOpened();
		}

		public static void logout()
		{
			Facebook.instance.userName = null;
			Facebook.instance.userId = null;
			Debug.Log("[Facebook] logged out");
		}

		public static bool isSessionValid()
		{
			return Facebook.instance.SignedIn;
		}

		public static void showFacebookShareDialog(Dictionary<string, object> parameters)
		{
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, object> pair in parameters)
			{
				pairs.Add(pair.Key + "=" + pair.Value);
			}
			Debug.Log("[Facebook] share: " + string.Join(", ", pairs));
			// Success comes at once with a made-up post id; no dialog is shown.
			FacebookManager.RaiseShareDialogSucceeded(Guid.NewGuid().ToString("N"));
		}
	}
}
