using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Unity's part: the game server's stand-in on this machine, the scenes and prefabs built in code, and the first
	/// scene loaded. Components are named by type, as a scene file names its scripts.
	/// </summary>
	public static class Scenes
	{
		public const string Loader = "loader";
		public const string LevelSelect = "levelSelect";
		public const string Game = "game";

		static readonly string[] Layers = { "casino", "window", "disabled", "disabledBonusGame", "tutorial", "loading" };


		static Dictionary<System.Reflection.FieldInfo, object> startStatics = new Dictionary<System.Reflection.FieldInfo, object>();

		static void ResetStatics(System.Reflection.Assembly assembly)
		{
			var fields = assembly.GetTypes().Where(t => !t.ContainsGenericParameters && t != typeof(EngineHost) && t.Namespace != "GameServer")
				.SelectMany(t => t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
				.Where(f => !f.IsLiteral).ToList();
			foreach (var f in fields.Where(f => !f.IsInitOnly))
			{
				if (!startStatics.ContainsKey(f))
				{
					startStatics[f] = f.GetValue(null);
				}
				f.SetValue(null, startStatics[f]);
			}
			foreach (var f in fields.Where(f => f.IsInitOnly && f.GetValue(null) is System.Collections.ICollection))
			{
				f.FieldType.GetMethod("Clear", Type.EmptyTypes)?.Invoke(f.GetValue(null), null);
			}
		}

		/// <summary>The server stand-in that the running game talks to.</summary>
		public static GameServer.Server Server { get; private set; }

		/// <summary>
		/// Starts the server stand-in on the port of the game's settings (src/Resources/server.xml; 0 for any free
		/// port, which a test uses), points the game at it, registers the scenes and loads the first one.
		/// </summary>
		public static IDisposable Start(bool anyPort = false)
		{
			EngineHost.Reset();
			// A fresh start of the program: the static values of the game and of the stand-ins go back to those the
			// program started with, and their static lists are emptied.
			ResetStatics(GameType("GameManager").Assembly);
			ResetStatics(typeof(EngineHost).Assembly);
			XElement settings = XElement.Load(Path.Combine(EngineHost.ResourcesPath, "server.xml"));
			int port = anyPort ? 0 : (int)settings.Element("port");
			Server = new GameServer.Server();
			port = Server.Start(port, anyPort ? 0 : port + 1);
			Component tcp = Singleton("TCPConnection");
			tcp.GetType().GetField("port").SetValue(tcp, port);
			for (int i = 0; i < Layers.Length; i++)
			{
				EngineHost.AddLayer(Layers[i], 8 + i);
			}
			EngineHost.RegisterScene(LevelSelect, BuildLevelSelect);
			EngineHost.RegisterScene(Game, BuildGame);
			EngineHost.RegisterScene(Loader, BuildLoader);
			EngineHost.RegisterPrefab("newVersionWindow", () => Prefab("NewVersionWindow"));
			EngineHost.RegisterPrefab("buyBricksWindow", BuyBricksWindow);
			EngineHost.RegisterPrefab("crossSellPromo", () => Prefab("CrossSellPromo"));
			// The cross-promotion's list comes from the server stand-in's HTTP port.
			Component promo = Singleton("SolvoTix.CPromoManager");
			Set(promo, "promoUrl", Server.BundleBaseUrl + "promo");
			// The bonus games that machines.xml names, each a window of its class with its game's name.
			foreach (string[] game in new[] { new[] { "wheel", "BonusGameWheel" }, new[] { "chest", "BonusGameChest" }, new[] { "cleopatra", "BonusGameCleopatra" },
				new[] { "tomb", "BonusGameTomb" }, new[] { "vampire", "BonusGameVampireTip" }, new[] { "zombie", "BonusGameZombie" } })
			{
				EngineHost.RegisterPrefab("bonusGames/" + game[0], () =>
				{
					GameObject go = BonusGame(game[1]);
					Set(go.GetComponent(GameType(game[1])), "gameName", game[0]);
					return go;
				});
			}
			// Machine bundles and the settings' links come from the server stand-in's HTTP port: urls.xml's paths on it.
			object urls = GameType("GameManager").GetField("urls").GetValue(Singleton("GameManager"));
			XElement urlsFile = XElement.Load(Path.Combine(EngineHost.ResourcesPath, "urls.xml"));
			foreach (XAttribute value in urlsFile.Elements("url").Attributes("value"))
			{
				value.Value = Server.BundleBaseUrl + new Uri(value.Value).PathAndQuery.TrimStart('/');
			}
			urls.GetType().GetMethod("Load").Invoke(urls, new object[] { urlsFile });
			EngineHost.LoadFirstScene(LevelSelect);
			return new Session();
		}

		class Session : IDisposable
		{
			public void Dispose()
			{
				EngineHost.Reset();
				Server.Stop();
			}
		}

		public static Type GameType(string name)
		{
			return Type.GetType("TELRELOR." + name + ", TELRELOR") ?? Type.GetType(name + ", TELRELOR");
		}

		static Component Singleton(string name)
		{
			Type t = GameType(name);
			Type singleton = Type.GetType("SolvoTix.CSingleton`1, TELRELOR").MakeGenericType(t);
			return (Component)singleton.GetProperty("Instance").GetValue(null);
		}

		/// <summary>An inactive root object with the named component, if the game has that class.</summary>
		static Component Root(List<GameObject> roots, string type, string name = null, string tag = null, string layer = null)
		{
			Type t = GameType(type);
			var go = new GameObject(name ?? type);
			go.SetActive(false);
			if (tag != null)
			{
				go.tag = tag;
			}
			if (layer != null)
			{
				go.layer = LayerMask.NameToLayer(layer);
			}
			roots.Add(go);
			return t == null ? null : go.AddComponent(t);
		}

		static Camera MainCamera(List<GameObject> roots)
		{
			var go = new GameObject("Main Camera") { tag = "MainCamera" };
			go.SetActive(false);
			roots.Add(go);
			// As a tk2d camera: a world unit is a screen pixel.
			Camera camera = go.AddComponent<Camera>();
			camera.orthographicSize = Screen.height / 2f;
			go.AddComponent<tk2dUICamera>();
			return camera;
		}

		/// <summary>The parts that the game's prefabs hold beside a component, which its code takes with GetComponent.</summary>
		static Builder Prefabs(params Component[] shared)
		{
			var b = new Builder().Share(shared.Where(c => c != null).ToArray())
				.Companions("tk2dUIItem", typeof(BoxCollider))
				.Companions("Highlight", typeof(MeshRenderer))
				.Companions("DragObject", typeof(BoxCollider), typeof(tk2dUIItem))
				.Companions("DisabledButton", typeof(tk2dUIItem), typeof(tk2dUIUpDownButton))
				.Companions("RiskGame", GameType("AlphaHelper"), typeof(AudioSource), typeof(tk2dSprite))
				.Companions("ProfileMenu", GameType("AlphaHelper"), typeof(tk2dUIItem))
				.Companions("Card", typeof(tk2dSprite))
				.Companions("LevelSelectMachine", GameType("AlphaHelper"), typeof(tk2dCameraAnchor), GameType("BundleDownloader"))
				.Companions("LevelSelectMachineTutorial", GameType("AlphaHelper"));
			foreach (string t in new[] { "TextMeshSized", "tk2dTextMeshTranslation", "FPSDisplay" })
			{
				b.Companions(t, typeof(tk2dTextMesh));
			}
			foreach (string t in new[] { "ButtonBasic", "BuyBricksItem" })
			{
				b.Companions(t, typeof(tk2dUIItem));
			}
			foreach (string t in new[] { "AutoSpinMenu", "BuyOfferMenu", "DragItem", "NeedChipsBubble", "SmileysMenu", "WindowGame" })
			{
				b.Companions(t, GameType("AlphaHelper"));
			}
			foreach (string t in new[] { "AudioAction", "BonusGameCleopatra", "CoinsEffect", "Cup", "Interier", "TournamentGame", "WindowGameSelect" })
			{
				b.Companions(t, typeof(AudioSource));
			}
			foreach (string t in new[] { "HighlightTimer", "SpinButton" })
			{
				b.Companions(t, GameType("Highlight"));
			}
			b.Companions("SpinButton", GameType("Highlight"), typeof(tk2dUIItem), typeof(tk2dSprite)).Companions("LineWinHighlight", typeof(tk2dSlicedSprite))
				.ListCount("Machine.slots", 15).ListCount("AutoSpinMenu.roundButtons", 4);
			return b;
		}

		/// <summary>A prefab that the code loads by name: its component, filled as in a scene.</summary>
		static GameObject Prefab(string type)
		{
			var go = new GameObject(type);
			go.SetActive(false);
			Component window = go.AddComponent(GameType(type));
			// A copy is made for each showing: it goes when it hides, and it comes with the shade.
			Set(window, "wannaDestroy", true);
			Set(window, "showShade", true);
			Prefabs().Fill(go);
			return go;
		}

		/// <summary>A bonus game's window as its prefab holds it: hearts (the wheel has none), an OK button, and each game's parts.</summary>
		static GameObject BonusGame(string type)
		{
			var go = new GameObject(type);
			go.SetActive(false);
			Component game = go.AddComponent(GameType(type));
			Set(game, "wannaDestroy", true);
			if (go.GetComponent<AudioSource>() == null)
			{
				go.AddComponent<AudioSource>();
			}
			var ok = new GameObject("okButton", typeof(BoxCollider), typeof(tk2dUIItem)) { tag = "okButton" };
			ok.transform.SetParent(go.transform, false);
			Prefabs().ListCount(type + ".hearts", type == "BonusGameWheel" ? 0 : 3).Use("Chest.gameSelectObject", GameType("BonusGameChest"))
				.ListCount("BonusGameCleopatra.cups", 4).ListCount("BonusGameCleopatra.cupHighlights", 4)
				.ListCount("TryController.separators", 2).ListCount("TryController.eyes", 3).Fill(go);
			// A cup is clicked on its cup sprite.
			foreach (Component cup in go.GetComponentsInChildren<Component>(true).Where(c => GameType("Cup").IsInstanceOfType(c)))
			{
				((Component)Get(cup, "cup")).gameObject.AddComponent<tk2dUIItem>();
			}
			// The tomb's rows show their prizes, and its win effect is a particle system.
			Transform rows = go.transform.Find("rows");
			for (int i = 1; rows != null && i <= 10; i++)
			{
				var row = new GameObject("row" + i);
				row.transform.SetParent(rows, false);
				new GameObject("rightText", typeof(tk2dTextMesh)).transform.SetParent(row.transform, false);
			}
			go.transform.Find("CFX_EffectPrefab")?.gameObject.AddComponent<ParticleSystem>();
			// The vampire's risk button shows its state on its up sprite.
			foreach (tk2dUIUpDownButton button in go.GetComponentsInChildren<tk2dUIUpDownButton>(true))
			{
				button.upStateGO.AddComponent<tk2dSprite>();
			}
			return go;
		}

		/// <summary>The window of brick packs, loaded by name; its hot deal menu points back at it.</summary>
		static GameObject BuyBricksWindow()
		{
			var go = new GameObject("buyBricksWindow") { tag = "buyBricksWindow" };
			go.SetActive(false);
			Component window = go.AddComponent(GameType("BuyBricksWindow"));
			Set(window, "wannaDestroy", true);
			Set(window, "showShade", true);
			var menu = new GameObject("normalMenu");
			menu.transform.SetParent(go.transform, false);
			Set(window, "normalMenu", menu);
			Builder builder = Prefabs();
			BrickPacks(menu.transform, builder);
			builder.Fill(go);
			return go;
		}

		/// <summary>A BuyBricksItem tile for each brick pack of src/Resources/store.xml, named by its id.</summary>
		static void BrickPacks(Transform parent, Builder builder)
		{
			var ids = XElement.Load(Path.Combine(EngineHost.ResourcesPath, "store.xml")).Elements("item").Select(x => (string)x.Attribute("id")).ToList();
			for (int i = 0; i < ids.Count; i++)
			{
				var tile = new GameObject(ids[i]);
				tile.transform.SetParent(parent, false);
				Component item = tile.AddComponent(GameType("BuyBricksItem"));
				Set(item, "itemID", ids[i]);
				Set(item, "localIndex", i);
				builder.Fill(tile);
			}
		}

		/// <summary>Windows wait hidden in the scene until they are shown; SuitcaseOpening stays active (its Start inits it and hides its parts).
		/// The pop-up windows that Windows shows come with its shade (the suitcase opening has its own), hidden while none is up.</summary>
		static void HideWindows(List<GameObject> roots)
		{
			foreach (Component windows in roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).Where(c => c.GetType() == GameType("Windows")).ToList())
			{
				foreach (var f in windows.GetType().GetFields().Where(f => f.FieldType == GameType("Window")))
				{
					var popUp = (Component)f.GetValue(windows);
					if (popUp != null && popUp.GetType().Name != "SuitcaseOpening")
					{
						Set(popUp, "showShade", true);
					}
				}
				((Component)Get(windows, "shade")).gameObject.SetActive(false);
			}
			foreach (Component window in roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).Where(c => GameType("Window").IsInstanceOfType(c) && c.GetType().Name != "SuitcaseOpening").ToList())
			{
				Set(window, "wannaDeactivate", true);
				window.gameObject.SetActive(false);
			}
		}

		/// <summary>A window's close button on the given layer, as the prefab wires it (tk2dUIItem's message to HideWindow).</summary>
		static void CloseButton(Component window, int layer)
		{
			var close = new GameObject("closeButton", typeof(BoxCollider), typeof(tk2dUIItem)) { layer = layer };
			close.transform.SetParent(window.transform, false);
			close.GetComponent<tk2dUIItem>().OnClick += () => window.GetType().GetMethod("HideWindow", Type.EmptyTypes).Invoke(window, null);
		}

		static object Get(Component c, string field)
		{
			return c.GetType().GetField(field).GetValue(c);
		}

		static void Set(Component c, string field, object value)
		{
			c.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(c, value);
		}

		static void Activate(Builder builder, List<GameObject> roots)
		{
			foreach (GameObject go in roots)
			{
				builder?.Fill(go);
			}
			EngineHost.ActivateScene(roots);
		}

		static void Shared(List<GameObject> roots)
		{
			if (GameObject.FindGameObjectWithTag("loading") == null)
			{
				Component loading = Root(roots, "LoadingController", tag: "loading", layer: "loading");
				UnityEngine.Object.DontDestroyOnLoad(loading);
			}
		}

		static void BuildLevelSelect()
		{
			var roots = new List<GameObject>();
			MainCamera(roots);
			Shared(roots);
			var shared = new List<Component>
			{
				Root(roots, "Windows", tag: "windows", layer: "window"),
				Root(roots, "Interier", tag: "interier", layer: "casino"),
				Root(roots, "Exterier", layer: "casino"),
				Root(roots, "FCB", tag: "FCB"),
				Root(roots, "Tutorial", layer: "tutorial"),
				Root(roots, "LevelSelectController", tag: "sceneController"),
			};
			// The tutorial wakes after the controller, whose Awake loads the lobby's tutorial steps (after a game, too).
			roots.Remove(shared[4].gameObject);
			roots.Add(shared[4].gameObject);
			// The dialog that shows while the server connection is lost.
			Root(roots, "LostConnectionDialog", layer: "window");
			// The scene's cameras: references to a camera or a UI camera are the main camera's, the casino camera's are set below.
			var casinoCamera = new GameObject("casinoCamera", typeof(Camera), typeof(tk2dUICamera));
			casinoCamera.SetActive(false);
			roots.Add(casinoCamera);
			var builder = Prefabs(shared.ToArray()).Share(roots[0].GetComponent<tk2dUICamera>(), roots[0].GetComponent<Camera>())
				.ListCount("Exterier.casinos", 6).ListCount("Interier.backgrounds", 6)
				.ListCount("WinEffect.dollarsIcons", 3).ListCount("WinEffect.winsIcons", 3)
				.ListCount("MyCardsWindow.boostItems", 6).ListCount("MyCardsWindow.buttonsGroup", 6)
				.Use("Windows.newLevel", GameType("NewLevelWindow")).Use("Windows.suitcaseOpening", GameType("SuitcaseOpening"))
				.Use("Windows.dialog", GameType("DialogVindow")).Use("Windows.cardInfo", GameType("MyCardInfoWindow"))
				.Use("Windows.shopInfo", GameType("ShopInfoWindow"))
				.ListCount("WindowBookmarks.hideObjects", 0).ListCount("WindowBookmarks.buttonsToggle", 5).ListCount("WindowBookmarks.bookmarks", 5)
				.ListCount("ProfileMenu.items", 2).ListCount("NewLevelWindow.items", 2).ListCount("NewLevelWindow.lights", 2)
				.ListCount("LevelSelectMachineTutorial.backgroundHolders", 6).ListCount("ShopWindow.shopPages", 4).ListCount("ShopWindow.buttonsGroup", 0).ListCount("CardsPage.cards", 3)
				.ListCount("SuitcaseOpening.blinkStars", 3).ListCount("SuitcaseOpening.openStars", 3);
			foreach (GameObject go in roots)
			{
				builder.Fill(go);
			}
			Component exterier = shared[2];
			if (exterier != null)
			{
				var casinos = (System.Collections.IList)Get(exterier, "casinos");
				for (int i = 0; i < casinos.Count; i++)
				{
					Set((Component)casinos[i], "casinoId", i);
					// The houses stand along the street group, the first at its start and the last 4610 further.
					((Component)casinos[i]).transform.SetParent(((GameObject)Get(exterier, "casinosGroup")).transform, false);
					((Component)casinos[i]).transform.localPosition = new Vector3(44f + i * 4566f / (casinos.Count - 1), 0f, 0f);
				}
				((GameObject)Get(exterier, "casinosGroup")).transform.localPosition = new Vector3(-44f, 0f, 0f);
			}
			// The tabs: shop, my cards, casinos (the street, shown), messages and settings.
			Component tabs = (Component)Get(shared[5], "windowBookmarks");
			tabs.transform.SetParent(shared[5].transform, false);
			((Component)Get(shared[5], "timeBonus")).transform.SetParent(shared[5].transform, false);
			var pages = (Array)Get(tabs, "bookmarks");
			pages.SetValue(Get(tabs, "shopWindow"), 0);
			// The shop's rewarded video button.
			var videoShop = new GameObject("rewardedVideoShop");
			videoShop.transform.SetParent(((Component)Get(tabs, "shopWindow")).transform, false);
			builder.Fill(videoShop.AddComponent(GameType("RewardedVideoShop")).gameObject);
			pages.SetValue(Get(shared[5], "myCardsWindow"), 1);
			var settingsObject = new GameObject("settings");
			settingsObject.transform.SetParent(tabs.transform, false);
			Component settings = settingsObject.AddComponent(GameType("SettingsWindow"));
			// Settings refresh the lobby's one profile menu.
			Component profile = (Component)Get(shared[5], "profileMenu");
			builder.Share(profile.gameObject.AddComponent(GameType("ProfileMenu")));
			builder.Fill(settings.gameObject);
			pages.SetValue(settings, 4);
			var messagesObject = new GameObject("messages");
			messagesObject.transform.SetParent(tabs.transform, false);
			Component messages = messagesObject.AddComponent(GameType("MessagesWindow"));
			builder.Fill(messages.gameObject);
			pages.SetValue(messages, 3);
			// The tabs stand in the lobby, the my cards page among them.
			tabs.gameObject.SetActive(false);
			tabs.transform.SetParent(null, false);
			roots.Add(tabs.gameObject);
			((Component)pages.GetValue(1)).transform.SetParent(tabs.transform, false);
			((tk2dUIToggleButton)((Array)Get(tabs, "buttonsToggle")).GetValue(2)).IsOn = true;
			((GameObject)Get(tabs, "toolbarDownCover")).SetActive(false);
			// The shop's pages: the day's cards, the suitcases (the page's items show myCasino's suitcases 2, 1, 0), dollars,
			// and the brick packs (the video for bricks is the shop's one rewardedVideoShop above).
			var shopPages = (GameObject[])Get((Component)Get(tabs, "shopWindow"), "shopPages");
			string[] pageParts = { "CardsPage", "SuitcasePage", null, null };
			for (int i = 0; i < shopPages.Length; i++)
			{
				shopPages[i].AddComponent(GameType("AlphaHelper"));
				Component page = pageParts[i] == null ? null : shopPages[i].AddComponent(GameType(pageParts[i]));
				for (int k = 1; i == 1 && k <= 3; k++)
				{
					var itemObject = new GameObject("suitcaseItem" + k);
					itemObject.transform.SetParent(shopPages[i].transform, false);
					Component item = itemObject.AddComponent(GameType("SuitcaseShopItem"));
					Set(item, "suitcaseType", Enum.Parse(GameType("Suitcase").GetNestedType("Type"), new[] { "large", "silver", "gold" }[k - 1]));
					Set(item, "suitcaseShopPage", page);
					builder.Fill(item, 1);
					Set(page, "suitcaseItem" + k, item);
				}
				for (int k = 1; i == 2 && k <= 3; k++)
				{
					var itemObject = new GameObject("dollarsItem" + k);
					itemObject.transform.SetParent(shopPages[i].transform, false);
					Component item = itemObject.AddComponent(GameType("DollarShopItem"));
					Set(item, "xmlIndex", k - 1);
					builder.Fill(item, 1);
				}
				if (page != null)
				{
					builder.Fill(page, 1);
				}
			}
			BrickPacks(shopPages[3].transform, builder);
			// The shop takes no swipes while a suitcase opens.
			Set((Component)Get(tabs, "shopWindow"), "suitcase", ((Component)Get((Component)Get(shared[0], "suitcaseOpening"), "suitcase")).gameObject);
			((Component)Get(shared[0], "suitcaseOpening")).transform.SetParent(shared[0].transform, false);
			// The opening's item holds its icons, info, title and number, the number its text, the suitcase's tag its count.
			Component opening = (Component)Get(shared[0], "suitcaseOpening");
			foreach (string part in new[] { "moneyIcon", "boostsIcon", "info", "title", "number" })
			{
				((Component)Get(opening, part)).transform.SetParent(((GameObject)Get(opening, "item")).transform, false);
			}
			((Component)Get(opening, "numberText")).transform.SetParent(((Component)Get(opening, "number")).transform, false);
			((Component)Get(opening, "suitcaseTagNumber")).transform.SetParent(((Component)Get(opening, "suitcaseTag")).transform, false);
			builder.Fill(profile.gameObject);
			profile.gameObject.SetActive(false);
			// The tutorial casino: its button on the street (the first step's target) takes the player inside, where
			// its tournament tile stands, both on the tutorial layer. The win icon, the suitcase and the tabs are
			// tutorial targets too.
			int tutorialLayer = LayerMask.NameToLayer("tutorial");
			Component controller = shared[5];
			var tutorialButton = (GameObject)Get(controller, "tutorialCasinoButton");
			tutorialButton.tag = "tut_casino01";
			tutorialButton.layer = tutorialLayer;
			tutorialButton.AddComponent<BoxCollider>();
			tutorialButton.AddComponent<tk2dUIItem>().OnClick += () => controller.GetType().GetMethod("WannaShowTutorialCasino").Invoke(controller, null);
			var tutorialCasino = (GameObject)Get(controller, "tutorialCasino");
			var tileObject = new GameObject("machineTutorial");
			tileObject.transform.SetParent(tutorialCasino.transform, false);
			Component tile = tileObject.AddComponent(GameType("LevelSelectMachineTutorial"));
			Set(tile, "tutorialCasino", tutorialCasino);
			builder.Fill(tileObject);
			((Component)Get(tile, "goButton")).gameObject.AddComponent<MeshRenderer>().gameObject.AddComponent(GameType("Highlight"));
			foreach (Transform t in tutorialCasino.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.layer = tutorialLayer;
			}
			tutorialCasino.SetActive(false);
			((Component)Get(controller, "levelProgress")).gameObject.tag = "winIcon";
			((Component)Get((Component)Get(controller, "timeBonus"), "button")).gameObject.tag = "suitcaseBT";
			// The street's second casino, shown to the player after the first level bonus past the tutorial.
			((Component)((System.Collections.IList)Get(shared[2], "casinos"))[1]).gameObject.tag = "tut_TutorialNextCasino";
			var toggles = (Array)Get(tabs, "buttonsToggle");
			((Component)Get((Component)toggles.GetValue(2), "uiItem")).gameObject.tag = "tut_GoCasinos";
			((Component)Get((Component)toggles.GetValue(1), "uiItem")).gameObject.tag = "tut_MyBoosts";
			// The card steps: the wild card (third on the page, after freeze and fast spins), then the card window's upgrade and close.
			var boostItems = (Array)Get((Component)Get(shared[5], "myCardsWindow"), "boostItems");
			((Component)Get((Component)boostItems.GetValue(2), "infoButton")).gameObject.tag = "tut_BoostWild";
			((Component)Get(shared[0], "cardInfo")).transform.Find("buyButton").gameObject.tag = "tut_BoostUpgrade";
			((Component)Get(shared[0], "cardInfo")).transform.Find("closeButton").gameObject.tag = "tut_CloseMyCardInfo";
			// The login window signs in with Facebook.
			var login = (Component)Get(shared[0], "loginWindow");
			Set(login, "facebookIntegration", true);
			// Its close button hides it.
			CloseButton(login, ((Component)Get(login, "fcbLoginButton")).gameObject.layer);
			// The reset notice closes on its button too.
			var reset = (Component)Get(shared[0], "resetInfoDialog");
			CloseButton(reset, reset.gameObject.layer);
			// Casino 0's spider hangs on its rope.
			var spider = (GameObject)Get(shared[1], "spider");
			builder.Fill(spider.AddComponent(GameType("Spider")).gameObject);
			// The casino camera draws the street and the casino, the main camera the rest.
			roots[0].GetComponent<Camera>().cullingMask = ~(1 << LayerMask.NameToLayer("casino"));
			casinoCamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("casino");
			casinoCamera.GetComponent<Camera>().orthographicSize = Screen.height / 2f;
			Set(shared.Last(), "casinoCamera", casinoCamera.GetComponent<tk2dUICamera>());
			Set(shared[2], "uiCamera", casinoCamera.GetComponent<tk2dUICamera>());
			// Windows and the tutorial shut the street's camera off while they are up.
			Set(shared[0], "disableCameras", new List<tk2dUICamera> { casinoCamera.GetComponent<tk2dUICamera>() });
			HideWindows(roots);
			((Component)pages.GetValue(2)).gameObject.SetActive(true);
			// The casino inside waits hidden until a casino is opened.
			roots.Remove(shared[1].gameObject);
			Activate(null, roots);
		}

		static void BuildGame()
		{
			var roots = new List<GameObject>();
			MainCamera(roots);
			new GameObject("machineCamera").AddComponent<Camera>().gameObject.AddComponent<CC_FastVignette>();
			foreach (string tag in new[] { "machineSlots", "clutches", "machineUp", "machineDown", "toolbar" })
			{
				roots.Add(new GameObject(tag) { tag = tag });
			}
			// What the bonus games take aside and hide while they run.
			roots.Add(new GameObject("boostItems", typeof(tk2dCameraAnchor)) { tag = "boostItems" });
			roots.Add(new GameObject("closeButton", typeof(BoxCollider), typeof(tk2dUIItem)) { tag = "closeButton" });
			var shared = new List<Component>
			{
				Root(roots, "Windows", tag: "windows", layer: "window"),
				// The spin button is the info panel's; the risk game's reference points at it.
				Root(roots, "InfoPanel", tag: "infoPanel"),
				Root(roots, "Machine", tag: "machine"),
				Root(roots, "TournamentGame", tag: "tournamentGame"),
				Root(roots, "FCB", tag: "FCB"),
				Root(roots, "GameController", "gameController", tag: "sceneController"),
				// After the controller, whose Awake loads the game's tutorial steps.
				Root(roots, "Tutorial", layer: "tutorial"),
			};
			Root(roots, "WinBonusEffect", "winBonusEffect", tag: "winBonusEffect");
			// The free bonus game's video button stands beside the machine.
			Root(roots, "RewardedVideoAdBonusGame");
			Root(roots, "LostConnectionDialog", layer: "window");
			var builder = Prefabs(shared.ToArray()).Share(roots[0].GetComponent<tk2dUICamera>(), roots[0].GetComponent<Camera>()).Use("Windows.donePlaying", GameType("DonePlaying"))
				.ListCount("TournamentGame.players", 6).ListCount("BoostMenu.buttons", 5).ListCount("BoostMenu.icons", 5).ListCount("BoostMenu.timeTexts", 5)
				.ListCount("SmileysMenu.smileys", 6);
			foreach (GameObject go in roots)
			{
				builder.Fill(go);
			}
			// Each smiley of the menu is a SmileyAction button for its id.
			Component smileysMenu = (Component)Get(shared[1], "smileysMenu");
			var smileys = (System.Collections.IList)Get(smileysMenu, "smileys");
			for (int i = 0; i < smileys.Count; i++)
			{
				Component smiley = ((Component)smileys[i]).gameObject.AddComponent(GameType("SmileyAction"));
				Set(smiley, "smileyId", i);
				Set(smiley, "smileyMenu", smileysMenu);
				builder.Fill(smiley, 0);
			}
			// The tutorial's targets: the players' standings, the win, and the buttons that hold the freeze (id 1) and fast spins (id 3)
			// boosts, in the order of the tournament's boost ids. The buttons stand in a row, each with its icon and time.
			((GameObject)Get(shared[3], "chipsValue")).tag = "tut_players";
			((Component)Get(shared[2], "winText")).gameObject.tag = "tut_winIcon";
			Component boostMenu = (Component)Get(shared[3], "boostMenu");
			var boostButtons = (System.Collections.IList)Get(boostMenu, "buttons");
			var boostIds = Convert.ToString(GameType("GameManagerStatics").GetField("tournamentBoosts").GetValue(null) ?? "").Split(',').Select(id => id.Trim()).ToList();
			for (int i = 0; i < boostButtons.Count; i++)
			{
				Transform button = ((Component)boostButtons[i]).transform;
				button.localPosition = new Vector3(i * 100f, 0f, 0f);
				((Component)((System.Collections.IList)Get(boostMenu, "icons"))[i]).transform.SetParent(button, false);
				((Component)((System.Collections.IList)Get(boostMenu, "timeTexts"))[i]).transform.SetParent(button, false);
				if (i < boostIds.Count && (boostIds[i] == "1" || boostIds[i] == "3"))
				{
					button.gameObject.tag = boostIds[i] == "1" ? "tut_Freeze" : "tut_FastSpins";
				}
			}
			// The pay table holds its symbols page; it and the mega win close on a button that sends the window HideWindow.
			var winTablePage = new GameObject("winTableSymbols");
			winTablePage.transform.SetParent(((Component)Get(shared[0], "winTable")).transform, false);
			winTablePage.AddComponent(GameType("WinTableSymbols"));
			builder.Fill(winTablePage);
			foreach (string name in new[] { "winTable", "megaWin" })
			{
				CloseButton((Component)Get(shared[0], name), 0);
			}
			HideWindows(roots);
			Activate(null, roots);
		}

		static void BuildLoader()
		{
			var roots = new List<GameObject>();
			Root(roots, "LoaderScene");
			Activate(Prefabs(), roots);
		}
	}
}
