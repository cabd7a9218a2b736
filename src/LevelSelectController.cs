using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolvoTix;
using Prime31;
using Libs;
using tk2d;
#pragma warning disable 618

namespace TELRELOR
{
	public partial class LevelSelectController : MonoBehaviourSceneController
	{
		private float firstCasinoPositionX = -44.0f;
		private float secondCasinoPositionX = -880.0f;
		private float lastCasinoPositionX = -4610.0f;

		[Space(10)]
		public tk2dCameraAnchor toolbarUp;
		public tk2dCameraAnchor toolbarDown;

		[Space(10)]
		public tk2dTextMesh debugWarning;
		public tk2dTextMesh versionText;

		[Space(10)]
		public tk2dUICamera casinoCamera;
		public Exterier exterier;
		public Interier interier;
		public tk2dSprite exterierShade;
		public CC_FastVignette2 vignette;
		public GameObject cfx_dollars;

		[Space(10)]
		public Windows windows;
		public TimeBonus timeBonus;
		public MyCardsWindow myCardsWindow;

		[Header("Sounds")]
		public AudioSource interierSound;
		public AudioSource exterierSound;

		[Space(10)]
		public BuyOfferMenu buyOffer;
		public AlphaHelper profileMenu;

		[Header("Buttons")]
		public ButtonGraphics goWelcomeButton;
		public tk2dUIItem playerProfileButton;
		public tk2dUIItem dollarsButton;
		public tk2dUIItem bricksButton;

		[Space(10)]
		public Highlight messagesIndicator;
		public Highlight cardsIndicator;

		[Header("Info")]
		public tk2dTextMesh playerNameText;

		[Space(10)]
		public tk2dTextMesh levelText;
		public tk2dClippedSprite levelProgress;
		public tk2dTextMesh levelProgressText;

		[Space(10)]
		public tk2dTextMesh actualDollarsText;
		public tk2dTextMesh actualBrickText;
		public tk2dTextMesh unreadMessagesText;
		public tk2dTextMesh suitcaseSpinsText;
		public tk2dTextMesh cardsForUpgradeText;

		[Space(10)]
		public tk2dSpriteFromTexture playerPicture;

		[Space(10)]
		public WinEffect winEffect;

		[Space(10)]
		public DailyQuest dailyQuest;

		private LoadingController loading;

		private bool userValuesValid;
		private int unreadMessages;

		private int casinoLayer;

		private long actLevelWins;
		private long actLevelSize;
		private long newDailyQuestXp;

		private bool dontShowNewLevel;

		/// <summary>
		/// last known values from CasinoData used for user interface
		/// </summary>
		private int lastLevel;
		private long lastLevelSize;
		private long lastWinnings;
		private int lastMessageNum;
		private long lastDollars;
		private long lastBricks;
		private int lastSuitSpins;
		private int lastLevelProgress;

		private ShopEvents shopEvents;

		private CodeStage.AntiCheat.ObscuredTypes.ObscuredString gcmSenderId = "YOUR_GCM_SENDER_ID";

		private bool wannaShowAd;

		private bool userUpdated;
		private ServerUserState serverUserState = ServerUserState.none;

		public WindowBookmarks windowBookmarks;

		public GameObject tutorialCasinoButton;
		public GameObject tutorialCasino;
		public AudioSource tutorialCasinoAudio;
		public AudioSource tutorialAudio;

		[Header("Tutorial Casino2")]
		public GameObject tutorialLockGroup;
		public AlphaHelper tutorialLockGroupAlpha;
		public GameObject tutorialCasino2Bubble;
		public ParticleSystem starsParticleSystem;

		private bool tutorialIndicatorSet;

		private bool wannaDisconnectAferLogin;

		private bool adChecking;

		public override void Awake()
		{
			Application.targetFrameRate = 60;
			Input.multiTouchEnabled = false;
#if UNITY_5
			RenderSettings.ambientLight = Color.white;
#endif
			var language = string.Empty;
			if (Storage.HasKey("Language"))
			{
				language = Storage.GetString("Language", string.Empty);
				CSingleton<CTranslation>.Instance.SetLanguage(language);
			}
			else
			{
				CSingleton<CTranslation>.Instance.SetLanguage();
			}
			base.Awake();

			if (CScriptableSingleton<VersionAssetMy>.Instance.BundleVersion != gm.LastAppVersion)
			{
				// Force casino unlocking when updating version reason:
				// new casinos maby available and we dont know if the player has it unlocked cause at the previous version is not present
				gm.LastOpenedCasinoId = -1;
				Storage.Save();
			}

#if UNITY_5
			RenderSettings.ambientLight = Color.white;
#endif
			CSingleton<SoundManager>.Instance.InitSoundManager(SoundManager.LoadMode.home);
			Assert.IsAssigned(toolbarUp);
			Assert.IsAssigned(toolbarDown);

			Assert.IsAssigned(casinoCamera);
			Assert.IsAssigned(exterier);
			Assert.IsAssigned(interier);
			Assert.IsAssigned(exterierShade);
			Assert.IsAssigned(vignette);
			Assert.IsAssigned(cfx_dollars);
			Assert.IsAssigned(windows);
			Assert.IsAssigned(timeBonus);

			Assert.IsAssigned(interierSound);
			Assert.IsAssigned(exterierSound);
			Assert.IsAssigned(buyOffer);

			Assert.IsAssigned(playerProfileButton);
			Assert.IsAssigned(dollarsButton);
			Assert.IsAssigned(bricksButton);
			Assert.IsAssigned(goWelcomeButton);
			goWelcomeButton.EnableButton(false);

			Assert.IsAssigned(playerNameText);
			Assert.IsAssigned(levelText);
			Assert.IsAssigned(levelProgress);
			Assert.IsAssigned(levelProgressText);

			Assert.IsAssigned(actualDollarsText);
			Assert.IsAssigned(actualBrickText);
			Assert.IsAssigned(unreadMessagesText);
			Assert.IsAssigned(cardsForUpgradeText);
			Assert.IsAssigned(suitcaseSpinsText);

			Assert.IsAssigned(playerPicture);

			Assert.IsAssigned(winEffect);
			Assert.IsAssigned(dailyQuest);
			Assert.IsAssigned(messagesIndicator);
			Assert.IsAssigned(cardsIndicator);

			loading = Utils.GetComponentByObjectTag<LoadingController>("loading");
			Assert.IsAssigned(loading);
			Assert.IsAssigned(myCardsWindow);

			Assert.IsAssigned(tutorialLockGroup);
			Assert.IsAssigned(tutorialLockGroupAlpha);
			Assert.IsAssigned(tutorialCasino2Bubble);
			Assert.IsAssigned(starsParticleSystem);
			Assert.IsAssigned(tutorialAudio);

			playerNameText.text = " ";
			levelText.text = string.Empty;
			actualDollarsText.text = "0";
			actualBrickText.text = "0";
			unreadMessagesText.text = "0";
			cardsForUpgradeText.text = "0";
			suitcaseSpinsText.text = "0";

			if (!gm.SecondTutorialCasinoPass)
			{
				playerNameText.text = CSingleton<CTranslation>.Instance.GetText("Base.Me");
				levelText.text = "LEVEL 1";
				SetActualDollarsText((int)gm.tutorialGameValues.DollarsWon);
				SetActualBricksText((int)gm.tutorialGameValues.BricksWon);
				var winsWon = (int)gm.tutorialGameValues.WinsWon;
				var winsNeed = (int)gm.tutorialGameValues.WinsNeed;
				levelProgressText.text = winsWon + "/" + winsNeed;

				StartCoroutine(WaitForLoading(() =>
				{
					actualDollarsText.AnimateWithScaleCheck(0.6f, 0, (int)gm.tutorialGameValues.DollarsWon, 160.0f, 0.7f);
					SetLevelProgress(((1.0f / winsNeed) * winsWon));
				}));
			}

			playerPicture.gameObject.Deactivate();
			SetLevelProgress(0.0f);
			casinoLayer = LayerMask.NameToLayer("casino");
			buyOffer.SetAlpha(0.0f);
			messagesIndicator.gameObject.Deactivate();
			EnableCardsIndicator(false);

			shopEvents = CSingleton<ShopEvents>.Instance;

			Assert.IsAssigned(debugWarning);

			if (CScriptableSingleton<ConfigDebug>.Instance.debugMode || CScriptableSingleton<ConfigDebug>.Instance.casinosAndMachinesUnlocked)
			{
				string text = string.Empty;

				if (CScriptableSingleton<ConfigDebug>.Instance.debugMode)
				{
					text += "DBG ";
				}

				if (CScriptableSingleton<ConfigDebug>.Instance.casinosAndMachinesUnlocked)
				{
					text += "UNLCK ";
				}

				text += "MODE";

				debugWarning.text = text;
				Exts.SetActive(debugWarning, true);
			}

			Assert.IsAssigned(versionText);
			versionText.text = CScriptableSingleton<VersionAssetMy>.Instance.GetFullVersion();

			Assert.IsAssigned(windowBookmarks);
			Assert.IsAssigned(tutorialCasinoButton);
			Assert.IsAssigned(tutorialCasino);
			Assert.IsAssigned(tutorialCasinoAudio);

			//Check for sound
			InitSoundSettings();

			//Hack for delayed metting points update on passing tutorial first casino
			PassTutorialFirstTournament();
			PassTutorialSecondTournament();
		}

		IEnumerator WaitForLoading(System.Action action)
		{
			while (LoadingController.LoadingVisible)
				yield return new WaitForSeconds(0.2f);

			action();
		}

		public override void Start()
		{
			base.Start();
			GoogleAnalyticsV3.instance.SetUserIDOverride(gm.GoogleAnalyticsId);
			shopEvents.InitShopEvents();
			CSingleton<AdManager>.Instance.InitAdManager();

			int spins = (int)gm.globalStats.GetStat(GlobalStatsConstants.SPINS);
			if (spins == 0)
			{
				FirstPass.NewInstallationForFirstPassEvents = true;
			}

			Storage.Save();

			TryPlayerLogin();

			if (gm.LastOpenedCasinoId != -1)
			{
				WannaShowCasino(gm.LastOpenedCasinoId);
				wannaShowAd = true;
			}
			else
			{
				exterierSound.FadeIn("exterierSound", 0.6f);
				exterierSound.Play();
			}

			if (tutorial)
			{
				tutorial.OnTutorialStartShowEvent += OnTutorialStartShow;
				tutorial.OnTutorialShownEvent += OnTutorialShown;
				tutorial.OnTutorialHiddenEvent += OnTutorialHidden;
			}

			if (!LoadingController.LoadingVisible)
			{
				loading.InitCortainsCameraAnchor();
			}

			StartCoroutine(CheckShowWindows());
			Notifications.SetBonusNotifications();
			CSingleton<CPromoManager>.Instance.SetResponseParser(new LinqPromoResponseParser());
			CSingleton<CPromoManager>.Instance.RefreshInfo();

			if (CSingleton<CPromoManager>.Instance.AppInstallFinished())
			{
				tcp.Hit("getBonus", false, new string[]
				{
					"uid", gm.UserId,
					"dollars", ((int)gm.PromoAppReward).ToString(),
				});
				CSingleton<CPromoManager>.Instance.SetPlayerRewarded();
			}
		}

		void SetInitialTutorialState(bool tutorialSeen)
		{
			if (tutorialSeen)
			{
				tutorial.SetAllToDone(true);
				gm.FirstTutorialCasinoPass = true;
				gm.SecondTutorialCasinoPass = true;
				gm.InitialTutorialStateChecked = true;
				Storage.Save();
			}
			else
			{
				tutorial.SetAllToDone(false);
				gm.FirstTutorialCasinoPass = false;
				gm.SecondTutorialCasinoPass = false;
				gm.InitialTutorialStateChecked = true;
				Storage.Save();

				if (WannaShowFirstCasinosAnimation())
				{
					exterier.casinosGroup.SetLocalPositionX(lastCasinoPositionX);
					toolbarUp.SetOffsetY(200);
					toolbarDown.SetOffsetY(-200);
					vignette.enabled = true;
					vignette.darkness = 50.0f;
					exterierShade.SetActive(true);

					StartCoroutine(AnimateFirstCasinos());
				}
			}
		}

		void TryPlayerLogin()
		{
			Debug.Log("#### TryPlayerLogin, ActualLevel: " + gm.ActualLevel + ", SecondTutorialCasinoPass: " + gm.SecondTutorialCasinoPass);

			if ((gm.ActualLevel == 1) && !gm.SecondTutorialCasinoPass)
			{
				if (!gm.InitialTutorialStateChecked)
				{
					SetInitialTutorialState(false);
				}

				Debug.Log("#### TryPlayerLogin -> return");
				return;
			}

			if (!gm.InitialTutorialStateChecked)
			{
				SetInitialTutorialState(true);
			}

			Debug.Log("#### TryPlayerLogin, about to WaitForConnectedSocket, this.gm.PlayerName: " + gm.PlayerName);
			StartCoroutine(WaitForConnectedSocket());

			if (!string.IsNullOrEmpty(gm.PlayerName))
			{
				var names = gm.PlayerName.ToString().Split(' ');

				if (names.Length == 1)
				{
					if (names[0].Length > 10)
					{
						playerNameText.text = names[0].Substring(0, 10) + "...";
					}
					else
					{
						playerNameText.text = names[0];
					}
				}
				else if (names.Length > 1)
				{
					if (names[0].Length > 10)
					{
						playerNameText.text = names[0].Substring(0, 10) + "...";
					}
					else
					{
						playerNameText.text = names[0];
					}

					if (names[1].Length > 10)
					{
						playerNameText.text = playerNameText.text + '\n' + names[1].Substring(0, 10) + "...";
					}
					else
					{
						playerNameText.text = playerNameText.text + '\n' + names[1];
					}
				}
				else
				{
					playerNameText.text = gm.PlayerName;
				}
			}

			if (!string.IsNullOrEmpty(gm.UserId))
			{
				bool isFacebookImage;
				var playerImageUrl = Utils.GetPlayerImageUrl(gm.UserId, 60, out isFacebookImage);

				var playerImageDownloader = gameObject.AddComponent<PlayerImageDownloader>();
				if (isFacebookImage)
				{
					StartCoroutine(playerImageDownloader.FetchImageAtUrl(playerImageUrl, gm.UserId, OnPlayerPicture));
				}
				else
				{
					StartCoroutine(playerImageDownloader.FetchGoogleImage(gm.UserId, 60, OnPlayerPicture));
				}
				playerImageDownloader = null;
			}
		}

		void Update()
		{
			if (Time.frameCount % 30 == 0)
			{
				System.GC.Collect();
			}

			if (Application.platform == RuntimePlatform.Android)
			{
				if (Input.GetKey(KeyCode.Escape) && !windows.WindowOpened())
				{
					GoToWelcomeScene();
				}
			}

			if (Time.frameCount % 10 == 0 && !LoadingController.LoadingVisible && !windows.WindowOpened() && !GameManagerStatics.beforeTutorialSlideActive && tutorial != null)
			{
				tutorial.CheckShowTutorial();

				if (!Storage.GetBool("tut_tut_MyBoosts"))
				{
					EnableTutorialCardsIndicator();
				}
			}
		}

		private void EnableTutorialCardsIndicator()
		{
			if (GameManagerStatics.tutorialActive && !tutorialIndicatorSet && string.Equals(GameManagerStatics.tutorialActiveId, "tut_MyBoosts"))
			{
				tutorialIndicatorSet = true;
				cardsForUpgradeText.text = "1";
				EnableCardsIndicator(true);
			}
		}

		public void EnableCardsIndicator(bool value)
		{
			cardsIndicator.gameObject.SetActive(value);
		}

		void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
				wannaDisconnectAferLogin = true;

				if (CScriptableSingleton<ConfigDebug>.Instance.debugMode)
				{
					Debug.Log("#### SET NOTIFICATIONS ON PAUSE");
				}

				Notifications.SetBonusNotifications();
			}
			else
			{
				if (SolvoTix.CSingleton<SolvoTix.CPromoManager>.Instance.AppInstallFinished())
				{
					tcp.Hit("getBonus", false, new string[]
					{
						"uid", gm.UserId,
						"dollars", ((int)gm.PromoAppReward).ToString(),
					});
					SolvoTix.CSingleton<SolvoTix.CPromoManager>.Instance.SetPlayerRewarded();
				}

			}
		}

		void OnPlayerPicture(string userID, Texture2D tex)
		{
			if (!tex)
			{
				return;
			}

			if (!playerPicture)
			{
				return;
			}

			playerPicture.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), tex, tk2dBaseSprite.Anchor.MiddleCenter);

			playerPicture.gameObject.Activate();
		}

		void OnEnable()
		{
			goWelcomeButton.UIItem.OnClick += GoToWelcomeScene;
			playerProfileButton.OnClick += ShowProfile;
			dollarsButton.OnClick += ShowDollarsMenu;
			bricksButton.OnClick += ShowBricksMenu;

			windows.OnStartWindowShowEvent += OnStartWindowShowEvent;

			tcp.OnWelcome += OnGetXMLWelcome;
			tcp.OnUserInfo += OnGetUserInfo;
			tcp.OnGetBonus += OnGetBonus;
			tcp.OnServerTime += OnGetServerTime;
			tcp.OnGetHistory += OnGetHistory;
			tcp.OnMessages += OnGetMessages;

			tcp.OnReconnected += OnReconnected;
			tcp.OnConnectError += OnSocketConnectError;

			shopEvents.OnPuchaseDoneEvent += OnPuchaseDoneEvent;
		}

		void OnDisable()
		{
			if (goWelcomeButton)
			{
				goWelcomeButton.UIItem.OnClick -= GoToWelcomeScene;
			}

			playerProfileButton.OnClick -= ShowProfile;
			dollarsButton.OnClick -= ShowDollarsMenu;
			bricksButton.OnClick -= ShowBricksMenu;

			windows.OnStartWindowShowEvent -= OnStartWindowShowEvent;

			tcp.OnWelcome -= OnGetXMLWelcome;
			tcp.OnUserInfo -= OnGetUserInfo;
			tcp.OnGetBonus -= OnGetBonus;
			tcp.OnServerTime -= OnGetServerTime;
			tcp.OnGetHistory -= OnGetHistory;
			tcp.OnMessages -= OnGetMessages;

			tcp.OnReconnected -= OnReconnected;
			tcp.OnConnectError -= OnSocketConnectError;

			shopEvents.OnPuchaseDoneEvent -= OnPuchaseDoneEvent;
		}

		bool WannaShowFirstCasinosAnimation()
		{
			return FirstPass.NewInstallationForFirstPassEvents && !gm.FirstCasinosAnimationShown;
		}

		void PassTutorialFirstTournament()
		{
			// if first tutorial started, but closed before end
			// cointinue with the first tournament step
			if (!gm.FirstTutorialCasinoPass)
			{
				// last tutorial step of first step
				if (Storage.GetBool("tut_tut_casino01"))
				{
					Storage.SetBool("tut_tut_casino01", false);
					Storage.Save();
				}
			}
			else if (!gm.SecondTutorialCasinoPass)
			{
				var winIcon = GameObject.FindGameObjectWithTag("winIcon");
				winIcon.tag = "tut_winIcon";

				var suitcaseBT = GameObject.FindGameObjectWithTag("suitcaseBT");
				suitcaseBT.tag = "tut_Suitcase";

				var casino01 = GameObject.FindGameObjectWithTag("tut_casino01");
				casino01.tag = "tut_casino02";
			}
		}

		void PassTutorialSecondTournament()
		{
			if (!gm.SecondTutorialCasinoPass)
			{
				if (Storage.GetBool("tut_tut_casino02"))
				{
					Storage.SetBool("tut_tut_casino02", false);
					Storage.Save();
				}

				Storage.SetBool("tut_tut_MyBoosts", false);
				Storage.SetBool("tut_tut_ShowBoostInfo", false);
				Storage.SetBool("tut_tut_BoostWild", false);
				Storage.SetBool("tut_tut_myCardInfoWindow", false);
				Storage.SetBool("tut_tut_BoostUpgrade", false);
				Storage.SetBool("tut_tut_RefreshProperty", false);
				Storage.SetBool("tut_tut_CloseMyCardInfo", false);
				Storage.SetBool("tut_tut_GoCasinos", false);
				Storage.SetBool("tut_tut_casino02", false);
				Storage.Save();
			}
		}

		void DisableCameraAndLayers()
		{
			windows.EnableDisabledCameras(false);

			// enable only visible objects
			var disabledLayer = LayerMask.NameToLayer("disabled");
			windows.uiCamera.AssignRaycastLayerMask(1 << disabledLayer);
		}

		void SetVignette(float x)
		{
			vignette.sharpness = 30 + 70 * (1 - x);
			vignette.darkness = x * 1.2f;
		}

		void SetVignetteDarkness(float x)
		{
			vignette.darkness = x;
		}

		void OnTutorialStartShow(string tutorialId)
		{

		}

		void OnTutorialShown(string tutorialId)
		{

		}

		void OnTutorialHidden(string tutorialId, bool hasNext)
		{

		}

		IEnumerator WaitForConnectedSocket()
		{
			RegisterToCloudMessaging();

			yield return new WaitForSeconds(0.2f);

			for (int i = 0; i < 20; i++)
			{
				if (LostConnectionDialog.IsNull)
				{
					yield return new WaitForFixedUpdate();
				}
			}

			if (!tcp.Ready())
			{
				tcp.Connect();
			}

			while (!tcp.Ready())
			{
				yield return new WaitForSeconds(0.2f);
			}

			userUpdated = false;

			if (CScriptableSingleton<ConfigDebug>.Instance.debugMode)
			{
				Debug.Log("#### WaitForConnectedSocket UserId: " + gm.UserId + ", null: " + string.IsNullOrEmpty(gm.UserId));
			}

			if (!string.IsNullOrEmpty(gm.UserId))
			{
				tcp.WelcomeHit();
				while (serverUserState == ServerUserState.none)
				{
					yield return new WaitForSeconds(0.2f);
				}

				if (serverUserState == ServerUserState.notExits)
				{
					gm.PlayerDataResetValue = ConfigGame.playerDataResetWantedValue;
					gm.UserId = string.Empty;
					gm.PlayerName = string.Empty;
					PlayerPrefs.DeleteAll();
					PlayerPrefs.Save();
				}
			}

			bool forceHeartBeats = false;
			if (string.IsNullOrEmpty(gm.UserId))
			{
				forceHeartBeats = true;
				gm.PlayerDataResetValue = ConfigGame.playerDataResetWantedValue;
				// A window shown under the loading curtain loses its input when the curtain lifts.
				while (LoadingController.LoadingVisible)
				{
					yield return new WaitForSeconds(0.2f);
				}
				windows.ShowWindow(WindowType.loginWindow);
			}
			else
			{
				userUpdated = true;
			}

			tcp.SetSendHeartbeats(true, forceHeartBeats);

			while (windows.WindowOpened())
			{
				yield return new WaitForSeconds(0.2f);
			}

			while (string.IsNullOrEmpty(gm.UserId))
			{
				yield return new WaitForSeconds(0.2f);
			}

			if (wannaDisconnectAferLogin)
			{
				wannaDisconnectAferLogin = false;
				tcp.Shutdown();
			}

			if (!tcp.Ready())
			{
				tcp.Connect();
			}

			while (!tcp.Ready())
			{
				yield return new WaitForSeconds(0.2f);
			}

			if (!userUpdated)
			{
				tcp.OnUpdateUser += OnUpdateUser;
				tcp.UpdateUserHit();
				gm.LastAppVersion = CScriptableSingleton<VersionAssetMy>.Instance.BundleVersion;
			}

			while (!userUpdated)
			{
				yield return new WaitForSeconds(0.2f);
			}

			if (serverUserState != ServerUserState.ok)
			{
				tcp.WelcomeHit();
			}

			//Wait to check version is updated
			while (!gm.VersionOK)
				yield return new WaitForSeconds(0.2f);

			while (windows.WindowOpened())
			{
				yield return new WaitForSeconds(0.2f);
			}

			if (CScriptableSingleton<VersionAssetMy>.Instance.BundleVersion != gm.LastAppVersion)
			{
				gm.LastAppVersion = CScriptableSingleton<VersionAssetMy>.Instance.BundleVersion;
				tcp.UpdateUserHit();
				Storage.Save();
			}

			//Update tutorial values in case there's not values for that user in the server ( tutorialGameValues.SentToServer == false )
			if (!gm.tutorialGameValues.SentToServer)
			{
				gm.tutorialGameValues.Load();
				gm.tutorialGameValues.SendToServer();
			}
			tcp.UserInfoHit();
			CSingleton<Store>.Instance.CheckShopHit();
			tcp.Hit("serverTime");

			while (GameManagerStatics.beforeTutorialSlideActive || string.IsNullOrEmpty(gm.UserId))
			{
				yield return new WaitForFixedUpdate();
			}
		}

		void RegisterToCloudMessaging()
		{
			GameManagerStatics.gcmId = Storage.GetString("gcmId", null);

			GoogleCloudMessagingManager.registrationSucceededEvent += regId =>
			{
				GameManagerStatics.gcmId = regId;
				Storage.SetString("gcmId", regId);
			};

			GoogleCloudMessagingManager.unregistrationFailedEvent += str =>
			{
			};

			GoogleCloudMessaging.register(gcmSenderId);
		}

		void OnGetXMLWelcome(XMLResultWelcome wlc)
		{
			if (wlc == null)
			{
				return;
			}

			if (wlc.Error != bmError.none)
			{
				if (wlc.Error == bmError.socialClientUnidentified)
				{
					serverUserState = ServerUserState.notExits;
				}

				return;
			}
			serverUserState = ServerUserState.ok;
		}

		void OnUpdateUser(XMLResultUpdateUser upd)
		{
			tcp.OnUpdateUser -= OnUpdateUser;

			userUpdated = true;

			if (upd == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(upd.UID))
			{
				return;
			}

			Storage.Save(); // make sure to save new user id to storage right after server gives it to us.
		}

		IEnumerator CheckShowWindows()
		{
			int newLevelBonus = gm.NewLevelBonus;
			while (true)
			{
				bool tryiedAd = false;
				if (!LoadingController.LoadingVisible && !windows.WindowOpened())
				{
					bool adWanted = true;
					if (tutorial != null)
					{
						if (tutorial.IsActive)
						{
							adWanted = false;
						}
					}

					//Show ad
					if (adWanted && CheckShowAd())
					{
						tryiedAd = true;
						yield return new WaitForSeconds(0.5f);
					}
				}

				if (!tryiedAd && tcp.AppHasFocus && !windows.WindowOpened()) //miramos si estamos en Foreground, us opciones abiertas, y que el ad actual se haya cerrado antes de abrir otro
				{
					//Check level bonus
					if (gm.NewLevelBonus > newLevelBonus)
					{
						newLevelBonus = gm.NewLevelBonus;
					}

					if (gm.casinos != null && gm.casinos.Loaded && newLevelBonus > 0)
					{
						if (!dontShowNewLevel && newLevelBonus < gm.ActualLevel)
						{
							for (int i = (newLevelBonus + 1); i < gm.ActualLevel; i++)
							{
								if (!gm.levelBonuses.AreThereBonusesForLevel(i))
								{
									newLevelBonus = i;
								}
								else
								{
									break;
								}
							}

							if (gm.levelBonuses.AreThereBonusesForLevel(newLevelBonus+1))
							{
								windows.ShowWindow(WindowType.newLevel);
							}
							else
							{
								newLevelBonus++;
								//With the tutorials check, the first time the user goes to the last machine casino the level bonus is always introduced because no server info request is made
								tcp.Hit("getBonus", false, new string[] { "uid", gm.UserId, "lbonus", newLevelBonus.ToString() });
							}

							if (newLevelBonus > gm.NewLevelBonus)
							{
								gm.NewLevelBonus = newLevelBonus;
							}
						}
					}
				}

				while (GameManagerStatics.beforeTutorialSlideActive || string.IsNullOrEmpty(gm.UserId))
				{
					yield return new WaitForFixedUpdate();
				}

				yield return new WaitForSeconds(1.0f);
			}
		}

		public bool CheckTutorial(bool windowCheck)
		{
			bool showed = false;

			if (windowCheck)
			{
				if (tutorial != null && !windows.WindowOpened())
				{
					showed = tutorial.CheckShowTutorial();
				}
			}
			else
			{
				if (tutorial != null)
				{
					showed = tutorial.CheckShowTutorial();
				}
			}

			return showed;
		}

		bool CheckShowAd()
		{
			if (!wannaShowAd)
			{
				return false;
			}

			if (windows.WindowOpened())
			{
				return false;
			}

			if (LoadingController.LoadingVisible)
			{
				return false;
			}

			wannaShowAd = false;

			if (adChecking)
				return false;

			adChecking = true;
			var showAdType = gm.CheckShowAd();

			if (windows != null)
			{
				switch (showAdType)
				{
					case AdManager.ShowAdType.crossSellPromo:
						if (!windows.WindowOpened(WindowType.crossSellPromo))
						{
							windows.ShowWindow(WindowType.crossSellPromo);
						}
						break;
				}
			}

			adChecking = false;
			return showAdType != AdManager.ShowAdType.none;
		}

		void OnGetServerTime(XMLResultServerTime st)
		{

		}

		void OnGetBonus(XMLResultGetBonus gb)
		{
			tcp.UserInfoHit();
		}

		void OnPuchaseDoneEvent(string sit, int status)
		{
			if ((StoreItemValues)status == StoreItemValues.DONE)
			{
				tcp.UserInfoHit();
			}
		}

		void OnGetUserInfo(XMLResultUserInfo ui)
		{
			if (ui == null)
			{
				return;
			}

			gm.ActualLevel = ui.Level;
			actLevelWins = ui.ActLevelWin;
			actLevelSize = ui.ActLevelWinSize;
			dailyQuest.Setup(gm.ActualLevel, actLevelSize);

			bool refreshValues = true;

			if (GameManagerStatics.tournamentFinished.finished)
			{
				dontShowNewLevel = true;
				refreshValues = false;

				GameManagerStatics.tournamentFinished.finished = false;
				newDailyQuestXp += GameManagerStatics.tournamentFinished.winnings;

				winEffect.Show(GameManagerStatics.tournamentFinished.dollars, GameManagerStatics.tournamentFinished.winnings, true, () =>
				{
					RefreshValues();
				});
			}

			if ((((gm.ActualDollars != 0) && (gm.ActualDollars < ui.Dollars)) || ((gm.ActualWinnings != 0) && (gm.ActualWinnings < ui.Winnings))))
			{
				dontShowNewLevel = true;
				refreshValues = false;

				newDailyQuestXp += ui.Winnings - gm.ActualWinnings;

				winEffect.Show(ui.Dollars - gm.ActualDollars, ui.Winnings - gm.ActualWinnings, false, () =>
				{
					RefreshValues();
				});
			}

			gm.ActualWinnings = ui.Winnings;
			gm.ActualDollars = ui.Dollars;
			gm.ActualBricks = ui.Bricks;
			gm.ActualHourBonus = ui.HBonus;

			if (ui.LBonus > gm.NewLevelBonus)
			{
				gm.NewLevelBonus = ui.LBonus;
			}

			gm.ActualSuitcaseSpins = ui.SBonus;

			gm.GoldMedails = ui.GoldMedails;
			gm.SilverMedails = ui.SilverMedails;
			gm.BronzeMedails = ui.BronzeMedails;

			gm.LevelSelectBonusTimeNext = (int)ui.HourBonusTimeSeconds / 60;
			gm.boosts.ParseBoosts2(ui.Boosts2);
			if (!string.IsNullOrEmpty(ui.Boosts2))
			{
				gm.ActualBoostsValues = ui.Boosts2;
			}
			gm.boosts.ParseDailyBoosts(ui.DailyBoosts);
			gm.boosts.ParseCasinoData(ui.CasinoData);

			unreadMessages = ui.UnreadMessages;

			cardsForUpgradeText.text = gm.boosts.GetNumberOfUpgradableBoosts().ToString();

			if (!string.IsNullOrEmpty(ui.Boosts2))
			{
				EnableCardsIndicator(gm.boosts.GetNumberOfUpgradableBoosts() > 0);
			}

			if (myCardsWindow.gameObject.activeSelf)
			{
				myCardsWindow.RefreshPage();
			}

			messagesIndicator.gameObject.SetActive(unreadMessages > 0);
			userValuesValid = true;

			if (refreshValues)
			{
				RefreshValues();
			}

			if (gm.LastOpenedCasinoId != -1)
			{
				gm.LastOpenedCasinoId = -1;
				interier.HitForTournaments(true);
			}

			if (!string.IsNullOrEmpty(gm.PlayerName))
			{
				var names = gm.PlayerName.ToString().Split(' ');

				if (names.Length == 1)
				{
					if (names[0].Length > 10)
					{
						playerNameText.text = names[0].Substring(0, 10) + "...";
					}
					else
					{
						playerNameText.text = names[0];
					}
				}
				else if (names.Length > 1)
				{
					if (names[0].Length > 10)
					{
						playerNameText.text = names[0].Substring(0, 10) + "...";
					}
					else
					{
						playerNameText.text = names[0];
					}

					if (names[1].Length > 10)
					{
						playerNameText.text = playerNameText.text + '\n' + names[1].Substring(0, 10) + "...";
					}
					else
					{
						playerNameText.text = playerNameText.text + '\n' + names[1];
					}
				}
				else
				{
					playerNameText.text = gm.PlayerName;
				}
			}

			//Check new version
			if (CScriptableSingleton<VersionAssetMy>.Instance.IsThereANewVersion(ui.Version))
			{
				if (!windows.WindowOpened(WindowType.newVersion))
				{
					windows.ShowWindow(WindowType.newVersion);
				}
			}

			//Check user data reset value
			if (serverUserState != ServerUserState.none) // if it's being created when it receives the userInfo, skip
			{
				if (ui.ResetValue > gm.PlayerDataResetValue)
				{
					gm.PlayerDataResetValue = ConfigGame.playerDataResetWantedValue;
					PlayerPrefs.Save();

					exterier.InvalidateLocks();

					windows.ShowWindow(WindowType.resetInfoDialog, exterier.HitForCasinos);
				}
			}

			//We are ready to show the second casino after level bonus (this is, the first non-tutorial level bonus )
			if (ui.LBonus >= 5 && ui.LBonus < 7 && ui.LBonus == gm.NewLevelBonus)
			{
				ShowSecondNonTutorialCasino();
			}
		}

		void ShowSecondNonTutorialCasino()
		{
			//similar to OnGetUserInfo()
			if (!windows.WindowOpenedAndActive()
				&& GameManagerStatics.actualBookmark == Bookmarks.casinos
				&& GameObject.FindGameObjectWithTag("tut_TutorialNextCasino") != null)
			{
				if (!Storage.GetBool("tut_tut_TutorialNextCasinoStart")
					|| !Storage.GetBool("tut_tut_TutorialNextCasinoClickStart"))
				{
					Storage.SetBool("tut_tut_TutorialNextCasinoStart", false);
					Storage.SetBool("tut_tut_TutorialNextCasinoClickStart", false);

					var go = GameObject.FindGameObjectWithTag("tut_TutorialNextCasino");
					go.tag = "tut_TutorialNextCasinoStart";

					if (interier.gameObject.activeSelf)
					{
						exterier.casinosGroup.SetLocalPositionX(firstCasinoPositionX);
						GoToWelcomeScene();
					}

					StartCoroutine(ShowSecondCasinoTween());
				}
			}
		}

		void OnGetHistory(XMLResultTournamentHistory th)
		{
			if (th == null)
			{
				return;
			}

			if (th.tournaments.Count == 0)
			{
				return;
			}

			List<string> lst = new List<string>();

			foreach (var tournament in th.tournaments)
			{
				lst.Add(tournament.Id);
			}

			string ids = Utils.JoinValues(lst, ",");
			tcp.Hit("deleteHistory", false, new string[] { "uid", gm.UserId, "ids", ids });
		}

		void OnGetMessages(XMLResultMessages messages)
		{
			unreadMessages = messages.UnreadMessages;
			messagesIndicator.gameObject.SetActive(unreadMessages > 0);
			RefreshValues();
		}

		void OnReconnected()
		{
			if (tcp.CanHit())
			{
				//Update tutorial values in case there's not values for that user in the server ( tutorialGameValues.SentToServer == false )
				if (!gm.tutorialGameValues.SentToServer)
				{
					gm.tutorialGameValues.Load();
					gm.tutorialGameValues.SendToServer();
				}
				tcp.UserInfoHit();
				CSingleton<Store>.Instance.CheckShopHit();
			}
		}

		void OnSocketConnectError()
		{
			Debug.Log("#### OnSocketConnectError");
		}

		void TweenWinnings(long fromWinnings, long toWinnings, long levelSize, System.Action OnEnd = null)
		{
			LeanTween.value(levelProgressText.gameObject, w =>
			{
				levelProgressText.text = string.Format("{0} / {1}", Utils.GetNumber((int)w), Utils.GetNumber(levelSize));
			}, fromWinnings, toWinnings, 0.6f).setOnComplete(OnEnd);

			float from = ((1.0f / levelSize) * fromWinnings);
			float to = ((1.0f / levelSize) * toWinnings);

			int progressTo = Mathf.RoundToInt(to * 100.0f);
			if (progressTo != lastLevelProgress)
			{
				lastLevelProgress = progressTo;
				LeanTween.value(levelProgress.gameObject,
					SetLevelProgress,
					from,
					to, 0.6f).setEase(LeanTweenType.easeInOutQuad);
			}
		}

		void TweenExtraWinnings()
		{
			if (actLevelWins != lastWinnings)
			{
				TweenWinnings(lastWinnings, actLevelWins, actLevelSize, () =>
				{
					dontShowNewLevel = false;
				});
			}

			lastWinnings = actLevelWins;
		}

		public void RefreshValues()
		{
			if (!userValuesValid)
			{
				return;
			}

			if (lastLevel == 0)
			{
				levelText.text = CSingleton<CTranslation>.Instance.GetText("Base.Level", gm.ActualLevel);
				TweenExtraWinnings();

				lastLevel = gm.ActualLevel;
				lastLevelSize = actLevelSize;
			} else if (lastLevel != (int)(gm.ActualLevel)) {
				TweenWinnings(lastWinnings, lastLevelSize, lastLevelSize, () =>
				{
					levelText.text = CSingleton<CTranslation>.Instance.GetText("Base.Level", gm.ActualLevel);
					TweenExtraWinnings();
				});

				lastLevel = gm.ActualLevel;
				lastWinnings = 0;
				lastLevelSize = actLevelSize;
			}
			else
			{
				TweenExtraWinnings();
			}

			if (newDailyQuestXp > 0)
			{
				dailyQuest.AddExperience(newDailyQuestXp);
				newDailyQuestXp = 0;
			}

			if (gm.ActualDollars != lastDollars)
			{
				actualDollarsText.AnimateWithScaleCheck(0.6f, lastDollars, gm.ActualDollars, 160.0f, 0.7f);
				lastDollars = gm.ActualDollars;
			}

			if (gm.ActualBricks != lastBricks)
			{
				actualBrickText.AnimateWithScaleCheck(0.6f, lastBricks, gm.ActualBricks, 100.0f, 0.9f);
				lastBricks = gm.ActualBricks;
			}

			if (gm.ActualSuitcaseSpins != lastSuitSpins)
			{
                lastSuitSpins = gm.ActualSuitcaseSpins;

				suitcaseSpinsText.AnimateWithScaleCheck(0.6f, 0, gm.ActualSuitcaseSpins, 50.0f, 0.8f);
			}

			if (unreadMessages != lastMessageNum)
			{
				lastMessageNum = unreadMessages;
				unreadMessagesText.AnimateTextMesh(0.6f, 0, unreadMessages);
			}
		}

		void SetLevelProgress(float pc)
		{
			levelProgress.ClipRect = new Rect(0.0f, 0.0f, pc, 1.0f);
		}

		void GoToWelcomeScene()
		{
			if (interier.gameObject.activeSelf && goWelcomeButton.UIItem.enabled)
			{
				WannaShowCasinoHouses();
			}
		}

		public override void LoadLevelSelectScene()
		{

		}

		void OnStartWindowShowEvent(WindowType tp)
		{
			if (profileMenu.Visible())
			{
				profileMenu.Hide();
			}
		}

		void ShowProfile()
		{
			if (gm.casinos != null && !gm.casinos.Loaded)
			{
				return;
			}

			if (profileMenu.Visible())
			{
				profileMenu.Hide();
			}
			else
			{
				profileMenu.Show();
			}
		}

		public void ShowDollarsMenu()
		{
			windowBookmarks.TryOpenShopDollars();
		}

		public void ShowBricksMenu()
		{
			windowBookmarks.TryOpenShopBricks();
		}

        public void WannaShowCasino(int casionID)
        {
            interier.CasinoID = casionID; //This should be before everything to avoid Loading window showing wrong tournaments

            goWelcomeButton.EnableButton(false);
            goWelcomeButton.UIItem.enabled = false;

            casinoCamera.AssignRaycastLayerMask((LayerMask)0);
            windows.uiCamera.AssignRaycastLayerMask((LayerMask)0);

            if (exterierSound.isPlaying)
            {
                exterierSound.FadeOut(0.6f, () => exterierSound.Stop());
            }

            vignette.darkness = 0;
            vignette.enabled = true;
            exterier.enabled = false;

            LeanTween.value(vignette.gameObject, d =>
            {
                vignette.darkness = d;
            }, 0, 100, 0.6f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(DoShowMachines);
        }

        void DoShowMachines()
        {
            exterier.enabled = true;

            exterier.gameObject.Deactivate();
            interier.gameObject.Activate();

            LeanTween.value(vignette.gameObject, d =>
            {
                vignette.darkness = d;
            }, 100, 0, 0.6f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnCasinoShown);
        }

        void OnCasinoShown()
        {
            interierSound.FadeIn("interierSound", 0.6f);
            interierSound.Play();

            vignette.enabled = false;

            casinoCamera.AssignRaycastLayerMask(1 << casinoLayer);
            windows.uiCamera.AssignRaycastLayerMask(-1);

            goWelcomeButton.EnableButton(true);
            goWelcomeButton.enabled = true;
        }

        public void WannaShowTutorialCasino()
        {
            goWelcomeButton.EnableButton(false);
            goWelcomeButton.UIItem.enabled = false;

            casinoCamera.AssignRaycastLayerMask((LayerMask)0);

            var tutorialLayer = LayerMask.NameToLayer("tutorial");
            windows.uiCamera.AssignRaycastLayerMask(1 << tutorialLayer);

            if (exterierSound.isPlaying)
            {
                exterierSound.FadeOut(0.6f, () => exterierSound.Stop());
            }

            vignette.darkness = 0;
            vignette.enabled = true;
            exterier.enabled = false;

            LeanTween.value(vignette.gameObject, d =>
            {
                vignette.darkness = d;
            }, 0, 100, 0.6f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(DoShowMachinesTutorial);
        }

        void DoShowMachinesTutorial()
        {
            var tutorialLayer = LayerMask.NameToLayer("tutorial");
            windows.uiCamera.AssignRaycastLayerMask(1 << tutorialLayer);

            exterier.enabled = true;

            exterier.gameObject.Deactivate();

            tutorialCasino.SetLocalPositionZ(-3);
            tutorialCasino.SetActive(true);

            LeanTween.value(vignette.gameObject, d =>
            {
                vignette.darkness = d;
            }, 100, 0, 0.6f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnCasinoShownTutorial);
        }

        void OnCasinoShownTutorial()
        {
            var tutorialLayer = LayerMask.NameToLayer("tutorial");
            windows.uiCamera.AssignRaycastLayerMask(1 << tutorialLayer);

            tutorialCasinoAudio.FadeIn("interierSound", 0.6f);
            tutorialCasinoAudio.Play();

            vignette.enabled = false;

            casinoCamera.AssignRaycastLayerMask(1 << casinoLayer);
        }

        void WannaShowCasinoHouses()
        {
            goWelcomeButton.EnableButton(false);
            goWelcomeButton.UIItem.enabled = false;

            casinoCamera.AssignRaycastLayerMask((LayerMask)0);

            vignette.darkness = 0;
            vignette.enabled = true;

            if (interierSound.isPlaying)
            {
                interierSound.FadeOut(0.6f, () => interierSound.Stop());
            }

            LeanTween.value(vignette.gameObject, d =>
            {
                vignette.darkness = d;
            }, 0, 100, 0.6f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(DoShowCasinoHouses);
        }

        void DoShowCasinoHouses()
        {
            exterier.gameObject.Activate();
            interier.gameObject.Deactivate();

            LeanTween.value(vignette.gameObject, d =>
            {
                vignette.darkness = d;
            }, 100, 0, 0.6f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnCasinoHousesShown);
        }

        void OnCasinoHousesShown()
        {
            exterierSound.FadeIn("exterierSound", 0.6f);
            exterierSound.Play();

            if (tcp.CanHit())
            {
                tcp.UserInfoHit();
            }

            vignette.enabled = false;

            casinoCamera.AssignRaycastLayerMask(1 << casinoLayer);

            if (!windows.WindowOpened())
            {
                gm.CheckShowAd();
            }
        }

        public void InitSoundSettings()
        {
            AudioListener.volume = Utils.GetBoolPref("settings_sounds", true) ? 1 : 0;
        }

        public void InitNotifications()
        {
            if (!Utils.GetBoolPref("settings_notifications", true))
            {
                Notifications.CancalAllNotifications();
            }
        }

        public void SetActualDollarsText(long value)
        {
            actualDollarsText.text = value.ToString();
        }

        public void SetActualBricksText(long value)
        {
            actualBrickText.text = value.ToString();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            windows = null;
            loading = null;
            playerPicture = null;
            interierSound = null;
            exterierSound = null;
            shopEvents = null;

            if (tutorial)
            {
                tutorial.OnTutorialStartShowEvent -= OnTutorialStartShow;
                tutorial.OnTutorialShownEvent -= OnTutorialShown;
                tutorial.OnTutorialHiddenEvent -= OnTutorialHidden;
            }
        }

		private enum ServerUserState
		{
			none,
			ok,
			notExits
		}
    }
}

namespace TELRELOR
{
	public partial class LevelSelectController
	{
		/// <summary>
		/// New installation: the casinos slide from the last one to the first while the vignette
		/// clears, then the toolbars come in. Input and the tutorial wait until it ends.
		/// </summary>
		IEnumerator AnimateFirstCasinos()
		{
			GameManagerStatics.beforeTutorialSlideActive = true;
			DisableCameraAndLayers();

			while (LoadingController.LoadingVisible)
			{
				yield return new WaitForSeconds(0.2f);
			}

			LeanTween.moveLocalX(exterier.casinosGroup, firstCasinoPositionX, 3.0f).setEase(LeanTweenType.easeInOutQuad);
			LeanTween.value(vignette.gameObject, SetVignetteDarkness, 50.0f, 0.0f, 3.0f).setEase(LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds(3.0f);

			exterierShade.SetActive(false);
			vignette.enabled = false;
			LeanTween.value(toolbarUp.gameObject, toolbarUp.SetOffsetY, 200.0f, 0.0f, 0.5f).setEase(LeanTweenType.easeInOutQuad);
			LeanTween.value(toolbarDown.gameObject, toolbarDown.SetOffsetY, -200.0f, 0.0f, 0.5f).setEase(LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds(0.5f);

			windows.EnableDisabledCameras(true);
			windows.uiCamera.AssignRaycastLayerMask(-1);
			gm.FirstCasinosAnimationShown = true;
			GameManagerStatics.beforeTutorialSlideActive = false;
		}

		/// <summary>
		/// After the first casino houses are back, the casinos slide to the second one, its tutorial
		/// lock fades away with stars and the bubble shows; the tutorial then points at it.
		/// </summary>
		IEnumerator ShowSecondCasinoTween()
		{
			GameManagerStatics.beforeTutorialSlideActive = true;
			DisableCameraAndLayers();

			while (LoadingController.LoadingVisible)
			{
				yield return new WaitForSeconds(0.2f);
			}

			// The switch from the casino inside to the houses takes 1.2 s.
			yield return new WaitForSeconds(1.2f);

			LeanTween.moveLocalX(exterier.casinosGroup, secondCasinoPositionX, 1.5f).setEase(LeanTweenType.easeInOutQuad);
			yield return new WaitForSeconds(1.5f);

			tutorialAudio.Play();
			starsParticleSystem.Play();
			tutorialLockGroupAlpha.Hide(tutorialLockGroup.Deactivate, 1.0f, 0.0f, 0.5f);
			tutorialCasino2Bubble.Activate();
			yield return new WaitForSeconds(0.5f);

			windows.EnableDisabledCameras(true);
			windows.uiCamera.AssignRaycastLayerMask(-1);
			GameManagerStatics.beforeTutorialSlideActive = false;
		}
	}
}
