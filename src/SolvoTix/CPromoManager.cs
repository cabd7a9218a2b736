/*
 * Runs a cross-sell offer. RefreshInfo downloads promoUrl and hands the text to the parser
 * supplied through SetResponseParser; both must be set first or nothing happens. The first listed
 * app whose bundle id has no rewarded flag becomes promoApp. Its picture is then fetched, and
 * PromoAppInfo is published. SetAppInstalling saves that bundle id. AppInstallFinished reports it
 * while it is saved, and SetPlayerRewarded turns it into a permanent rewarded flag and clears the
 * offer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolvoTix
{
	/// <summary>
	/// Cross-sell promotion: reads the list of the studio's other apps from promoUrl, offers the
	/// first one with its picture, and remembers an install started from the offer until the
	/// player is rewarded for it.
	/// </summary>
	[CSingleton(true)]
	public class CPromoManager : CSingleton<CPromoManager>
	{
		/// <summary>
		/// Display form of the chosen app; Image is null when no picture was listed or its download
		/// failed.
		/// </summary>
		public class AppInfo
		{
			public string Name { get; private set; }
			public Texture2D Image { get; private set; }
			public string Url { get; private set; }

			public AppInfo(string name, Texture2D image, string url)
			{
				Name = name;
				Image = image;
				Url = url;
			}
		}

		public class Response
		{
			public interface Parser
			{
				Response ParseResponse(string response);
			}

			/// <summary>
			/// One entry as produced by the parser; bundleId is what the stored flags are keyed by.
			/// </summary>
			public class AppInfo
			{
				public string name, bundleId, url, urlMoreGames, image;

				public AppInfo(string name, string bundleId, string url, string urlMoreGames, string image)
				{
					this.name = name;
					this.bundleId = bundleId;
					this.url = url;
					this.urlMoreGames = urlMoreGames;
					this.image = image;
				}
			}

			public List<AppInfo> appInfos = new List<AppInfo>();
			public string settingsJson;
		}

		/// <summary>
		/// Empty: no promotion.
		/// </summary>
		public string promoUrl;

		private const string installingKey = "promoInstalling";
		/// <summary>
		/// Prefix for the per-app flag; the full key is this text followed by the app's bundleId.
		/// </summary>
		private const string rewardedKey = "promoRewarded_";

		private Response.Parser parser;
		private Response.AppInfo promoApp;

		public AppInfo PromoAppInfo { get; private set; }

		public void SetResponseParser(Response.Parser responseParser)
		{
			parser = responseParser;
		}

		public void RefreshInfo()
		{
			if (string.IsNullOrEmpty(promoUrl) || parser == null)
			{
				return;
			}
			StartCoroutine(Refresh());
		}

		private IEnumerator Refresh()
		{
			WWW www = new WWW(promoUrl);
			yield return www;
			// A failed download leaves PromoAppInfo as it was.
			if (!string.IsNullOrEmpty(www.error))
			{
				yield break;
			}
			Response response = parser.ParseResponse(www.text);
			if (response == null)
			{
				yield break;
			}
			// List order decides the offer: the first app not yet rewarded wins.
			foreach (Response.AppInfo app in response.appInfos)
			{
				if (!TELRELOR.Storage.GetBool(rewardedKey + app.bundleId))
				{
					promoApp = app;
					break;
				}
			}
			if (promoApp == null)
			{
				yield break;
			}
			Texture2D image = null;
			if (!string.IsNullOrEmpty(promoApp.image))
			{
				WWW imageWww = new WWW(promoApp.image);
				yield return imageWww;
				// A failed picture download still publishes the offer, only without an image.
				if (string.IsNullOrEmpty(imageWww.error))
				{
					image = imageWww.texture;
				}
			}
			PromoAppInfo = new AppInfo(promoApp.name, image, promoApp.url);
		}

		public void SetAppInstalling()
		{
			if (promoApp == null)
			{
				return;
			}
			// Saved at once so the pending install outlives the player leaving or closing the
			// game.
			TELRELOR.Storage.SetString(installingKey, promoApp.bundleId);
			TELRELOR.Storage.Save();
		}

		/// <summary>
		/// True after the player left for an offered install and came back, until rewarded.
		/// </summary>
		public bool AppInstallFinished()
		{
			return !string.IsNullOrEmpty(TELRELOR.Storage.GetString(installingKey, string.Empty));
		}

		public void SetPlayerRewarded()
		{
			// The flag is keyed by the bundle id saved by SetAppInstalling, so later refreshes
			// skip that app.
			TELRELOR.Storage.SetBool(rewardedKey + TELRELOR.Storage.GetString(installingKey, string.Empty), true);
			TELRELOR.Storage.DeleteKey(installingKey);
			TELRELOR.Storage.Save();
			PromoAppInfo = null;
		}
	}
}
