/*
 * Connects the game to Facebook: it initialises the SDK once, opens login, logout and share
 * dialogs, and when a session opens it fetches the user's profile and picture. The session-opened
 * handler is subscribed only while the component is enabled. It copies the name and a prefixed id
 * into gm, saves, sends an analytics event, raises OnGetMe listeners, then hands a picture to
 * OnPicture, either the cached one or one fetched from the Graph picture URL. OnPicture keeps the
 * texture in memory, raises OnGetPicture listeners and writes a PNG that ProfilePicture reads back
 * lazily on a later run.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;
using SolvoTix;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.IO;

namespace TELRELOR
{
	public class FCB : MonoBehaviourGM
	{
		string userId;

		/// <summary>
		/// Sent as app_id in every share dialog built by DoShare.
		/// </summary>
		public string appID = "YOUR_FACEBOOK_APP_ID";
		public string appLink = "https://www.facebook.com/examplegamepage";

		/// <summary>
		/// Raised after the profile has been copied into gm; cleared in OnDestroy.
		/// </summary>
		private event Action OnGetMe;
		private event Action<Texture2D> OnGetPicture;
		/// <summary>
		/// Guards Init so the SDK init call runs once, even though Start and each public method
		/// call Init.
		/// </summary>
		bool inited = false;

		/// <summary>
		/// PNG written by OnPicture and read by ProfilePicture; it outlives the session until
		/// SetToDefault or a failed load deletes it.
		/// </summary>
		private string profileImageFile
		{
			get{
				return Path.Combine (Application.persistentDataPath, "profileImage.png");
			}
		}

		Texture2D picture;

		/// <summary>
		/// Returns the in-memory texture if set, otherwise tries the saved file; with no file or a
		/// failed load it returns null.
		/// </summary>
		public Texture2D ProfilePicture
		{
			get{
				if (picture != null)
					return picture;
				else
				{
					if(File.Exists(profileImageFile))
					{
						try
						{
							byte[] data;
							// The 60x60 size is only a starting value; LoadImage replaces it with
							// the image's own dimensions.
							Texture2D loaded = new Texture2D(60, 60, TextureFormat.RGB24, false);
							data = File.ReadAllBytes(profileImageFile);
							// A file that does not decode is deleted so later reads stop retrying
							// it.
							if (!loaded.LoadImage(data))
							{
								File.Delete(profileImageFile);
								return null;
							}
							picture = loaded;
							return picture;
						}
						catch(Exception)
						{
							// Read errors also delete the file, and control falls through to
							// return null.
							File.Delete(profileImageFile);
						}
					}
				}
				return null;
			}
		}

		void Start()
		{
			Init();
		}
		

		void SetToDefault()
		{
			picture = null;
			if(File.Exists(profileImageFile))
				File.Delete (profileImageFile);
		}

		#region monobehavior

		void OnEnable()
		{
			// Listen to all impoprtant events to handle errors and update state
			FacebookManager.sessionOpenedEvent += OnSessionOpenedEvent;
			FacebookManager.loginFailedEvent += OnLoginFailedEvent;
			FacebookManager.gameDialogFailedEvent += DialogFailedEvent;
			FacebookManager.shareDialogSucceededEvent += ShareDialogSucceededEvent;
			FacebookManager.shareDialogFailedEvent += ShareDialogFailedEvent;
		}


		void OnDisable()
		{
			// Remove all the event handlers
			FacebookManager.sessionOpenedEvent -= OnSessionOpenedEvent;
			FacebookManager.loginFailedEvent -= OnLoginFailedEvent;
			FacebookManager.gameDialogFailedEvent -= DialogFailedEvent;
			FacebookManager.shareDialogSucceededEvent -= ShareDialogSucceededEvent;
			FacebookManager.shareDialogFailedEvent -= ShareDialogFailedEvent;
		}


		void OnSessionOpenedEvent()
		{
			// Errors and empty results end the callback silently, so neither the listeners nor the
			// picture fetch run.
			Facebook.instance.getMe( ( error, result ) =>
			                        {
				if( error != null )
				{
					return;
				}
				
				if( result == null )
					return;
				
				userId = result.id;
				
				gm.PlayerName = result.name;
				// The Facebook id gets an f_ prefix, e.g. id 123 becomes f_123.
				gm.UserId = "f_"+result.id;
				Storage.Save();
				// Location may be absent, so an empty string is sent in its place.
				string location = result.location == null ? string.Empty : result.location.name;
				gm.GameAnalyticsDNA( "socialConnect", new object[]{"socialPlatform", "FACEBOOK", "fbUserGender", result.gender, "fbUserLocation", location});
				if( OnGetMe != null )
					OnGetMe();
				// A cached picture skips the download and goes straight to OnPicture, which raises
				// the picture listeners again.
				if (picture)
				{
					OnPicture(picture);
				}
				else
				{
					string url = "http://graph.facebook.com/" + userId + "/picture?type=normal&height=60&width=60";
					StartCoroutine( Facebook.instance.fetchImageAtUrl( url, OnPicture ) );
				}
			});
		}

		void OnPicture(Texture2D tex)
		{
			// A null texture from a failed fetch is ignored, leaving any earlier picture in place.
			if (tex == null) 
				return;
			picture = tex;
			if(OnGetPicture != null)
				OnGetPicture(tex);
			// Listeners run before the write, and write errors are swallowed, so the picture stays
			// in memory even when the file is not saved.
			try
			{
				byte[] bytes = tex.EncodeToPNG();
				File.WriteAllBytes(profileImageFile, bytes);
			}
			catch(Exception)
			{
			}
		}
		
		void OnLoginFailedEvent( P31Error error )
		{
			SetToDefault();
		}
		#endregion
		#region

		public void RegisterOnGetMe(Action OnMe)
		{
			OnGetMe += OnMe;
		}
		public void UnRegisterOnGetMe(Action OnMe)
		{
			OnGetMe -= OnMe;		
		}

		public void RegisterOnGetPicture(Action<Texture2D> OnGetPict)
		{
			OnGetPicture += OnGetPict;			
		}
		public void UnRegisterOnGetPicture(Action<Texture2D> OnGetPict)
		{
			OnGetPicture -= OnGetPict;		
		}
		#endregion
		// these callbacks are used by every type of dialog as a sort of catch all
		void DialogCompletedWithUrlEvent( string url )
		{
			// we wont have a url for failed or cancelled dialogs
			if( string.IsNullOrEmpty( url ) )
				return;
		}
		
		void DialogFailedEvent( P31Error error )
		{
		}
		
		void ShareDialogSucceededEvent( string postId )
		{
		}
		
		void ShareDialogFailedEvent( P31Error error )
		{
		}

		void Init()
		{
			if(inited)
				return;
			inited = true;
			FacebookCombo.init();
		}

		#region interface
		public void Login()
		{
			// Init is repeated so this works even if called before Start has run.
			Init();
			FacebookCombo.login();
		}

		public void Logout()
		{
			Init();
			// The local picture and its file are cleared before the SDK logout.
			SetToDefault();
			FacebookCombo.logout();
		}

		public void IsLoggedIn(Action<bool> OnCheckDone)
		{
			Init();
			// The answer arrives later through OnCheckDone, unlike IsSessionValid which answers at
			// once.
			Facebook.instance.checkSessionValidityOnServer(OnCheckDone);
		}

		public bool IsSessionValid()
		{
			Init();
			return FacebookCombo.isSessionValid();
		}

		public void Like()
		{
			Application.OpenURL (appLink);
		}

		public void Share()
		{
			DoShare ("Royal Slots Journey", "Let's play Royal Slots Journey with me and beat me!");
		}

		public void DoShare (string name, string desc, string wantedLink = null)
		{
			// Without a link argument, a URL looked up in gm.urls is shared.
			string link = wantedLink == null ? gm.urls.Get ("stonehenge_royal") : wantedLink;
			var shareParams = new Dictionary<string,object>() {
				{ "app_id", appID },				
				{ "link", link},
				{ "name", name},
				{ "caption", "available on the App Store and Google Play"},
				{ "description", desc},
			};
			FacebookCombo.showFacebookShareDialog(shareParams);
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			// Subscriber lists and the texture are released along with the component.
			OnGetMe = null;
			OnGetPicture = null;
			picture = null;
		}
		#endregion
	}

	public class FacebookEventListener : UnityEngine.MonoBehaviour
	{
	}
}
