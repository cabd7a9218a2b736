/*
 * Runs a tournament button that offers one rewarded video per tournament in exchange for a free
 * bonus game. Update polls every 20th frame. It switches the button on once the waiting time has
 * passed and AdManager has a video loaded. It switches it off when the offer is used up, a machine
 * bonus game runs, or 60 seconds or fewer remain. AdManager's rewarded-video events, filtered by
 * the freeBonusGameButton source, decide whether the bonus game starts. Per-tournament state goes
 * to Storage as a pipe-separated record plus a list of record keys, and Awake reads it back.
 */
using UnityEngine;
using System;
using TELRELOR;
using DG.Tweening;
using Libs;

namespace TELRELOR {
	public class RewardedVideoAdBonusGame : MonoBehaviour {	

		public TournamentGame 		tournamentGame;

		[Space (10)]
		public tk2dSlicedSprite 	buttonSprite;
		public tk2dSprite 			imageSprite;
		public tk2dTextMesh			textMesh;

		[Space (10)]
		public tk2dUIItem 			buttonBonusGame;
		public Highlight 			highlight;
		
		[Space (10)]
		public Machine 				machine;

		/// <summary>
		/// Accumulated in Update, plus time spent paused; compared with waitingBeforeAd.
		/// </summary>
		private float 				timer;
		private float 				waitingBeforeAd;
		/// <summary>
		/// Makes SetWaitingTimeForBonusGame compute the wait only once.
		/// </summary>
		private bool 				gotRemainingSeconds;
		private int 				numberOfShowedAds;
		
		private bool 				bonusAdWasEnabled;
		/// <summary>
		/// Once true, the offer is used up for this tournament; it is saved and restored with the
		/// record.
		/// </summary>
		private bool 				videoSeen;

		public bool machineBonusGame;
		public bool enabledBeforeMachineBG;


		public bool Enabled { get { return buttonBonusGame.enabled; } }



		void Awake() {
			Assert.IsAssigned(machine);						
			Assert.IsAssigned(tournamentGame);						

			Assert.IsAssigned(buttonSprite);
			Assert.IsAssigned(imageSprite);
			Assert.IsAssigned(textMesh);
			Assert.IsAssigned(buttonBonusGame);
			Assert.IsAssigned(highlight);

			// A stored record for the current tournament restores its state: field 3 is videoSeen,
			// 4 the ad count, 5 whether the button was on. An unused offer that was on is switched
			// on again if a video is ready, and the early return skips the final deactivate.
			if ( Storage.HasKey("tournamentIdsHolderForAds") && ContainTournamentId() && Storage.HasKey(GameManagerStatics.tournamentId + "*RewAdVid") ) {
				string[] rewardedData = Storage.GetString(GameManagerStatics.tournamentId + "*RewAdVid",string.Empty).Split(new char[]{'|'});
				videoSeen = Boolean.Parse(rewardedData[3]);
				SetNumberOfShowedAds(int.Parse(rewardedData[4]));

				if ( !videoSeen ) {				
					bonusAdWasEnabled = Boolean.Parse(rewardedData[5]);

					if ( bonusAdWasEnabled && AdManager.Instance.IsRewardedVideoAvailable() ) {
						WannaActivate();
					}
					return;
				}			
			}

			if (GameManagerStatics.tutorialGame) {
				videoSeen = true;
			}

			WannaDeactivate();
		}		

		void Update () {
			if (GameManagerStatics.tutorialGame) { return;}

			timer += Time.deltaTime;

			// Time still accumulates every frame, but the checks run only every 20th frame, and
			// activation only on frames that are also multiples of 60.
			if (Time.frameCount % 20 != 0) { return;}

			// In the last minute the button is forced off and stays off.
			if(tournamentGame.RemainingSeconds <= 60) {
				if (buttonBonusGame.enabled) {
					WannaDeactivate();
					machine.needChipsBubble.WannaHide();
				}
				return;
			}
					
			SetWaitingTimeForBonusGame();

			if (!gotRemainingSeconds) { return; }

			if( !videoSeen && timer >= waitingBeforeAd && !machineBonusGame) {
				if ( Time.frameCount % 60 == 0 && AdManager.Instance.IsRewardedVideoAvailable() && !buttonBonusGame.enabled ) {
					bonusAdWasEnabled = true;
					WannaActivate();
				}
			} else {
				if (buttonBonusGame.enabled) {
					WannaDeactivate();
					machine.needChipsBubble.WannaHide();
				}
			}
		}

		/// <summary>
		/// Computed once. A restored button that was already offered waits 0. Otherwise the wait is
		/// the remaining time minus 90, held to 0..10 seconds: 95 left gives 5, 300 gives 10, 80
		/// gives 0.
		/// </summary>
		private void SetWaitingTimeForBonusGame() {
			if ( !gotRemainingSeconds ) {				

				if (bonusAdWasEnabled) {
					waitingBeforeAd = 0;			
				} else {
					waitingBeforeAd = Mathf.Clamp(tournamentGame.RemainingSeconds - 90f, 0f, 10f);
				}

				gotRemainingSeconds = true;
			}
		}

		private void OnEnable () {	
			buttonBonusGame.OnClick += ClickVideoAdBonusGame;
			AdManager.Instance.OnRewardVideoRewarded += OnRewardVideoRewarded;
			AdManager.Instance.OnRewardVideoFailed += OnRewardVideoFailed;
			AdManager.Instance.OnRewardVideoClosed += OnRewardVideoClosed;
		}

		private void OnDisable () {
			buttonBonusGame.OnClick -= ClickVideoAdBonusGame;

			// AdManager may already be gone during teardown, so only an existing instance is
			// unsubscribed.
			if ( !AdManager.IsNull ) {
				AdManager.Instance.OnRewardVideoRewarded -= OnRewardVideoRewarded;
				AdManager.Instance.OnRewardVideoFailed -= OnRewardVideoFailed;
				AdManager.Instance.OnRewardVideoClosed -= OnRewardVideoClosed;
			}			
		}

		/// <summary>
		/// The button is switched off before the video shows, so it cannot be pressed twice, and
		/// autospin is stopped.
		/// </summary>
		private void ClickVideoAdBonusGame() {	
			if (AdManager.Instance.IsRewardedVideoAvailable()) {
				WannaDeactivate();				
				machine.needChipsBubble.Hide(0.6f);
				machine.SetAutoSpin(false,false);
				AdManager.Instance.ShowRewardedVideo(AdManager.RewardedVideoSource.freeBonusGameButton);
			}			
		}

		/// <summary>
		/// Button State Methods 
		/// </summary>


		private void OnRewardVideoRewarded(AdManager.AdProvider provider, AdManager.RewardedVideoSource source) {
			// A reward from another source still switches the button off.
			if (source != AdManager.RewardedVideoSource.freeBonusGameButton) {WannaDeactivate(); return;}

			videoSeen = true;
			WannaDeactivate();

			machine.ShowBonusGameFromAd();
		}
		
		/// <summary>
		/// Closing without a reward also uses up the offer.
		/// </summary>
		private void OnRewardVideoClosed(AdManager.AdProvider provider, AdManager.RewardedVideoSource source) {			
			if (source != AdManager.RewardedVideoSource.freeBonusGameButton) { return;}

			videoSeen = true;
			WannaDeactivate();
		}

		private void OnRewardVideoFailed(AdManager.AdProvider provider, AdManager.RewardedVideoSource source) {					
			// Ignored once the offer is used; otherwise the button returns if over 60 seconds
			// remain and another video is loaded.
			if (source != AdManager.RewardedVideoSource.freeBonusGameButton || videoSeen) { return;}
			
			videoSeen = false;
			if( tournamentGame.RemainingSeconds > 60 && AdManager.Instance.IsRewardedVideoAvailable() ) {
				WannaActivate();
			}			
		}	
		
		private void PrepareButton(Color color, string buttonSprite, string imageSprite) {
			this.buttonSprite.color = color;
			this.buttonSprite.SetSprite(buttonSprite);

			this.imageSprite.color = color;
			this.imageSprite.SetSprite(imageSprite);

			textMesh.color = color;
		}

		/// <summary>
		/// Does nothing when the button is already off; otherwise it dims the button to half alpha,
		/// stops the pulse and resets the scale.
		/// </summary>
		public void WannaDeactivate() {

			if (!buttonBonusGame.enabled) { return;}

			buttonBonusGame.enabled = false;
			PrepareButton(new Color(1f, 1f, 1f, 0.5f),"Btn_D_L","VideoIcon02");
			highlight.StopEffect();
			
			transform.localScale = Vector3.one;
		}

		public void WannaActivate() {
			if(buttonBonusGame.enabled) { return; }

			buttonBonusGame.enabled = true;			
			PrepareButton(new Color(1f, 1f, 1f, 1f),"Btn_O_L","VideoIcon01");
			highlight.StartEffect(HighlightMode.pulse);
		}

		/// <summary>
		/// Machine Bonus GAME Methods
		/// </summary>
		
		public void SetStateBeforeMachineBonusGame() {
			enabledBeforeMachineBG = IsButtonEnabled();
		}

		public bool IsButtonEnabled() {
			return buttonBonusGame.enabled;
		}

		/// <summary>
		/// Number of ads showed by user in a tournament
		/// </summary>
		/// <returns></returns>
		public int GetNumberOfShowedAds() {
			return numberOfShowedAds;
		}

		private void SetNumberOfShowedAds(int value) {
			numberOfShowedAds = value;
		}

		public void IncreaseAdsNumber() {
			numberOfShowedAds ++;
		}

		#region DATA_SAVING
		/// <summary>
		/// Data Saving
		/// </summary>

		private void OnApplicationPause (bool pause) {
			// On pause the record is saved. On resume, the time since its saved timestamp (field
			// 1) is added to timer, so the wait continues across the pause.
			if (pause) {
				SaveDataRewarded();
			} else {
				if ( Storage.HasKey(GameManagerStatics.tournamentId + "*RewAdVid") ) {				
					string[] rewardedData = Storage.GetString(GameManagerStatics.tournamentId + "*RewAdVid",string.Empty).Split(new char[]{'|'});
					float numberOfSecondsGoneBy = (int)(Utils.Now() - Convert.ToDateTime(rewardedData[1])).TotalSeconds;
					timer += numberOfSecondsGoneBy;
				}
			}
		}

		// Leaving the game scene keeps the record too, so the tournament's video stays used up.
		private void OnDestroy () {
			SaveDataRewarded();
		}

		/// <summary>
		/// Skipped while dailyBonusLoadBonusGame is set. Old records are pruned first, and the
		/// current key is added to the list once. The record is then written as 1|now|remaining
		/// seconds|videoSeen|ad count|bonusAdWasEnabled.
		/// </summary>
		public void SaveDataRewarded() {
			if(!GameManagerStatics.dailyBonusLoadBonusGame) {
				RemoveDataRewarded();
				if( !Storage.HasKey("tournamentIdsHolderForAds") ) {
					Storage.SetString("tournamentIdsHolderForAds", "|" + GameManagerStatics.tournamentId + "*RewAdVid");
				} else if (!ContainTournamentId()) {
					string tournamentIds = Storage.GetString("tournamentIdsHolderForAds",string.Empty);
					tournamentIds = tournamentIds + "|" + GameManagerStatics.tournamentId + "*RewAdVid";
					Storage.SetString("tournamentIdsHolderForAds", tournamentIds);
				}			

				string dataRewardedAd = "1" + "|" + Utils.Now() + "|" +
										tournamentGame.RemainingSeconds + "|" +
										videoSeen + "|" +
										GetNumberOfShowedAds() + "|" +
										bonusAdWasEnabled;

				Storage.SetString(GameManagerStatics.tournamentId + "*RewAdVid",dataRewardedAd);
			}
		}

		/// <summary>
		/// Looks for an exact match of the current tournament's record key in the pipe-separated
		/// list.
		/// </summary>
		private bool ContainTournamentId() {			
			string[] tournamentIds = Storage.GetString("tournamentIdsHolderForAds",string.Empty).Split(new char[]{'|'});			
			foreach (string tournament in tournamentIds) {
				if ( string.Equals(tournament, GameManagerStatics.tournamentId + "*RewAdVid") ) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Deletes each listed record once more time has passed than its saved remaining seconds
		/// plus 10; a record saved with 300 seconds left goes after 311 seconds. It then rewrites
		/// the list with only the keys that still exist.
		/// </summary>
		private void RemoveDataRewarded() {
			if ( Storage.HasKey("tournamentIdsHolderForAds") ) {
				string[] tournamentIds = Storage.GetString("tournamentIdsHolderForAds",string.Empty).Split(new char[]{'|'});
				for (int i = 0; i < tournamentIds.Length; i++) {
					if ( Storage.HasKey(tournamentIds[i]) ) {
						string[] tournamentIdData = Storage.GetString(tournamentIds[i],string.Empty).Split(new char[]{'|'});
						int numberOfSecondsGoneBy = (int)(Utils.Now() - Convert.ToDateTime(tournamentIdData[1])).TotalSeconds;
						if ( numberOfSecondsGoneBy > (int.Parse(tournamentIdData[2]) + 10) ) {
							Storage.DeleteKey(tournamentIds[i]);
						}
					}
				}

				string newTournamentIds = string.Empty;

				for (int i = 0; i < tournamentIds.Length; i++) {
					if ( Storage.HasKey(tournamentIds[i]) ) {
						newTournamentIds = newTournamentIds + "|" + tournamentIds[i];
					}
				}

				Storage.SetString("tournamentIdsHolderForAds", newTournamentIds);

			}
		}

		#endregion DATA_SAVING
	}
}
