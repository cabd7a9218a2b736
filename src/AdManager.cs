/*
 * Loads and shows Google Mobile Ads interstitials and rewarded videos, decides when an
 * interstitial or a cross-sell promo may be offered, and reports rewarded-video outcomes to
 * listeners. InitAdManager must run once first: it backdates the last-ad time so the first ad is
 * not held back, and it starts loading both ad kinds. The SDK callbacks only raise flags. Update,
 * running each frame, turns those flags into events, raises either OnRewardVideoRewarded or
 * OnRewardVideoClosed when a video closes, and then requests the next video. Timing and frequency
 * thresholds are kept in Storage and overwritten from the server's user info.
 */
using UnityEngine;
using System;
using SolvoTix;
using Beebyte.Obfuscator;

namespace TELRELOR {
	[SkipRename]
	[CSingleton(true)]
	public class AdManager : CSingleton<AdManager> {

		/// <summary>
		/// Passed as the first argument of the rewarded-video events; this class itself only uses
		/// AdMob and GoogleRewardedVideo.
		/// </summary>
		public enum AdProvider {

			[SkipRename]
			AdMob,

			[SkipRename]
			Chartboost,

			[SkipRename]
			AdColony,

			[SkipRename]
			UnityAds,

			[SkipRename]
			StartApp,

			[SkipRename]
			GoogleRewardedVideo,

		}

		/// <summary>
		/// The member name becomes the analytics event action; VideoUser also adds "_user" to the
		/// impression label.
		/// </summary>
		private enum AdAction {

			[SkipRename]
			Interstitial,

			[SkipRename]
			Video,

			[SkipRename]
			VideoUser,

		}

		/// <summary>
		/// Tag given to ShowRewardedVideo and handed back in every rewarded-video event, so each
		/// listener can ignore videos it did not start.
		/// </summary>
		public enum RewardedVideoSource {

			none,
			freeCoinsItem,
			freeCoinsButton,
			freeBonusGameButton,
			rateUs,
			videoRewardBooster,
			rebuyButton,
			videoRewardShop,
		}

		public enum ShowAdType {
			none,
			interstitial,
			specialOffer,
			crossSellPromo,
		}

		/// <summary>
		/// Defaults to 180 seconds when nothing is stored; InitAdManager forces 30 in debug mode,
		/// and OnGetUserInfo replaces it with the server value.
		/// </summary>
		public float MinimalSecondsBetweenAds {
			get { return Storage.GetFloat("minimalSecondsBetweenAds", 180f); }
			set { Storage.SetFloat("minimalSecondsBetweenAds", value); }
		}

		/// <summary>
		/// Defaults to level 3; HasLevelToAd blocks ads below it, so with the default a player on
		/// level 2 gets no ad.
		/// </summary>
		public int AdsMinimalLevel {
			get { return Storage.GetInt("adsMinimalLevel", 3); }
			set { Storage.SetInt("adsMinimalLevel", value); }
		}

		/// <summary>
		/// Sets the cross-sell cadence: IsAdAvailable offers the promo when LastInterstitialCounter
		/// is a multiple of this value (default 13); zero or less turns the promo off.
		/// </summary>
		public int CrossSellPromoN {
			get { return Storage.GetInt("crossSellPromoN", 13); }
			set { Storage.SetInt("crossSellPromoN", value); }
		}

		public int UnityAdsN {
			get { return Storage.GetInt("unityAdsN", 4); }
			set { Storage.SetInt("unityAdsN", value); }
		}

		/// <summary>
		/// False when no GameManager exists. Otherwise it initializes the GameManager and is true
		/// only while globalStats.CREDITS_BUY_MONEY is below 20 (19 passes, 20 does not). It gates
		/// interstitial loading and the interstitial branch of IsAdAvailable.
		/// </summary>
		private bool AdsWanted {
			get {
				if (CSingleton<GameManager>.IsNull) {
					return false;
				}

				var gm = GameManager.Instance;
				gm.InitGameManager();

				bool result = true;
				result &= gm.globalStats.CREDITS_BUY_MONEY < 20;
				gm = null;
				return result;
			}
		}

		private bool HasLevelToAd {
			get {
				var gm = GameManager.Instance;
				gm.InitGameManager();

				bool result = gm.ActualLevel >= AdsMinimalLevel;
				gm = null;
				return result;
			}
		}

		public bool AdVisible { get; private set; }
		/// <summary>
		/// True from ShowRewardedVideo until the video closes, fails or rewards.
		/// </summary>
		public bool RewardVideoVisible { get; private set; }

		/// <summary>
		/// Holds the last source given to ShowRewardedVideo; Update reports it with every
		/// rewarded-video event, including load failures of later reloads.
		/// </summary>
		private AdManager.RewardedVideoSource rewardedVideoSource;

		/// <summary>
		/// Counts ShowAd calls that pass the time and online checks, whether or not an interstitial
		/// was loaded.
		/// </summary>
		private int LastAdCounter {
			get { return Storage.GetInt("lastAdCounter", 0); }
			set { Storage.SetInt("lastAdCounter", value); }
		}

		/// <summary>
		/// Advanced when an interstitial is shown, when a cross-sell promo is offered, and on each
		/// IsAdAvailable call that finds ads unwanted.
		/// </summary>
		private int LastInterstitialCounter {
			get { return Storage.GetInt("lastInterstitialCounter", 0); }
			set { Storage.SetInt("lastInterstitialCounter", value); }
		}

		public int StartAppN {
			get { return Storage.GetInt("startAppN", 3); }
			set { Storage.SetInt("startAppN", value); }
		}

		public event Action<AdProvider, RewardedVideoSource> OnRewardVideoFailed;
		public event Action<AdProvider, RewardedVideoSource> OnRewardVideoRewarded;
		public event Action<AdProvider, RewardedVideoSource> OnRewardVideoClosed;

		
		private GoogleMobileAds.Api.InterstitialAd interstitial;
		private GoogleMobileAds.Api.RewardBasedVideoAd rewardBasedVideo;		

		#region IManager implementation

		/// <summary>
		/// The internal failure handler is added here, before any outside listener, so a failed
		/// load clears RewardVideoVisible first.
		/// </summary>
		protected override void Init() {
			AdVisible = false;
			RewardVideoVisible = false;

			OnRewardVideoFailed += InternalOnVideoFailed;
		}

		#endregion

		private void OnEnable() {
			tcp = CSingleton<TCPConnection>.Instance;
			tcp.OnUserInfo += OnGetUserInfo;
		}

		private void OnDisable() {
			tcp.OnUserInfo -= OnGetUserInfo;
		}

		/// <summary>
		/// Null info is ignored; each value goes through an int cast before it is stored.
		/// </summary>
		private void OnGetUserInfo(XMLResultUserInfo ui) {
			if (ui == null) { return; }
			MinimalSecondsBetweenAds = (int)ui.MinimalSecondsBetweenAds;
			AdsMinimalLevel = (int)ui.AdsMinimalLevel;
			CrossSellPromoN = (int)ui.CrossSellPromoN;
		}

		#region Google rewarded video
		/// <summary>
		/// Keeps the rewarded-video handlers from being added again each time
		/// PrepareGoogleRewardedVideo runs.
		/// </summary>
		private bool rewardBasedEventHandlersSet;
		private DateTime lastAdTime;
		private TCPConnection tcp;
		private bool rewardedVideoStarted = false;
		private bool rewardedVideoFailed = false;
		private bool rewardedVideoRewarded = false;
		private bool rewardedVideoClosed = false;
		/// <summary>
		/// The rewarded flag stays set until the close arrives, so the close branch can choose
		/// between the rewarded and the closed event, and only one of them fires per video. A load
		/// failure schedules a new request 20 seconds later; a close requests the next video at
		/// once.
		/// </summary>
		private void Update() {
			if (rewardedVideoStarted) {
				rewardedVideoStarted = false;
				AnalyticsEvent(AdManager.AdProvider.GoogleRewardedVideo, AdManager.AdAction.VideoUser);
			}

			if (rewardedVideoFailed) {
				rewardedVideoFailed = false;

				if (OnRewardVideoFailed != null) {
					OnRewardVideoFailed(AdManager.AdProvider.GoogleRewardedVideo, rewardedVideoSource);
				}

				LeanTween.delayedCall(20f, PrepareGoogleRewardedVideo);
			}

			if (rewardedVideoRewarded) {
				InternalOnVideoRewarded(AdManager.AdProvider.GoogleRewardedVideo, rewardedVideoSource);
			}

			if (rewardedVideoClosed) {
				if (rewardedVideoRewarded) {
					if (OnRewardVideoRewarded != null) {
						OnRewardVideoRewarded(AdManager.AdProvider.GoogleRewardedVideo, rewardedVideoSource);
					}
				} else {
					if (OnRewardVideoClosed != null) {
						OnRewardVideoClosed(AdManager.AdProvider.GoogleRewardedVideo, rewardedVideoSource);
					}
				}

				rewardedVideoRewarded = false;
				rewardedVideoClosed = false;

				InternalOnVideoClosed(AdManager.AdProvider.GoogleRewardedVideo, rewardedVideoSource);

				PrepareGoogleRewardedVideo();
			}
		}
		#endregion

		#region Start App ADS

		private bool inited = false;
		public void InitAdManager() {						
			if (inited) { return; }
			inited = true;

			if (ConfigDebug.Instance.debugMode) {
				MinimalSecondsBetweenAds = 30;
			}
			
			// Backdating by the full interval makes IsTimeToShowAd true straight away; with 180
			// seconds, the last ad counts as three minutes ago.
			lastAdTime = DateTime.Now.AddSeconds(-MinimalSecondsBetweenAds);

			PrepareAdMob();
			PrepareGoogleRewardedVideo();
		}

		/// <summary>
		/// Reports one impression to three sinks. The Utils helper gets the provider name (plus
		/// "_user") and the scene label. GoogleAnalyticsV3 gets category "Category_" plus the
		/// provider, the AdAction name as action and the current level as label.
		/// GameManager.GameAnalyticsDNA gets the third report.
		/// </summary>
		private void AnalyticsEvent(AdManager.AdProvider provider, AdManager.AdAction action) {
			var sceneName = Utils.GoogleAnalyticsGetSceneLabel();
			var label = provider.ToString();
			if (action == AdAction.VideoUser) {
				label += "_user";
			}
			Utils.GoogleAnalyticsEvent("adImpression", label, sceneName, 1);

			var evt = new EventHitBuilder()
			.SetEventCategory("Category_" + provider.ToString())
			.SetEventAction(action.ToString())
			.SetEventLabel(CSingleton<GameManager>.Instance.ActualLevel.ToString())
			.SetCustomMetric(1, "1");

			GoogleAnalyticsV3.instance.LogEvent(evt);

			CSingleton<GameManager>.Instance.GameAnalyticsDNA("adImpression", true, "source", action, "UILocation", Utils.GoogleAnalyticsGetSceneLabel());
		}

		#region AdMob
		/// <summary>
		/// Skipped when ads are unwanted, so interstitial stays null and ShowAd and IsAdAvailable
		/// find nothing to show.
		/// </summary>
		private void PrepareAdMob() {
			if (!AdsWanted) { return; }

			interstitial = new GoogleMobileAds.Api.InterstitialAd("YOUR_INTERSTITIAL_AD_UNIT_ID");
			// Create an empty ad request.
			GoogleMobileAds.Api.AdRequest.Builder builder = new GoogleMobileAds.Api.AdRequest.Builder();
			GoogleMobileAds.Api.AdRequest request = builder.Build();
			interstitial.LoadAd (request);

			interstitial.OnAdOpening += OnAdOpened;
			interstitial.OnAdClosed += OnAdClosed;
		}

		/// <summary>
		/// Reuses the SDK's shared rewarded-video instance and sends a new load request on every
		/// call. It runs from InitAdManager, 20 seconds after a failed load, and after every close.
		/// </summary>
		private void PrepareGoogleRewardedVideo() {
			if (rewardBasedVideo == null) {
				rewardBasedVideo = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;
			}

			if (!rewardBasedEventHandlersSet) {
				rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;

				rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
				rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
				rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

				rewardBasedEventHandlersSet = true;
			}
			
			Debug.Log("#### request rewarded video");
			string adUnitId = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";
			GoogleMobileAds.Api.AdRequest.Builder builder = new GoogleMobileAds.Api.AdRequest.Builder();
			GoogleMobileAds.Api.AdRequest request = builder.Build();
			rewardBasedVideo.LoadAd(request, adUnitId);
		}

		private void HandleRewardBasedVideoStarted(object sender, EventArgs e) {
			rewardedVideoStarted = true;
		}

		private void HandleRewardBasedVideoFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs e) {
			rewardedVideoFailed = true;
		}

		private void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward e) {
			rewardedVideoRewarded = true;
		}

		private void HandleRewardBasedVideoClosed(object sender, EventArgs e) {
			rewardedVideoClosed = true;
			RewardVideoVisible = false;
		}

		void OnAdOpened(object sender, System.EventArgs args)
		{
			AnalyticsEvent(AdManager.AdProvider.AdMob, AdManager.AdAction.Interstitial);
		}

		/// <summary>
		/// Detaches from the closed interstitial, destroys it and loads a fresh one if ads are
		/// still wanted.
		/// </summary>
		void OnAdClosed(object sender, System.EventArgs args)
		{
			AdVisible = false;

			interstitial.OnAdOpening -= OnAdOpened;		
			interstitial.OnAdClosed -= OnAdClosed;		
			interstitial.Destroy();
			interstitial = null;
			PrepareAdMob();						
		}
		#endregion

		/// <summary>
		/// Checks run in this order: level, elapsed time, loading screen, visible ad, the
		/// cross-sell cadence, then interstitial readiness. Calling it changes state. Take
		/// CrossSellPromoN 13, counter 26 and a known promo app: it returns crossSellPromo and
		/// moves the counter to 27. During a tournament it instead sets showCrossSellPromo, so the
		/// first later call outside a tournament offers the promo whatever the counter is.
		/// </summary>
		public ShowAdType IsAdAvailable() {
			if (!HasLevelToAd) { return ShowAdType.none; }
			if (!IsTimeToShowAd()) { return ShowAdType.none; }
			if (LoadingController.LoadingVisible) { return ShowAdType.none; }
			if (AdVisible) { return ShowAdType.none; }

			if( LastInterstitialCounter>0 && CrossSellPromoN > 0 ) {				
				if( showCrossSellPromo || LastInterstitialCounter % CrossSellPromoN == 0 ) {					
					if (CPromoManager.Instance.PromoAppInfo != null) {						
						if (!String.IsNullOrEmpty(GameManagerStatics.tournamentId) ) {
							showCrossSellPromo = true;							
						} else {														
							LastInterstitialCounter++;
							showCrossSellPromo = false;
							return ShowAdType.crossSellPromo;
						}						
					}					
				}
			}			
			// Each call that gets here without wanted ads still advances the counter, which keeps
			// the promo cadence going.
			if (!AdsWanted) {
				LastInterstitialCounter++;
				return ShowAdType.none;
			}

			if (interstitial != null && interstitial.IsLoaded()) {
				return ShowAdType.interstitial;
			}
			return ShowAdType.none;
		}

		private bool IsTimeToShowAd() {
			TimeSpan ts = DateTime.Now.Subtract( lastAdTime );
			return ts.TotalSeconds >= MinimalSecondsBetweenAds;
		}

		/// <summary>
		/// Set while a due cross-sell promo waits for the player to leave a tournament; cleared
		/// when the promo is offered.
		/// </summary>
		private bool showCrossSellPromo = false;
		/// <summary>
		/// Does not repeat the level or AdsWanted checks of IsAdAvailable. Only a shown
		/// interstitial resets the timer and sets AdVisible until OnAdClosed.
		/// </summary>
		public bool ShowAd() {
			if (!IsTimeToShowAd()) {
				return false;
			}							

			if (Utils.IsOffline(string.Empty)) {					
				return false;
			}

			LastAdCounter++;
			Storage.Save();

			if (ConfigDebug.Instance.debugMode) {
				Debug.Log("#### intersitial: " + interstitial);
				Debug.Log("#### intersitial loaded: " + (interstitial != null && interstitial.IsLoaded()));
			}

			if (interstitial != null && interstitial.IsLoaded()) {				
				AdVisible = true;
				lastAdTime = DateTime.Now;
				LastInterstitialCounter++;
				Storage.Save();				
				interstitial.Show();
				return true;
			}
			
			return false;
		}

		public bool IsRewardedVideoAvailable() {
			if (!inited) { return false; }
			if (rewardBasedVideo == null) { return false; }			
			return rewardBasedVideo.IsLoaded();
		}

		/// <summary>
		/// Needs InitAdManager to have run, since rewardBasedVideo is assigned there. The source is
		/// recorded even when no video is loaded and false is returned.
		/// </summary>
		public bool ShowRewardedVideo(RewardedVideoSource source) {
			bool result = false;			
			rewardedVideoSource = source;
			if (rewardBasedVideo.IsLoaded()) {
				rewardBasedVideo.Show();
				RewardVideoVisible = true;
				result = true;
			}
			return result;
		}

		private void InternalOnVideoFailed(AdManager.AdProvider provider, AdManager.RewardedVideoSource source) {
			RewardVideoVisible = false;			
		}

		private void InternalOnVideoRewarded(AdManager.AdProvider provider, AdManager.RewardedVideoSource source) {
			RewardVideoVisible = false;				
		}

		private void InternalOnVideoClosed(AdManager.AdProvider provider, AdManager.RewardedVideoSource source) {						
			RewardVideoVisible = false;					
		}

		/// <summary>
		/// Releases the interstitial, clears every outside subscriber of the three events and
		/// detaches the SDK handlers.
		/// </summary>
		protected override void OnDestroy() {
			base.OnDestroy();

			if (interstitial != null) {
				interstitial.Destroy();
				interstitial = null;
			}

			OnRewardVideoFailed -= InternalOnVideoFailed;
			OnRewardVideoFailed = null;
			OnRewardVideoRewarded = null;
			OnRewardVideoClosed = null;

			if (rewardBasedVideo != null) {
				rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
				rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
				rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
				rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
			}
			rewardBasedVideo = null;
		}
		#endregion

		private enum UnityAdsVideo {
			video,
			rewardedVideo
		}
	}
}
