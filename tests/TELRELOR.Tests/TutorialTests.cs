/*
 * Drives the game's tutorial end to end inside a headless Game host. Each test starts a fresh
 * game, or one seeded with prefs, and waits through ShowsStep until the Tutorial overlay shows a
 * given step id. It then ends the step the way that step needs: a typed tap, a click on its
 * target, or a click on the overlay's click zone. The tests then check the bubble text, the
 * camera's input mask, the "tut_" flags kept in Storage, the values kept in "tutorialGameValues",
 * and what the fake server holds after login.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	/// <summary>
	/// The shared "engine" collection makes xUnit run these tests one after another, since they
	/// read and change static state such as GameManagerStatics and the CSingleton instances.
	/// </summary>
	[Collection("engine")]
	public class TutorialTests
	{
		/// <summary>The typed tap in the middle of the screen: it ends a clickEnd step.</summary>
		static void Tap()
		{
			// Sent as a console command rather than a named click, so it reaches whatever the
			// overlay shows; the command's output is thrown away.
			Program.Command("tap 640 360", TextWriter.Null);
		}

		static bool ShowsStep(Game game, string id)
		{
			// Find is checked for null before IsActive because the overlay may not exist yet;
			// returns false if the limit of 15 runs out, so callers wrap it in Assert.True.
			return game.RunUntil(() => game.Find<Tutorial>() != null && game.Find<Tutorial>().IsActive && GameManagerStatics.tutorialActiveId == id, 15);
		}

		/// <summary>From the street, the tutorial casino's tile starts its tournament, played to the end and home again.</summary>
		static void PlayTutorialCasino(Game game, string tournamentId)
		{
			// The tile opens the machineTutorial window, and Run(2) lets it appear before its go
			// button is clicked.
			Assert.True(game.Click("tutorialCasinoButton"));
			game.Run(2);
			Assert.True(game.Click("machineTutorial/goButton"));
			// Waits until the game scene exists and the loading screen is gone, so the tutorial
			// statics below are already set.
			Assert.True(game.RunUntil(() => game.Find<GameController>() != null && !LoadingController.LoadingVisible, 10));
			Assert.True(GameManagerStatics.tutorialGame);
			Assert.Equal(tournamentId, (string)GameManagerStatics.tournamentId);
			// The larger limit of 200 covers the whole tournament being played out until the
			// lobby's LevelSelectController loads again.
			Assert.True(game.RunUntil(() => game.Find<LevelSelectController>() != null && !LoadingController.LoadingVisible, 200));
			game.Run(2);
		}

		[Fact]
		public void TheTutorialsBubblesShowInCzechAndTheShopsSuitcaseNamesInEnglishAndCzech()
		{
			// The seeded Language pref alone makes the very first bubble read in Czech.
			using (var game = new Game(Game.Prefs("Language", "cs")))
			{
				Assert.True(ShowsStep(game, "tut_casino01"));
				game.Run(1);
				Assert.Equal("Klepněte na kasino a zahrajte si svůj první turnaj!", game.Text("Tutorial/tutText"));
			}
			// A second, separate game, whose shop names read in English until the language is
			// changed below.
			using (var game = ShopTests.LoggedIn())
			{
				Assert.True(game.Click("dollarsButton"));
				game.Run(1);
				Assert.True(game.Click("shopLeftButton"));
				game.Run(1);
				Assert.True(game.Click("suitcaseItem3/infoButton"));
				game.Run(1);
				Assert.Equal("Gold suitcase", game.Text("shopInfoSuitcasePage/nameSuitcase"));
				Assert.True(game.Click("shopInfoSuitcasePage/closeButton"));
				game.Run(1);
				// What a flag in SettingsWindow does.
				SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.ChangeLanguage("cs");
				Assert.True(game.Click("suitcaseItem1/infoButton"));
				game.Run(1);
				// A different item opened after the change reads in Czech, so the info page takes
				// its text from the current language each time it opens.
				Assert.Equal("Velký kufr", game.Text("shopInfoSuitcasePage/nameSuitcase"));
			}
		}

		[Fact]
		public void ANewPlayersTutorialStepsShowInTheLobbyAndTheGameAndADoneStepStaysDone()
		{
			using (var game = new Game())
			{
				Assert.True(ShowsStep(game, "tut_casino01"));
				game.Run(1);
				var tutorial = game.Find<Tutorial>();
				Assert.Equal("Tap the casino to play your first tournament!", game.Text("Tutorial/tutText"));
				// The arrow, shade, queen, spotlight and finger all show for the first step.
				Assert.True(tutorial.arrow.gameObject.activeSelf && tutorial.shade.gameObject.activeSelf && tutorial.queen.gameObject.activeSelf);
				Assert.True(tutorial.spotlight.activeSelf && tutorial.finger.activeSelf);
				// The camera filters input down to the tutorial layer alone, which is why the two
				// clicks below return false.
				Assert.Equal(1 << LayerMask.NameToLayer("tutorial"), Camera.main.GetComponent<tk2dUICamera>().FilteredMask.value);
				Assert.False(game.Click("dollarsButton"));
				Assert.False(game.Click("casinos1/uiItem"));

				// A clickEnd step ends at once on the tap, and its flag is stored under "tut_"
				// plus the id, hence the doubled prefix.
				Tap();
				Assert.False(tutorial.IsActive);
				Assert.True(Storage.GetBool("tut_tut_casino01", false));
				// After two more runs the finished step has still not come back.
				game.Run(2);
				Assert.False(tutorial.IsActive);

				Assert.True(game.Click("tutorialCasinoButton"));
				game.Run(2);
				Assert.True(game.Click("machineTutorial/goButton"));
				Assert.True(ShowsStep(game, "tut_players"));
				Assert.Equal("These are your rivals. Win more than them!", game.Text("Tutorial/tutText"));
				Tap();
				Assert.True(ShowsStep(game, "tut_winIcon"));
				Assert.True(Storage.GetBool("tut_tut_players", false));

				// The boost steps point at the buttons of the tournament's freeze and fast spins ("3,4,1,6,11"); their click zone ends them.
				Tap();
				Assert.True(ShowsStep(game, "tut_Freeze"));
				Assert.Equal("Freeze the player above you!", game.Text("Tutorial/tutText"));
				// Fetched again after the scene load, so the checks read the overlay the game
				// scene now shows.
				tutorial = game.Find<Tutorial>();
				Assert.True(tutorial.finger.activeSelf && tutorial.clickZone.gameObject.activeSelf);
				// The Freeze step moves the click zone onto boost button 2; the FastSpins step
				// below moves it onto button 0.
				Assert.Equal(game.Find<BoostMenu>().buttons[2].transform.position, tutorial.clickZone.transform.position);
				Assert.True(game.Click("Tutorial/clickZone"));
				Assert.True(Storage.GetBool("tut_tut_Freeze", false));
				Assert.True(ShowsStep(game, "tut_FastSpins"));
				Assert.Equal(game.Find<BoostMenu>().buttons[0].transform.position, tutorial.clickZone.transform.position);
				Assert.True(game.Click("Tutorial/clickZone"));
				// After FastSpins no step is active in the game scene.
				Assert.False(tutorial.IsActive);
				Assert.True(Storage.GetBool("tut_tut_FastSpins", false));
			}
		}

		[Fact]
		public void AfterTheFirstTutorialCasinoTheCardStepsOpenTheWildCardUpgradeItAndCloseIt()
		{
			using (var game = new Game())
			{
				Assert.True(ShowsStep(game, "tut_casino01"));
				Tap();
				Assert.True(game.Click("tutorialCasinoButton"));
				game.Run(2);
				Assert.True(game.Click("machineTutorial/goButton"));
				// Tap ends the tap steps and the click-zone click ends the boost steps; the
				// click's result is not checked because it fails on steps that have no zone.
				foreach (string id in new[] { "tut_players", "tut_winIcon", "tut_Freeze", "tut_FastSpins" })
				{
					Assert.True(ShowsStep(game, id));
					Tap();
					game.Click("Tutorial/clickZone");
				}
				// Waits out the tutorial tournament until the lobby is back.
				Assert.True(game.RunUntil(() => game.Find<LevelSelectController>() != null && !LoadingController.LoadingVisible, 200));

				// Each step waits for its target's own click (its event), the target alone on the tutorial layer.
				Assert.True(ShowsStep(game, "tut_GoCasinos"));
				Assert.True(game.Click("buttonsToggle2/uiItem"));
				Assert.True(ShowsStep(game, "tut_MyBoosts"));
				Assert.True(game.Click("buttonsToggle1/uiItem"));
				// Only the tail of the stored values is checked here, since the earlier fields
				// depend on the tournament just played.
				Assert.EndsWith("4:1:2,6:1:1", Storage.GetString("tutorialGameValues", null));
				Assert.True(ShowsStep(game, "tut_BoostWild"));
				Assert.Equal("Tap the Wild card.", game.Text("Tutorial/tutText"));
				Assert.Equal(1 << LayerMask.NameToLayer("tutorial"), Camera.main.GetComponent<tk2dUICamera>().FilteredMask.value);
				Assert.True(game.Click("boostItems2/infoButton"));
				Assert.True(ShowsStep(game, "tut_BoostUpgrade"));
				Assert.Equal("cardInfo", game.Find<Windows>().OpenedWindowName());
				Assert.True(game.Click("cardInfo/buyButton"));
				Assert.True(ShowsStep(game, "tut_CloseMyCardInfo"));
				Assert.Equal(2, (int)SolvoTix.CSingleton<GameManager>.Instance.boosts[BoostType.crazyWild].ActualLevel);
				// The first casino leaves 11,000 dollars, as the test of both casinos shows, so
				// the upgrade took 500 to reach 10500.
				Assert.Equal("10500", game.Text("LevelSelectController/actualDollarsText"));
				// The click itself is the wait condition, so it is retried until the close button
				// takes input.
				Assert.True(game.RunUntil(() => game.Click("cardInfo/closeButton"), 10));
				Assert.False(game.Find<Tutorial>().IsActive);
				Assert.True(Storage.GetBool("tut_tut_CloseMyCardInfo", false));
				Assert.Null(game.Find<Windows>().OpenedWindowName());
			}
		}

		[Fact]
		public void ANewPlayerGoesThroughEveryStepInTheFilesOrderAndOnlyTheStepTakesInput()
		{
			using (var game = new Game())
			{
				// The step list comes from the same tutorials.xml the game loads, so the test
				// follows the file rather than a copied list.
				var steps = XDocument.Load(Path.Combine(EngineHost.ResourcesPath, "tutorials.xml")).Descendants("tut").ToList();
				// First throws if an id is missing from the file, which fails the test at once.
				System.Func<string, XElement> tut = id => steps.First(t => (string)t.Attribute("id") == id);
				// Login hits sent before the run are counted, so the last assert checks that
				// exactly one more is sent.
				int logins = GoogleAnalyticsV3.instance.Hits.Count(h => h.Contains("category=FirstPass action=Login"));
				// Each step shows its bubble, refuses clicks off it and ends as its kind says: a tap, its target's click or the click zone.
				System.Action<string, string, string[]> step = (id, end, refused) =>
				{
					Assert.True(ShowsStep(game, id));
					game.Run(1);
					Assert.True(game.Find<Tutorial>().queen.gameObject.activeSelf);
					// The bubble must show the translation of the step's text attribute, whatever
					// language is current.
					Assert.Equal(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText(tut(id).Attribute("text").Value), game.Text("Tutorial/tutText"));
					Assert.All(refused, name => Assert.False(game.Click(name)));
					if (end == null)
					{
						// A step that the test ends by tapping must be marked clickEnd="1" in the
						// file.
						Assert.Equal("1", (string)tut(id).Attribute("clickEnd"));
						Tap();
					}
					else
					{
						// The end click is retried for up to 5 runs, until its target becomes
						// clickable.
						Assert.True(game.RunUntil(() => game.Click(end), 5));
					}
					Assert.True(Storage.GetBool("tut_" + id, false));
				};
				step("tut_casino01", null, new[] { "dollarsButton", "casinos1/uiItem" });
				Assert.True(game.Click("tutorialCasinoButton"));
				game.Run(2);
				Assert.True(game.Click("machineTutorial/goButton"));
				step("tut_players", null, new[] { "spinButton", "smileyMenuButton" });
				// Exactly one player row uses the Me background sprite, and that row's name is
				// "Me".
				Assert.Equal(new[] { "Me" }, game.Find<TournamentGame>().players.Where(p => p.background.CurrentSprite.name == "Tournament_Player_Me").Select(p => p.nameText.text));
				step("tut_winIcon", null, new[] { "spinButton" });
				step("tut_Freeze", "Tutorial/clickZone", new[] { "spinButton" });
				step("tut_FastSpins", "Tutorial/clickZone", new[] { "smileyMenuButton" });
				Assert.True(game.RunUntil(() => game.Find<LevelSelectController>() != null, 200));
				step("tut_GoCasinos", "buttonsToggle2/uiItem", new[] { "dollarsButton", "buttonsToggle1/uiItem" });
				step("tut_MyBoosts", "buttonsToggle1/uiItem", new[] { "buttonsToggle0/uiItem" });
				step("tut_BoostWild", "boostItems2/infoButton", new[] { "boostItems0/infoButton" });
				step("tut_BoostUpgrade", "cardInfo/buyButton", new[] { "dollarsButton" });
				step("tut_CloseMyCardInfo", "cardInfo/closeButton", new[] { "dollarsButton" });
				step("tut_casino02", null, new[] { "dollarsButton" });
				step("tut_Suitcase", null, new[] { "dollarsButton" });
				// The suitcase window is closed by clicking until no window stays open.
				Assert.True(game.RunUntil(() => game.Click("suitcaseOpening/button") && game.Find<Windows>().OpenedWindowName() == null, 20));
				PlayTutorialCasino(game, "00002");
				// Finishing the second tutorial casino opens the login window.
				Assert.True(game.Find<Windows>().loginWindow.gameObject.activeSelf);
				Assert.Equal(logins + 1, GoogleAnalyticsV3.instance.Hits.Count(h => h.Contains("category=FirstPass action=Login")));
			}
		}

		[Fact]
		public void TheTutorialCasinosTournamentsKeepTheirRewardsAndPassingBothEndsTheTutorialsLobby()
		{
			using (var game = new Game())
			{
				Assert.True(ShowsStep(game, "tut_casino01"));
				Tap();
				PlayTutorialCasino(game, "00001");
				var gm = SolvoTix.CSingleton<GameManager>.Instance;
				Assert.True(gm.FirstTutorialCasinoPass);
				Assert.False(gm.SecondTutorialCasinoPass);
				// After the first pass the lobby's tutorial tile carries the next step's tag.
				Assert.Equal("tut_casino02", game.Find<LevelSelectController>().tutorialCasinoButton.tag);
				Assert.Equal("Unlocks at level 5.", game.Text("casinos1/lockText"));
				Assert.Equal("11,000", game.Text("LevelSelectController/actualDollarsText"));
				// The second pass below changes only the second and third fields: 101 becomes 201
				// and 11000 becomes 12000, so each pass adds 100 and 1000 to them.
				Assert.Equal("2|101|11000|35|0|1:1:1,3:1:1,4:1:1,6:1:1", Storage.GetString("tutorialGameValues", null));

				PlayTutorialCasino(game, "00002");
				Assert.True(gm.SecondTutorialCasinoPass);
				Assert.Equal("2|201|12000|35|0|1:1:1,3:1:1,4:1:1,6:1:1", Storage.GetString("tutorialGameValues", null));
				Assert.True(game.Find<Windows>().loginWindow.gameObject.activeSelf);

				// Logging in registers the player and sends the kept rewards once; the street opens.
				Assert.True(game.Click("loginWindow/fcbLoginButton"));
				Assert.True(game.Click("loginWindow/closeButton"));
				// The dollar text reaching 11,500 shows that the server's reply after login has
				// been applied.
				Assert.True(game.RunUntil(() => game.Text("LevelSelectController/actualDollarsText") == "11,500", 20));
				var player = game.Server.FindPlayer(gm.UserId);
				// The server's wins equal the 201 kept in the stored values.
				Assert.Equal(new[] { 201L, 11500L, 40L }, new[] { player.Wins, player.Dollars, player.Bricks });
				Assert.Equal("1;1:1:1,3:1:1,4:2:0,6:1:1", player.Boosts2);
				Assert.Equal("Level 1", game.Text("LevelSelectController/levelText"));
				// The connections are dropped and the game runs on; the wins stay 201, so the
				// reconnect does not send the kept rewards again.
				game.Server.DropConnections();
				game.Run(5);
				Assert.Equal(201L, player.Wins);
				Assert.Equal("Unlocks at level 5.", game.Text("casinos1/lockText"));
				// The street's first casino now opens its interior.
				Assert.True(game.Click("casinos0/uiItem"));
				Assert.True(game.RunUntil(() => game.Find<Interier>() != null, 5));
			}
		}

		[Fact]
		public void AtTheFirstLevelBonusPastTheTutorialTheStreetGoesToTheSecondCasinoAndItsStepShows()
		{
			// The prefs make a logged-in player who has passed both tutorial casinos and has a
			// pending level bonus of 5; the server record is set to match just below.
			using (var game = new Game(Game.Prefs("userId", "b_anna", "playerName", "Anna", "firstTutorialCasinoPass", "1", "secondTutorialCasinoPass", "1",
				"firstCasinosAnimationShown", "1", "newLevelBonus", "5")))
			{
				var anna = game.Server.FindPlayer("b_anna");
				anna.Wins = 10500;
				anna.LBonus = 5;
				Assert.True(ShowsStep(game, "tut_TutorialNextCasinoStart"));
				Assert.Equal("A new tournament is waiting for you.", game.Text("Tutorial/tutText"));
				// The street slides its casino group to x = -880 and tags casino 1 with the step,
				// so the step points at that casino.
				Assert.True(game.RunUntil(() => game.Find<Exterier>().casinos[1].tag == "tut_TutorialNextCasinoStart" && game.Find<Exterier>().casinosGroup.transform.localPosition.x == -880f, 5));
			}
		}
	}
}
