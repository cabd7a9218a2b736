// Stand-in for the Google Mobile Ads plug-in: an ad loads at once, shows at once and raises its
// events on the next frame; no network, no real ads. A rewarded video fails to load while the
// setting TELRELOR_REWARDED_VIDEO is "fail".
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class Reward : EventArgs
	{
	}

	public class InterstitialAd
	{
		private readonly string adUnitId;
		private bool loaded;

		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			Debug.Log("[GoogleMobileAds] interstitial loaded: " + adUnitId);
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		/// Shows the ad; it opens and closes on the next frame. An interstitial shows once.
		public void Show()
		{
			if (!loaded)
			{
				return;
			}
			loaded = false;
			Debug.Log("[GoogleMobileAds] interstitial shown: " + adUnitId);
			AdEvents.NextFrame(() =>
			{
				if (OnAdOpening != null)
				{
					OnAdOpening(this, EventArgs.Empty);
				}
				if (OnAdClosed != null)
				{
					OnAdClosed(this, EventArgs.Empty);
				}
			});
		}

		public void Destroy()
		{
			loaded = false;
		}
	}

	public class RewardBasedVideoAd
	{
		private static RewardBasedVideoAd instance;
		private string adUnitId;
		private bool loaded;

		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		public static RewardBasedVideoAd Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new RewardBasedVideoAd();
				}
				return instance;
			}
		}

		public void LoadAd(AdRequest request, string adUnitId)
		{
			this.adUnitId = adUnitId;
			// With the setting TELRELOR_REWARDED_VIDEO=fail the load fails, on the next frame.
			if (Environment.GetEnvironmentVariable("TELRELOR_REWARDED_VIDEO") == "fail")
			{
				loaded = false;
				Debug.Log("[GoogleMobileAds] rewarded video failed to load: " + adUnitId);
				AdEvents.NextFrame(() =>
				{
					if (OnAdFailedToLoad != null)
					{
						OnAdFailedToLoad(this, new AdFailedToLoadEventArgs());
					}
				});
				return;
			}
			loaded = true;
			Debug.Log("[GoogleMobileAds] rewarded video loaded: " + adUnitId);
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		/// Shows the video; on the next frame it starts, rewards and closes. It must be loaded again after.
		public void Show()
		{
			if (!loaded)
			{
				return;
			}
			loaded = false;
			Debug.Log("[GoogleMobileAds] rewarded video shown: " + adUnitId);
			AdEvents.NextFrame(() =>
			{
				if (OnAdStarted != null)
				{
					OnAdStarted(this, EventArgs.Empty);
				}
				if (OnAdRewarded != null)
				{
					OnAdRewarded(this, new Reward());
				}
				if (OnAdClosed != null)
				{
					OnAdClosed(this, EventArgs.Empty);
				}
			});
		}
	}

	/// Raises queued ad events in the Update of a later frame than the one that queued them.
	internal class AdEvents : MonoBehaviour
	{
		private static AdEvents runner;
		private static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

		public static void NextFrame(Action action)
		{
			queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
			if (runner == null)
			{
				GameObject go = new GameObject("GoogleMobileAdsEvents");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<AdEvents>();
			}
		}

		private void Update()
		{
			List<KeyValuePair<int, Action>> due = queue.FindAll(e => e.Key < Time.frameCount);
			queue.RemoveAll(e => e.Key < Time.frameCount);
			foreach (KeyValuePair<int, Action> entry in due)
			{
				entry.Value();
			}
		}
	}
}
