/*
 * Shows one tournament's machine card on the level select screen. Set copies a tournament's data
 * from an XMLResultTournamentInfo, draws the title, banner, counters and buy-in, and decides
 * whether the go button is enabled. A one-second coroutine counts remainingSeconds down on the
 * timer text and locks the button when time runs short or runs out, while Update re-checks the
 * lock and releases the button while the interior is dragged. If the machine's bundle is not
 * stored, the download panel stands in for the go button until BundleDownloader reports success.
 * Pressing go shows the loading screen, whose callback copies the tournament values into
 * GameManagerStatics and loads the game level.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using tk2d;
using CodeStage.AntiCheat.ObscuredTypes;
using SolvoTix;
using Libs;

namespace TELRELOR {

	public class LevelSelectMachine : MonoBehaviourGM {

		Windows					windows;
		Interier				interier;

		[Space (10)]
		public tk2dTextMesh		timerText;
		public tk2dTextMesh		titleText;

		[Space (10)]
		public tk2dSprite		machineSprite;

		[Space (10)]
		public tk2dTextMesh		playersText;
		public tk2dTextMesh		prizePoolText;
		public tk2dTextMesh		winningsText;
		public tk2dTextMesh		buyInText;

		[Space (10)]
		public Highlight		playersHighlight;
		public Highlight		prizePoolHighlight;
		public Highlight		winningsHighlight;

		[Space (10)]
		public ButtonClick		goButton;
		public TextMeshSizedWithShadow		goButtonText;
		public GameObject		goButtonLock;

		[Space (10)]
		public MachineDownloadInfo		downloadInfo;


		/// <summary>
		/// True when the machine has no bundle or its bundle is stored; WannaEnableButtonLock only
		/// shows the lock while this is true, so an undownloaded machine shows the download panel
		/// instead.
		/// </summary>
		bool					downloaded = false;
		/// <summary>
		/// Guards DoLoadMachine so a repeated callback from the loading controller does not load
		/// the level twice.
		/// </summary>
		bool					loadingMachine = false;

		LoadingController		loadingController;


		ObscuredString			tournamedId;
		ObscuredString			boosts;
		int						machineAssetNum = 0;

		/// <summary>
		/// Set zeroes buyIn when the tournament was already played, while buyInOriginal keeps the
		/// server value; DoLoadMachine passes both on.
		/// </summary>
		ObscuredInt				buyIn = 0;
		ObscuredInt				buyInOriginal = 0;
		ObscuredInt				maxBet = 0;

		/// <summary>
		/// Points the player already holds; used as starting chips instead of buyIn when
		/// alreadyPlayed.
		/// </summary>
		ObscuredInt				credits = 0;
		ObscuredBool			alreadyPlayed = false;
		ObscuredBool			forBeginner = false;

		bool					canPlay = false;

		/// <summary>
		/// Overwritten by each Set and decremented once per RefreshTime tick; it reaches -1 after
		/// 00:00 has been shown.
		/// </summary>
		int						remainingSeconds = 0;

		/// <summary>
		/// A paid entry needs at least this many seconds left; Set and RefreshTime both compare
		/// remainingSeconds against it.
		/// </summary>
		float					minimalSecondsToPlay = 60f;

		AlphaHelper				alphaHelper;
		tk2dCameraAnchor		anchor;


		/// <summary>
		/// Hidden Y offset of the anchor; Show tweens from here to 0 and HideAndDeactivate tweens
		/// back.
		/// </summary>
		float					downMachineY = -810f;

		bool					shown = false;

		/// <summary>
		/// Last values drawn for each counter; -1 makes the next Set redraw them and animate from
		/// 0.
		/// </summary>
		int						cachePlayers = -1;
		int						cacheDollars = -1;
		int						cacheWinnings = -1;

		/// <summary>
		/// Tournament whose countdown is running; a different id in Set restarts the timer.
		/// </summary>
		string					cacheTournamentId;

		BundleDownloader		bundleDownloader;

		MachineInfo				machineInfo;

		/// <summary>
		/// Kept so StopRefreshTime can stop the exact RefreshTime instance that was started.
		/// </summary>
		IEnumerator				timeCoroutine;

		/// <summary>
		/// Checks inspector references, fetches sibling components, puts the card at the hidden
		/// offset with the download panel hidden, and looks up the interior and windows objects by
		/// tag; either field stays null if no tagged object exists.
		/// </summary>
		void Awake () {
			Assert.IsAssigned (timerText);
			Assert.IsAssigned (titleText);
			Assert.IsAssigned (machineSprite);
			Assert.IsAssigned (playersText);
			Assert.IsAssigned (winningsText);
			Assert.IsAssigned (prizePoolText);
			Assert.IsAssigned (buyInText);
			Assert.IsAssigned (playersHighlight);
			Assert.IsAssigned (prizePoolHighlight);
			Assert.IsAssigned (winningsHighlight);
			Assert.IsAssigned (goButton);
			Assert.IsAssigned (goButtonText);
			Assert.IsAssigned (goButtonLock);

			alphaHelper = GetComponent<AlphaHelper> ();
			Assert.IsAssigned(alphaHelper);

			anchor = GetComponent<tk2dCameraAnchor> ();
			Assert.IsAssigned(anchor);

			Assert.IsAssigned(downloadInfo);
			downloadInfo.SetState(MachineDownloadInfo.DownloadState.downloaded);

			bundleDownloader = GetComponent<BundleDownloader> ();
			Assert.IsAssigned(bundleDownloader);

			anchor.SetOffsetY(downMachineY);

			if(GameObject.FindGameObjectWithTag("interier") != null){
				interier = GameObject.FindGameObjectWithTag("interier").GetComponent <Interier>();
			}
			
			if(GameObject.FindGameObjectWithTag("windows") != null){
				windows = GameObject.FindGameObjectWithTag("windows").GetComponent <Windows>();
			}
		}

		public void SetAnchorOffsetX(float value){
			anchor.SetOffsetX (value);
		}

		void Start () {
			loadingController = Utils.GetComponentByObjectTag<LoadingController> ("loading");
		}

		/// <summary>
		/// Handlers are attached here and removed in OnDisable, and the card returns to the hidden
		/// offset so the next Show animates in again.
		/// </summary>
		void OnEnable () {
			downloadInfo.downloadButton.OnClick += DownloadMachine;
			goButton.UIItem.OnClick += GoToMachine;
			anchor.SetOffsetY(downMachineY);
			shown = false;
		}

		/// <summary>
		/// Clearing the timer and caches means the first Set after re-enabling restarts the
		/// countdown and redraws every counter.
		/// </summary>
		void OnDisable () {
			downloadInfo.downloadButton.OnClick -= DownloadMachine;
			goButton.UIItem.OnClick -= GoToMachine;
			StopRefreshTime();
			InvalidateCache();
		}

		public tk2dSprite Get2DSprite () {
			return GetComponent<tk2dSprite> ();
		}


		public void StartRefreshTime () {
			timeCoroutine = RefreshTime();
			StartCoroutine (timeCoroutine);
		}

		public void StopRefreshTime () {
			if (timeCoroutine != null) {
				StopCoroutine (timeCoroutine);
				timeCoroutine = null;
			}
		}

		/// <summary>
		/// Leaves the card inert; the next Set for any tournament restarts the timer and animates
		/// every counter from 0.
		/// </summary>
		public void PrepareToHit () {
			StopRefreshTime ();
			InvalidateCache ();
			goButton.EnableButton (false);
		}

		void InvalidateCache () {
			cacheTournamentId = null;
			cachePlayers = -1;
			cacheDollars = -1;
			cacheWinnings = -1;
		}

		/// <summary>
		/// Safe to call repeatedly for the same tournament: the timer restarts only when the id
		/// changes, and each counter animates only when its value differs from its cache.
		/// </summary>
		public void Set (XMLResultTournamentInfo ti) {
			machineAssetNum = (int)ti.AutomatId;
			tournamedId = ti.TournamentId;

			buyIn = ti.BuyIn;
			buyInOriginal = ti.BuyIn;
			maxBet = ti.MaxBet;

			credits = ti.Points;

			remainingSeconds = (int)ti.Remaining;

			forBeginner = ti.ForBeginner;

			boosts = ti.Boosts;

			// cacheTournamentId is null after InvalidateCache, so the first Set after that always
			// starts the timer.
			if ((ObscuredString)cacheTournamentId != tournamedId) {
				StopRefreshTime();
				InvalidateCache ();
				cacheTournamentId = tournamedId;
				StartRefreshTime ();
			}

			machineInfo = gm.GetMachineInfoByAssetNum((int)ti.AutomatId);


			machineSprite.SetSprite(machineInfo.banner);


			// Machines without a bundle count as downloaded.
			downloaded = true;
			if(machineInfo.bundle){
				downloaded = gm.bundle.IsMachineDownloaded(machineInfo);
			}

			if(downloaded){
				downloadInfo.SetState(MachineDownloadInfo.DownloadState.downloaded);
				goButton.gameObject.Activate();
			} else {
				downloadInfo.SetState(MachineDownloadInfo.DownloadState.notDownloaded);
				goButton.gameObject.Deactivate();
			}






			// A positive Position means the player already entered; the button then reads Back,
			// the shown buy-in is 0 and buyIn is zeroed below.
			alreadyPlayed = (int)ti.Position > 0;
			titleText.text = machineInfo.name;

			float time = 0.6f;

			if(alreadyPlayed){
				goButtonText.SetText (CTranslation.Instance.GetText ("Base.Back"));
				buyInText.text = "0";
			} else {
				goButtonText.SetText (CTranslation.Instance.GetText ("Base.Go"));
				buyInText.text = Utils.GetNumber((int)ti.BuyIn);
			}

			// Counts of 1000 or more skip the animation and show an abbreviated number. The player
			// cache keeps that count too, so a later drop below 1000 is drawn again and animates
			// down from it.
			if((int)ti.UsersCount < 1000){
				if(cachePlayers != (int)ti.UsersCount){
					// Animates from the last drawn value, or from 0 when the cache is -1; e.g.
					// cache 12 and a new count of 15 counts 12 to 15 and then highlights.
					int from = (cachePlayers > 0 ? cachePlayers : 0);
					cachePlayers = ti.UsersCount;
					// Cancels a running tween on this text so two animations do not write to it at
					// once.
					LeanTween.cancel(playersText.gameObject);
					playersText.AnimateTextMesh(time, from, ti.UsersCount, () => {
						playersHighlight.StartEffect(HighlightMode.highlight);
					});
				}
			}else{
				cachePlayers = ti.UsersCount;
				playersText.text = Utils.GetBigNumberText((int)ti.UsersCount);
			}


			// The prize pool and winnings counters follow the same cache-and-animate rule as the
			// player count, with no abbreviation.
			if(cacheDollars != (int)ti.DollarsPool){
				int from = (cacheDollars > 0 ? cacheDollars : 0);
				cacheDollars = (int)ti.DollarsPool;
				LeanTween.cancel(prizePoolText.gameObject);
				prizePoolText.AnimateTextMesh(time, from, ti.DollarsPool, () => {
					prizePoolHighlight.StartEffect(HighlightMode.highlight);
				});
			}

			if(cacheWinnings != (int)ti.WinningsPool){
				int from = (cacheWinnings > 0 ? cacheWinnings : 0);
				cacheWinnings = (int)ti.WinningsPool;
				LeanTween.cancel(winningsText.gameObject);
				winningsText.AnimateTextMesh(time, from, ti.WinningsPool, () => {
					winningsHighlight.StartEffect(HighlightMode.highlight);
				});
			}

			if(alreadyPlayed){
				buyIn = 0;
			}

			// Starts true and is narrowed: a paid entry needs at least 60 seconds left, a new
			// entry needs ActualDollars of at least the server buy-in, and a return to an entered
			// tournament needs at least 10 seconds. E.g. buy-in 100 with 45 seconds left gives
			// false, since 45 < 60.
			canPlay = true;

			if(buyIn > 0){
				canPlay = canPlay && (remainingSeconds >= minimalSecondsToPlay);
			}

			long dollars = gm.ActualDollars;

			if(!alreadyPlayed){
				canPlay = canPlay && !(dollars < (int)ti.BuyIn);
			}

			if (alreadyPlayed) {
				canPlay = canPlay && !(remainingSeconds < 10);
			}

			goButton.EnableButton (canPlay);
			// The lock shows whenever play is refused, but only for downloaded machines.
			WannaEnableButtonLock (!canPlay);
		}

		/// <summary>
		/// Every 20th frame, an entered tournament at 10 seconds or fewer locks the button between
		/// Set calls; every 10th frame, a drag on the interior calls Exit on the button so a scroll
		/// does not end as a click.
		/// </summary>
		void Update () {
			if (Time.frameCount % 20 == 0) {
				if (alreadyPlayed && !goButtonLock.activeSelf && remainingSeconds <= 10){
					canPlay = false;
					goButton.EnableButton (canPlay);
					WannaEnableButtonLock (!canPlay);
				}
			}

			if (Time.frameCount % 10 == 0) {
				if(interier.dragStarted){
					goButton.UIItem.Exit ();
				}
			}
		}

		void WannaEnableButtonLock (bool enable) {
			goButtonLock.SetActive (enable && downloaded);
		}

		/// <summary>
		/// Shows remainingSeconds as minutes and seconds once a second, e.g. 125 gives "02:05";
		/// hours are not shown, so 3700 gives "01:40". A paid entry locks at 60 seconds or fewer.
		/// After 00:00 the value is -1, and the next tick disables the button, shows the wait text
		/// and ends the coroutine.
		/// </summary>
		IEnumerator RefreshTime () {
			goButton.EnableButton (canPlay);
			WannaEnableButtonLock (!canPlay);

			while (true) {
				if(remainingSeconds >= 0){
					var ts = TimeSpan.FromSeconds(remainingSeconds);
					timerText.text = string.Format("{0,2:00}:{1,2:00}", ts.Minutes, ts.Seconds);
					timerText.Activate ();
					if (buyIn > 0 && remainingSeconds <= minimalSecondsToPlay) {
						canPlay = false;
						goButton.EnableButton (canPlay);
						WannaEnableButtonLock (!canPlay);
					}
					remainingSeconds--;
				} else {
					goButton.EnableButton (false);
					WannaEnableButtonLock (true);
					timerText.text = CTranslation.Instance.GetText ("Base.Wait");
					// StopRefreshTime clears the handle; yield break then ends this instance.
					StopRefreshTime();
					yield break;
				}
				yield return new WaitForSeconds (1f);
			}
		}

		/// <summary>
		/// The go button's UI item stays disabled until OnDownloadEnd reports success.
		/// </summary>
		void DownloadMachine(){
			goButton.UIItem.enabled = false;
			bundleDownloader.DownloadBundle(machineInfo, OnDownloadStart, OnDownloadProgress,OnDownloadEnd);
		}

		/// <summary>
		/// The loading controller calls DoLoadMachine to do the hand-off to the game level.
		/// </summary>
		void GoToMachine () {
			GameManagerStatics.machineAssetToLoad = machineAssetNum;
			interier.FadeOutSound (0.35f);
			loadingController.Show(true, DoDestroyLevelSelect, DoLoadMachine);
		}

		void DoDestroyLevelSelect () {

		}

		void DoLoadMachine () {
			if(loadingMachine) {return;}
			loadingMachine = true;

			gm.LastOpenedCasinoId = interier.CasinoID;

			GameManagerStatics.tournamentId = tournamedId;
			// An entered tournament resumes with the credits already held; a new entry starts with
			// the buy-in.
			GameManagerStatics.tournamentChips = alreadyPlayed ? credits : buyIn;
			GameManagerStatics.tournamentBuyIn = buyIn;
			GameManagerStatics.tournamentBuyInOriginal = buyInOriginal;
			GameManagerStatics.tournamentMachineId = machineAssetNum;
			GameManagerStatics.tournamentMaxBet = maxBet;
			GameManagerStatics.tournamentForBeginner = forBeginner;

			// Without server boosts a default list is used; both pass through
			// TournamentBoostsCheck.
			if(String.IsNullOrEmpty(boosts)){
				GameManagerStatics.tournamentBoosts = TournamentBoostsCheck("1,2,3,11,12");
			}else{
				GameManagerStatics.tournamentBoosts = TournamentBoostsCheck(boosts);
			}

			Utils.LoadTELRELORLevel("game");
		}

		/// <summary>
		/// Splits on commas and parses each part; a part that fails to parse becomes 0 because
		/// TryParse writes 0 on failure, and values not defined in BoostType also become 0. Results
		/// are joined with a trailing comma, so "1,x,3" gives "1,0,3," when 1 and 3 are defined.
		/// </summary>
		ObscuredString TournamentBoostsCheck (ObscuredString boosts) {
			string[] splitArray = ((string)boosts).Split(',');
			int[] numbers = new int[splitArray.Length];

			for (int i = 0; i < splitArray.Length; i++) {
				Int32.TryParse(splitArray[i], out numbers[i]);
			}

			List<int> checkedBoosts = new List<int>();
			for (int i = 0; i < numbers.Length; i++) {
				if(Enum.IsDefined(typeof(BoostType), numbers[i]) == false){
					checkedBoosts.Add(0);
				} else {
					checkedBoosts.Add(numbers[i]);
				}
			}

			string resultText = string.Empty;
			foreach(int number in checkedBoosts){
				resultText = resultText + number + ",";
			}

			return resultText;
		}

		void OnDownloadStart(){
			downloadInfo.SetState(MachineDownloadInfo.DownloadState.startDownloading);
		}

		void OnDownloadProgress(float pr){
			downloadInfo.SetProgress(pr);
		}

		/// <summary>
		/// On success the bundle is marked stored and the go button is restored with the canPlay
		/// from the last Set; on failure the download panel returns and a dialog names the machine.
		/// </summary>
		void OnDownloadEnd(bool succ){
			downloadInfo.SetState(MachineDownloadInfo.DownloadState.downloaded);
			if(succ){
				gm.bundle.SetMachineToDownloaded(machineInfo);
				downloaded = true;
				downloadInfo.SetState(MachineDownloadInfo.DownloadState.downloaded);
				goButton.UIItem.enabled = true;
				goButton.gameObject.Activate();
				goButton.EnableButton(canPlay);
				WannaEnableButtonLock (!canPlay);
			} else {
				downloadInfo.SetState(MachineDownloadInfo.DownloadState.notDownloaded);
				windows.ShowDialog(CTranslation.Instance.GetText("Base.ConnectionError"), CTranslation.Instance.GetText("Base.UnableToDownload", machineInfo.name));
			}
		}

		public override void OnDestroy () {
			base.OnDestroy();
			
			loadingController = null;
			alphaHelper = null;
			anchor = null;
			timeCoroutine = null;
			bundleDownloader = null;
			machineInfo = null;
		}

		void Hide () {
			gameObject.Deactivate();
		}

		/// <summary>
		/// The shown flag keeps repeated calls from restarting the tween, which eases from
		/// downMachineY to 0 over 0.5 s with an overshoot.
		/// </summary>
		public void Show () {
			if (shown) {return;}
			shown = true;
			LeanTween.value(gameObject, (float y) => anchor.SetOffsetY(y), downMachineY, 0f, 0.5f).setEase(LeanTweenType.easeOutBack);
		}

		/// <summary>
		/// Tweens from the current offset down to downMachineY in 0.3 s and then deactivates the
		/// object through Hide, which runs OnDisable.
		/// </summary>
		public void HideAndDeactivate () {
			shown = false;
			LeanTween.value(gameObject, (float y) => anchor.SetOffsetY(y), anchor.AnchorOffsetPixels.y, downMachineY, 0.3f).setEase(LeanTweenType.easeInQuad).setOnComplete(Hide);
		}

	}
}
