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

		static readonly string[] Layers = { "casino", "window", "disabled", "disabledBonusGame", "tutorial" };

		/// <summary>The server stand-in that the running game talks to.</summary>
		public static GameServer.Server Server { get; private set; }

		/// <summary>
		/// Starts the server stand-in on the port of the game's settings (src/Resources/server.xml; 0 for any free
		/// port, which a test uses), points the game at it, registers the scenes and loads the first one.
		/// </summary>
		public static IDisposable Start(bool anyPort = false)
		{
			EngineHost.Reset();
			// A fresh start of the program: the game's static values are set anew.
			foreach (Type t in GameType("GameManager").Assembly.GetTypes().Where(t => t.TypeInitializer != null && !t.ContainsGenericParameters))
			{
				t.TypeInitializer.Invoke(null, null);
			}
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
			go.AddComponent<tk2dUICamera>();
			return go.AddComponent<Camera>();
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
				.Companions("LevelSelectMachine", GameType("AlphaHelper"), typeof(tk2dCameraAnchor), GameType("BundleDownloader"));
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
			return b;
		}

		/// <summary>Windows wait hidden in the scene until they are shown.</summary>
		static void HideWindows(List<GameObject> roots)
		{
			foreach (Component window in roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).Where(c => GameType("Window").IsInstanceOfType(c)).ToList())
			{
				Set(window, "wannaDeactivate", true);
				window.gameObject.SetActive(false);
			}
		}

		static object Get(Component c, string field)
		{
			return c.GetType().GetField(field).GetValue(c);
		}

		static void Set(Component c, string field, object value)
		{
			c.GetType().GetField(field).SetValue(c, value);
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
				Component loading = Root(roots, "LoadingController", tag: "loading");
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
			var builder = Prefabs(shared.ToArray())
				.ListCount("Exterier.casinos", 6).ListCount("Interier.backgrounds", 6)
				.ListCount("WinEffect.dollarsIcons", 3).ListCount("WinEffect.winsIcons", 3)
				.Use("Windows.newLevel", GameType("NewLevelWindow")).Use("Windows.suitcaseOpening", GameType("SuitcaseOpening"))
				.Use("Windows.dialog", GameType("DialogVindow")).Use("Windows.cardInfo", GameType("MyCardInfoWindow"))
				.Use("Windows.shopInfo", GameType("ShopInfoWindow"));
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
				}
			}
			HideWindows(roots);
			Activate(null, roots);
		}

		static void BuildGame()
		{
			var roots = new List<GameObject>();
			MainCamera(roots);
			new GameObject("machineCamera").AddComponent<Camera>();
			foreach (string tag in new[] { "machineSlots", "clutches", "machineUp", "machineDown", "toolbar", "winBonusEffect" })
			{
				roots.Add(new GameObject(tag) { tag = tag });
			}
			var shared = new List<Component>
			{
				Root(roots, "Windows", tag: "windows", layer: "window"),
				Root(roots, "Machine", tag: "machine"),
				Root(roots, "InfoPanel", tag: "infoPanel"),
				Root(roots, "TournamentGame", tag: "tournamentGame"),
				Root(roots, "FCB", tag: "FCB"),
				Root(roots, "Tutorial", layer: "tutorial"),
				Root(roots, "GameController", tag: "sceneController"),
			};
			var builder = Prefabs(shared.ToArray()).Use("Windows.donePlaying", GameType("DonePlaying"));
			foreach (GameObject go in roots)
			{
				builder.Fill(go);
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
