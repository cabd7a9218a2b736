/*
 * Presents a fixed tutorial tournament card built from ConfigGame values instead of server data.
 * Set picks one of two machines, ids and background holders by gm.FirstTutorialCasinoPass, and
 * Start fills the text fields and starts a looping countdown that never reaches zero. The go
 * button pulses except while held; clicking it shows the loading screen, whose DoLoadMachine
 * callback writes the tutorial values into GameManagerStatics, flags the game as a tutorial and
 * loads the game level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using tk2d;
using CodeStage.AntiCheat.ObscuredTypes;
using Libs;

namespace TELRELOR {

	public class LevelSelectMachineTutorial : MonoBehaviourGM {

		[Space (10)]
		public Windows					windows;
		
		[Space (10)]
		public GameObject				tutorialCasino;

		[Space (10)]
		public tk2dTextMesh				timerText;
		public tk2dTextMesh				titleText;

		[Space (10)]
		public tk2dSprite				machineSprite;

		[Space (10)]
		public tk2dTextMesh				playersText;
		public tk2dTextMesh				prizePoolText;
		public tk2dTextMesh				winningsText;
		public tk2dTextMesh				buyInText;

		[Space (10)]
		public Highlight				playersHighlight;
		public Highlight				prizePoolHighlight;
		public Highlight				winningsHighlight;

		[Space (10)]
		public ButtonClick				goButton;
		public TextMeshSizedWithShadow	goButtonText;
		public GameObject				goButtonLock;


		ObscuredString	tournamedId;
		ObscuredString boosts;
		int machineAssetNum = 0;

		ObscuredInt buyIn = 0;
		ObscuredInt buyInOriginal = 0;
		ObscuredInt maxBet = 0;
		ObscuredBool forBeginner = false;

		bool canPlay = false;

		AlphaHelper alphaHelper;

		MachineInfo machineInfo;

		LoadingController		loadingController;

		int	remainingSeconds;

		public GameObject[] backgroundHolders;

		/// <summary>
		/// Boost list for the chosen tutorial machine; DoLoadMachine uses it because Set leaves
		/// boosts null.
		/// </summary>
		string defaultBoosts = string.Empty;

		void Awake () {

			SetDefaultValues();

			Assert.IsAssigned (windows);
			Assert.IsAssigned (tutorialCasino);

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

			foreach(GameObject go in backgroundHolders){
				Assert.IsAssigned (go);
			}
			
		}

		/// <summary>
		/// Runs before Awake fetches alphaHelper, so clearing it here does not undo that lookup.
		/// </summary>
		void SetDefaultValues () {
			machineAssetNum = 0;
			boosts = null;
			canPlay = false;
			alphaHelper = null;
			machineInfo = null;
			remainingSeconds = 0;
		}

		void Start () {
			loadingController = Utils.GetComponentByObjectTag<LoadingController> ("loading");

			prizePoolText.text = ConfigGame.tutorialMyChips.ToString();
			// Winnings show a tenth of tutorialMyChips, using integer division.
			winningsText.text = ((int)ConfigGame.tutorialMyChips/10).ToString();
			buyInText.text = ConfigGame.tutorialMyChips.ToString();

			Set();

			// Set after Set and drawn once before the coroutine's first tick.
			remainingSeconds = ConfigGame.tutorialTournamentLength;

			BasicRemainingTime();
			StartCoroutine(RefreshTime());
		}

		void BasicRemainingTime () {
			var ts = TimeSpan.FromSeconds(remainingSeconds);
			timerText.text = string.Format("{0,2:00}:{1,2:00}", ts.Minutes, ts.Seconds);
		}

		/// <summary>
		/// Counts down only through the top fifth of tutorialTournamentLength, then jumps back
		/// above the full length. E.g. with 300: 300 down to 240 is shown, the next tick sets 301
		/// to 329 without redrawing, and counting resumes.
		/// </summary>
		IEnumerator RefreshTime () {
			while (true) {
				if(remainingSeconds >= ConfigGame.tutorialTournamentLength - ((int)ConfigGame.tutorialTournamentLength / 5)){
					var ts = TimeSpan.FromSeconds(remainingSeconds);
					timerText.text = string.Format("{0,2:00}:{1,2:00}", ts.Minutes, ts.Seconds);
					timerText.Activate ();
					remainingSeconds--;
				} else {
					remainingSeconds = ConfigGame.tutorialTournamentLength + UnityEngine.Random.Range(1,30);
				}
				yield return new WaitForSeconds (1f);
			}
		}

		void OnEnable () {
			goButton.UIItem.OnClick += GoToMachine;
			
			// The pulse stops while the button is held and restarts on release, with the scale
			// reset first so it starts from normal size.
			goButton.UIItem.OnDown += DisablePulse;
			goButton.UIItem.OnUp += EnablePulse;
			
		}

		void OnDisable () {
			goButton.UIItem.OnClick -= GoToMachine;
			
			goButton.UIItem.OnDown -= DisablePulse;
			goButton.UIItem.OnUp -= EnablePulse;
			
		}

		void DisablePulse () {
			goButton.gameObject.GetComponent<Highlight>().StopEffect();
		}

		void EnablePulse () {
			goButton.gameObject.transform.localScale = Vector3.one;
			goButton.gameObject.GetComponent<Highlight>().StartEffect(HighlightMode.pulse);
		}

		/// <summary>
		/// The first pass uses machine 22, id "00001" and backgroundHolders[5], which needs at
		/// least six entries; later passes use machine 21, id "00002" and backgroundHolders[4].
		/// </summary>
		void Set () {
			if(gm.FirstTutorialCasinoPass == false){

				if(backgroundHolders != null){
					backgroundHolders[5].SetActive(true);
				}

				machineAssetNum = 22;

				machineInfo = gm.GetMachineInfoByAssetNum(22);

				tournamedId = "00001";
				defaultBoosts = "3,4,1,6,11";
			} else {

				if(backgroundHolders != null){
					backgroundHolders[4].SetActive(true);
				}
				machineAssetNum = 21;
				machineInfo = gm.GetMachineInfoByAssetNum(21);

				tournamedId = "00002";
				defaultBoosts = "1,3,4,6,11";
			}

			buyIn = ConfigGame.tutorialMyChips;
			buyInOriginal = ConfigGame.tutorialMyChips;
			maxBet = ConfigGame.tutorialMaxBet;

			machineSprite.SetSprite(machineInfo.banner);
			titleText.text = machineInfo.name;
			playersText.text = "5";

			forBeginner = true;

			boosts = null;
			canPlay = true;

			goButton.EnableButton (canPlay);
		}

		void GoToMachine () {
			// Unsubscribing here means a second click cannot start another load.
			goButton.UIItem.OnClick -= GoToMachine;
			StopCoroutine(RefreshTime());
			
			GameManagerStatics.machineAssetToLoad = machineAssetNum;
			loadingController.Show(true, DoDestroyLevelSelect, DoLoadMachine);
		}

		void DoDestroyLevelSelect () {

		}

		void DoLoadMachine () {
			GameManagerStatics.tournamentId = tournamedId;
			GameManagerStatics.tournamentChips = buyIn;
			GameManagerStatics.tournamentBuyIn = buyIn;
			GameManagerStatics.tournamentBuyInOriginal = buyInOriginal;
			GameManagerStatics.tournamentMachineId = machineAssetNum;
			GameManagerStatics.tournamentMaxBet = maxBet;
			GameManagerStatics.tournamentForBeginner = forBeginner;
			// Marks the game level as a tutorial run.
			GameManagerStatics.tutorialGame = true;

			if(String.IsNullOrEmpty(boosts)){
				GameManagerStatics.tournamentBoosts = defaultBoosts;
			}else{
				GameManagerStatics.tournamentBoosts = boosts;
			}

			Utils.LoadTELRELORLevel("game");
		}

		public override void OnDestroy () {
			base.OnDestroy();
			alphaHelper = null;
			machineInfo = null;
		}

	}
}
