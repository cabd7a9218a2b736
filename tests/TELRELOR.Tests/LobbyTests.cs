/*
 * Drives the lobby through a headless game host. Each test seeds a player's prefs, runs frames
 * until the lobby is up, clicks named screen objects and reads their texts, and checks the records
 * of the game server that runs alongside the client. The helpers build the two seeded players.
 * They wait either on game frames or on wall-clock time, because bundle downloads go over HTTP in
 * real time. Server state such as tournaments, wins or the reported version is changed directly on
 * game.Server or by reflection, and a hit on the connection singleton makes the client ask again.
 * Tests in one xUnit collection never run in parallel, which matters because they share static
 * state such as GameManagerStatics and the audio listener.
 */
using System;
using System.IO;
using System.Linq;
using TELRELOR;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	[Collection("engine")]
	public class LobbyTests
	{
		/// <summary>The seeded player Anna (level 3, 40,000 dollars, second in rank) past the tutorial, with these prefs too.</summary>
		internal static Game LoggedIn(params string[] prefs)
		{
			// The fixed prefs mark both tutorial casinos and the casinos animation as done, so the
			// lobby opens straight on the street. Extra prefs are appended after the fixed ones.
			var game = new Game(Game.Prefs(new[] { "userId", "b_anna", "playerName", "Anna", "secondTutorialCasinoPass", "1", "firstTutorialCasinoPass", "1",
				"firstCasinosAnimationShown", "1", "newLevelBonus", "3" }.Concat(prefs).ToArray()));
			// The first casino showing 3 players is taken as the sign that the lobby has its
			// server data. The wait's result is not checked here, so a lobby that never loads
			// fails only in the caller's asserts.
			game.RunUntil(() => game.Text("casinos0/playersText") == "3");
			return game;
		}

		static void AddTournament(Game game, int automatId, int buyIn, int seconds)
		{
			// Always casino 0, with a max bet of 250 and no boosts. Seconds is the tournament's
			// length.
			var t = new GameServer.Tournament { CasinoId = 0, AutomatId = automatId, BuyIn = buyIn, MaxBet = 250, Seconds = seconds, Boosts = "" };
			// Open takes the current Unix time in fractional seconds (milliseconds divided by
			// 1000.0), so the tournament starts now.
			t.Open(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0);
			// It is added to the server's list only after opening, and the client sees it when it
			// next asks for the casino.
			game.Server.tournaments.Add(t);
		}

		[Fact]
		public void TheStreetLocksCasinosByLevelAndShowsTheirPlayers()
		{
			using (var game = LoggedIn())
			{
				var casinos = game.Find<Exterier>().casinos;
				// At level 3, casino 0 is open and casino 1 is locked until level 5.
				Assert.False(casinos[0].lockGroup.activeSelf);
				Assert.True(casinos[1].lockGroup.activeSelf);
				Assert.Equal("Unlocks at level 5.", game.Text("casinos1/lockText"));
				Assert.Equal("1", game.Text("casinos1/playersText"));
				// Clicking the locked casino must not open an interior, even after two seconds of
				// frames.
				game.Click("casinos1/uiItem");
				game.Run(2f);
				Assert.False(game.Find<Interier>());
			}
		}

		[Fact]
		public void ACasinoShowsATileForEachTournamentAndJoinsOnlyWithTheBuyInAndTimeLeft()
		{
			using (var game = LoggedIn())
			{
				// This buy-in of 50,000 is above the player's 40,000 dollars, and the second
				// tournament lasts only 30 seconds.
				AddTournament(game, 3, 50000, 900);
				AddTournament(game, 1, 100, 30);
				Assert.True(game.Click("casinos0/uiItem"));
				// The fourth tile's title appearing shows that all tiles are built. The extra
				// second lets the casino fade in before it takes clicks.
				Assert.True(game.RunUntil(() => game.Text("machine 3/titleText") != null));
				game.Run(1f);

				// Tile 0 is the way back to the street and has no buy-in.
				Assert.Equal("Wheel of Luck", game.Text("machine 0/titleText"));
				Assert.Equal("BACK", game.Text("machine 0/goButtonText"));
				Assert.Equal("0", game.Text("machine 0/buyInText"));
				Assert.Equal("Pirate Chest", game.Text("machine 1/titleText"));
				Assert.Equal("500", game.Text("machine 1/buyInText"));
				Assert.Equal("1", game.Text("machine 1/playersText"));
				Assert.Equal("9,000", game.Text("machine 1/prizePoolText"));
				Assert.Matches("^14:5\\d$", game.Text("machine 1/timerText"));
				Assert.Equal("50,000", game.Text("machine 2/buyInText"));
				// Tile 2 asks 50,000, more than the 40,000 the player holds, so go is refused.
				// Tile 3 is refused as well.
				Assert.False(game.Click("machine 2/goButton"));
				Assert.False(game.Click("machine 3/goButton"));

				Assert.True(game.Click("machine 1/goButton"));
				Assert.True(game.RunUntil(() => game.Find<Machine>() != null));
				// Tile index and machine id differ: tile 1 enters machine 2, for its 500 buy-in.
				Assert.Equal(2, (int)GameManagerStatics.tournamentMachineId);
				Assert.Equal(500, (int)GameManagerStatics.tournamentBuyIn);
			}
		}

		/// <summary>The seeded player Dana (level 16, 60,000 dollars) past the tutorial, in the casino of that id.</summary>
		static Game Dana(int casino, string folder = null)
		{
			// A prepared data folder can be passed in so a test can alter it before the game
			// starts. Otherwise a fresh folder is made from the seed prefs.
			var game = new Game(folder ?? Game.Prefs("userId", "b_dana", "playerName", "Dana", "secondTutorialCasinoPass", "1", "firstTutorialCasinoPass", "1",
				"firstCasinosAnimationShown", "1", "newLevelBonus", "16"));
			Assert.True(game.RunUntil(() => game.Text("LevelSelectController/levelText") == "Level 16"));
			Assert.True(game.Click("casinos" + casino + "/uiItem"));
			Assert.True(game.RunUntil(() => game.Text("machine 1/titleText") != null));
			// The casino fades in before it takes clicks.
			game.Run(1f);
			return game;
		}

		/// <summary>Runs frames for up to ten real seconds until the condition holds: a download runs in real time, over HTTP.</summary>
		static bool RealTime(Game game, Func<bool> condition)
		{
			// The deadline uses DateTime.Now rather than game time, because the download's
			// progress depends on wall-clock time, not on how many frames run.
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!condition() && DateTime.Now < end)
			{
				game.Run(0.05f);
			}
			// The condition is checked once more after the loop, so a result reached on the last
			// frame still counts. A condition with side effects therefore runs one extra time.
			return condition();
		}

		[Fact]
		public void ASeededPlayersBundleMachineDownloadsWithAMovingBarThenItsTournamentIsEnteredForItsBuyIn()
		{
			using (var game = Dana(1))
			{
				// This casino lists three machines whose bundles are not yet on disk.
				Assert.Equal(new[] { "Cleopatra", "Pharaoh's Tomb", "Vampire Night" }, Enumerable.Range(0, 3).Select(i => game.Text("machine " + i + "/titleText")));
				// Go is refused until the bundle is downloaded.
				Assert.False(game.Click("machine 1/goButton"));
				// Passing true includes inactive objects, since the bar is hidden both before and
				// after the download.
				var progress = game.Find<Interier>().machinesHolder.transform.Find("machine 1").GetComponentInChildren<ProgressBar>(true);

				Assert.True(game.Click("machine 1/downloadInfo/downloadButton"));
				string file = Path.Combine(game.DataFolder, "machine4_1.unity3d");
				var shown = new System.Collections.Generic.List<float>();
				// Each poll records the bar's clip width, so the list follows the bar frame by
				// frame until the bundle file exists.
				Assert.True(RealTime(game, () => { shown.Add(progress.progress.ClipRect.width); return File.Exists(file); }));
				// At least two different widths strictly between 0 and 1 show that the bar passed
				// through partial values rather than jumping from empty to full.
				Assert.True(shown.Where(w => w > 0f && w < 1f).Distinct().Count() > 1, "the bar moves: " + string.Join(" ", shown.Distinct()));
				// Half a second lets the tile react to the finished download before the bar is
				// checked.
				game.Run(0.5f);
				// The saved file holds the body the server sends for that bundle path.
				Assert.StartsWith("TELRELOR placeholder bundle /bundles/machine4_1.unity3d", File.ReadAllText(file));
				Assert.False(progress.gameObject.activeInHierarchy);

				Assert.True(game.Click("machine 1/goButton"));
				// Entering costs 1,000: the machine starts with 1,000 credits, and the server's
				// record drops from 60,000 to 59,000 dollars.
				Assert.True(game.RunUntil(() => game.Find<Machine>() != null && game.Text("Machine/creditsText") == "1,000"));
				// Tile 1 here is machine 4, matching the machine4_1 bundle name.
				Assert.Equal(4, (int)GameManagerStatics.tournamentMachineId);
				Assert.True(game.RunUntil(() => game.Server.FindPlayer("b_dana").Dollars == 59000));
			}
		}

		[Fact]
		public void BundlesThatCannotBeSavedShowADialogEachNamingItsMachineAndTheMachinesStayToDownload()
		{
			string folder = Game.Prefs("userId", "b_dana", "playerName", "Dana", "secondTutorialCasinoPass", "1", "firstTutorialCasinoPass", "1",
				"firstCasinosAnimationShown", "1", "newLevelBonus", "16");
			// A directory at each bundle's file path makes saving that bundle fail, since a file
			// cannot be written where a directory stands.
			Directory.CreateDirectory(Path.Combine(folder, "machine4_1.unity3d"));
			Directory.CreateDirectory(Path.Combine(folder, "machine5_1.unity3d"));
			using (var game = Dana(1, folder))
			{
				Assert.True(game.Click("machine 1/downloadInfo/downloadButton"));
				Assert.True(game.Click("machine 2/downloadInfo/downloadButton"));
				// The dialogs come in the order the downloads fail.
				var messages = new System.Collections.Generic.List<string>();
				// Each dialog is read and closed with OK, then a second of frames lets the next
				// one show.
				for (int i = 0; i < 2; i++)
				{
					Assert.True(RealTime(game, () => game.Text("dialog/message") != null));
					messages.Add(game.Text("dialog/message"));
					Assert.True(game.Click("dialog/okButton"));
					game.Run(1f);
				}
				// The messages are sorted before comparing because the two downloads can fail in
				// either order.
				Assert.Equal(new[] { "Unable to download Pharaoh's Tomb.", "Unable to download Vampire Night." }, messages.OrderBy(m => m));
				// After a failure the machine still needs its bundle: go is refused and the
				// download button takes clicks again.
				Assert.False(game.Click("machine 1/goButton"));
				Assert.True(game.Click("machine 1/downloadInfo/downloadButton"));
			}
		}

		[Fact]
		public void ATournamentThePlayerCannotPayIsRefusedOnTheTileAndAJoinSentAnywayByTheServer()
		{
			using (var game = Dana(2))
			{
				// Casino 2's tile asks 100,000, above the player's 60,000, so it refuses to join.
				Assert.Equal("100,000", game.Text("machine 1/buyInText"));
				Assert.False(game.Click("machine 1/goButton"));
				var t = game.Server.tournaments.First(k => k.CasinoId == 2 && k.BuyIn == 100000);
				int error = 0;
				// The error stays 0 until the server's reply arrives, and the wait below relies on
				// that.
				TCPConnection.Instance.OnUpdatePoints += r => error = r.Error;
				// The join is sent straight on the connection, bypassing the tile, so the server's
				// own check is tested.
				TCPConnection.Instance.Hit("updatePoints", false, "uid", "b_dana", "tournamentId", t.Id, "casinoId", "2", "points", "100000");
				Assert.True(game.RunUntil(() => error != 0));
				Assert.Equal(GameServer.Server.ErrorNotEnoughDollars, error);
				// The refusal leaves the dollars at 60,000 and adds no entry for the player.
				Assert.Equal(60000, game.Server.FindPlayer("b_dana").Dollars);
				Assert.DoesNotContain(t.Entries, e => e.Uid == "b_dana");
			}
		}

		[Fact]
		public void TheHourBonusOpensASuitcaseAndCountsDownToTheNext()
		{
			using (var game = LoggedIn())
			{
				// The test waits for the bonus to be ready before clicking it.
				Assert.True(game.RunUntil(() => game.Find<TimeBonus>().readyObject.activeSelf));
				Assert.True(game.Click("timeBonus/button"));
				Assert.True(game.RunUntil(() => game.Find<Windows>().WindowOpened(WindowType.suitcaseOpening)));
				game.Run(1.5f);
				// Three or four hours with minutes and seconds means a countdown to the next bonus
				// has started.
				Assert.Matches("^0[34]:[0-5]\\d:[0-5]\\d$", game.Text("timeBonus/timeText"));
				Assert.False(game.Find<TimeBonus>().readyObject.activeSelf);
			}
		}

		[Fact]
		public void TheDayQuestCountsTheNewWinningsAndPaysItsBricksOnce()
		{
			using (var game = LoggedIn())
			{
				// The daily target is 600, and this player starts at 0.
				Assert.Equal("0 / 600", game.Text("dailyQuest/progressText"));
				var anna = game.Server.FindPlayer("b_anna");
				// Wins are raised on the server's record, and a user info request makes the client
				// fetch them. 700 new wins show capped at 600 / 600.
				anna.Wins += 700;
				SolvoTix.CSingleton<TCPConnection>.Instance.UserInfoHit();
				Assert.True(game.RunUntil(() => game.Text("dailyQuest/progressText") == "600 / 600"));
				// Completing the quest pays bricks, bringing the server's count to 65.
				Assert.True(game.RunUntil(() => anna.Bricks == 65));
				anna.Wins += 100;
				SolvoTix.CSingleton<TCPConnection>.Instance.UserInfoHit();
				// A further 100 wins after completion, given five seconds, must not pay again.
				game.Run(5f);
				Assert.Equal(65, anna.Bricks);
			}
		}

		[Fact]
		public void TheTabsSwitchBetweenShopCardsCasinosMessagesAndSettings()
		{
			using (var game = LoggedIn())
			{
				var tabs = game.Find<WindowBookmarks>();
				// No tab is open at first.
				Assert.True(tabs.ClosedBookmarks());
				Assert.True(game.Click("buttonsToggle0/uiItem"));
				game.Run(1f);
				Assert.True(tabs.bookmarks[0].gameObject.activeSelf);
				// Tab 0 is the shop.
				Assert.Equal(Bookmarks.shop, GameManagerStatics.actualBookmark);
				Assert.False(tabs.ClosedBookmarks());

				Assert.True(game.Click("buttonsToggle4/uiItem"));
				// A second click on the same tab, straight after the first, is refused.
				Assert.False(game.Click("buttonsToggle4/uiItem"));
				game.Run(1f);
				Assert.False(tabs.bookmarks[0].gameObject.activeSelf);
				Assert.True(tabs.bookmarks[4].gameObject.activeSelf);

				// Tab 2, the casinos, closes all tab windows instead of opening one.
				Assert.True(game.Click("buttonsToggle2/uiItem"));
				game.Run(1f);
				Assert.False(tabs.bookmarks[4].gameObject.activeSelf);
				Assert.True(tabs.ClosedBookmarks());
				Assert.Equal(Bookmarks.casinos, GameManagerStatics.actualBookmark);
			}
		}

		[Fact]
		public void TheProfileShowsMedalsTheRankChangeSinceYesterdayAndTheNextLevelsReward()
		{
			// Yesterday at midnight, in the DateTime.ToBinary form the prefs store, so the stored
			// rank counts as yesterday's.
			string yesterday = DateTime.Now.Date.AddDays(-1).ToBinary().ToString();
			using (var game = LoggedIn("lastBaseRank", "5", "lastRankPosition", "3", "lastBaseRankDate", yesterday))
			{
				game.Run(2f);
				Assert.True(game.Click("playerProfileButton"));
				// The rank text reads Wait... until the server answers.
				Assert.True(game.RunUntil(() => game.Text("profileMenu/rankText") != "Wait..."));
				Assert.Equal("1x", game.Text("profileMenu/goldText"));
				Assert.Equal("2x", game.Text("profileMenu/bronzeText"));
				// Yesterday's position 3 against today's 2 gives the +1 after the rank.
				Assert.Equal("2 ^c0f0f(+1)", game.Text("profileMenu/rankText"));
				// The first item shown is the next level's reward.
				Assert.Equal("Wooden suitcase", game.Text("items0/infoText"));
			}
		}

		[Fact]
		public void ANewLevelsRewardIsClaimedFromTheServerAndShown()
		{
			// With the newLevelBonus pref at 1 and the player at level 3, the level 2 reward is
			// the one claimed, and the server then records 2.
			using (var game = LoggedIn("newLevelBonus", "1"))
			{
				Assert.True(game.RunUntil(() => game.Text("newLevel/ribbonText") != null));
				Assert.Equal("Level 2", game.Text("newLevel/ribbonText"));
				Assert.Equal("Wooden suitcase", game.Text("newLevel/items0/infoText"));
				Assert.True(game.RunUntil(() => game.Server.FindPlayer("b_anna").LBonus == 2));
				Assert.True(game.Click("newLevel/okButton"));
				Assert.True(game.RunUntil(() => game.Find<Windows>().WindowType != WindowType.newLevel));
			}
		}

		[Fact]
		public void SettingsChangeAndKeepTheLanguageKeepTheSoundAndOpenTheLinks()
		{
			string folder;
			using (var game = LoggedIn("settings_sounds", "0"))
			{
				folder = game.DataFolder;
				// Sound switched off in prefs starts the listener at volume 0.
				Assert.Equal(0f, AudioListener.volume);
				game.Click("buttonsToggle4/uiItem");
				game.Run(1f);
				// The help link is seen through console output, where the host writes OpenURL. The
				// old writer is restored in finally, so a failing click cannot leave the console
				// redirected.
				var output = new StringWriter();
				TextWriter console = Console.Out;
				Console.SetOut(output);
				try
				{
					Assert.True(game.Click("settings/helpButton"));
				}
				finally
				{
					Console.SetOut(console);
				}
				Assert.Contains("OpenURL: " + game.Server.BundleBaseUrl + "help", output.ToString());

				Assert.True(game.Click("languages/cs"));
				// Choosing cs switches the current language at once.
				Assert.Equal("cs", SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.CurrentLanguage);
			}
			// A second game on the same data folder shows the level in Czech with sound still off,
			// proving both choices were saved.
			using (var game = new Game(folder))
			{
				Assert.True(game.RunUntil(() => game.Text("LevelSelectController/levelText") == "Úroveň 3"));
				Assert.Equal(0f, AudioListener.volume);
			}
		}

		[Fact]
		public void DialogsRunEachCallbackOnceAndANewVersionWaitsForTheUpdate()
		{
			using (var game = LoggedIn())
			{
				game.Run(2f);
				var windows = game.Find<Windows>();
				int ok = 0, cancel = 0;
				// Each callback only counts its calls, so the totals show how often the dialog ran
				// them.
				windows.ShowDialog("Title", "Message", DialogVindow.DialogVindowMode.okCancel, () => ok++, () => cancel++);
				game.Run(1f);
				Assert.Equal("Message", game.Text("dialog/message"));
				Assert.True(game.Click("dialog/cancelButton"));
				// The closing dialog refuses a second click, so cancel runs only once.
				Assert.False(game.Click("dialog/cancelButton"));
				game.Run(1f);
				Assert.False(windows.WindowOpened());
				windows.ShowDialog("Title", "Only OK", DialogVindow.DialogVindowMode.ok, () => ok++);
				game.Run(1f);
				// In OK-only mode there is no cancel button to click.
				Assert.False(game.Click("dialog/cancelButton"));
				Assert.True(game.Click("dialog/okButton"));
				Assert.False(game.Click("dialog/okButton"));
				Assert.Equal(1, ok);
				Assert.Equal(1, cancel);

				game.Run(1f);
				// The server's private version field is set by reflection, and a welcome request
				// makes the client read the newer version.
				typeof(GameServer.Server).GetField("version", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(game.Server, "2.0");
				SolvoTix.CSingleton<TCPConnection>.Instance.WelcomeHit();
				Assert.True(game.RunUntil(() => windows.WindowOpened(WindowType.newVersion)));
				// With the newer version, the game marks its version as not OK and the update
				// window stays.
				Assert.False(game.Find<GameManager>().VersionOK);
			}
		}
	}
}
