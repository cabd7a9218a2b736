/*
 * Exercises the scenes the example program builds, through the same game host. Each test starts a
 * seeded player or a tutorial state from prefs, acts by clicking named objects or calling Windows
 * directly, and reads the scene back through Find, Text and the screen dump. The loading curtain,
 * the window shade and window queueing are shared state: a click taken while the curtain or a
 * modal window is up must be refused. Version checks set the server's private version field by
 * reflection and send a welcome request so the client reacts.
 */
using System.Linq;
using tk2d;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	/// <summary>The scenes as example/ builds them: the curtain, the shade, windows that close, the profile, the suitcase, the tutorial's targets, the spider.</summary>
	[Collection("engine")]
	public class ScenesTests
	{
		static Game Anna(params string[] prefs)
		{
			var game = new Game(Game.Prefs(new[] { "userId", "b_anna", "playerName", "Anna", "secondTutorialCasinoPass", "1", "firstTutorialCasinoPass", "1",
				"firstCasinosAnimationShown", "1", "newLevelBonus", "3" }.Concat(prefs).ToArray()));
			// The first casino showing 3 players is the sign that the lobby has its data. The
			// wait's result is not checked.
			game.RunUntil(() => game.Text("casinos0/playersText") == "3");
			return game;
		}

		static bool Shade(Game game)
		{
			// The shade is on while any pop-up window is open.
			return game.Find<Windows>().shade.gameObject.activeSelf;
		}

		[Fact]
		public void ClicksUnderTheCurtainAreRefusedWhileItClosesAndOpens()
		{
			using (var game = Anna())
			{
				Assert.True(game.Click("casinos0/uiItem"));
				// Four seconds let the casino come in before its tiles take clicks.
				game.Run(4);
				Assert.True(game.Click("machine 1/goButton"));
				// The go click raises the curtain at once, and the lobby's buttons under it refuse
				// clicks.
				Assert.True(LoadingController.LoadingVisible);
				Assert.False(game.Click("dollarsButton"));
				Assert.False(game.Click("playerProfileButton"));
				tk2dCameraAnchor curtain = LoadingController.Instance.curtain;
				// Even when the game controller exists and the curtain's offset is above -800, the
				// curtain still counts as up, so the home button is still refused.
				Assert.True(game.RunUntil(() => game.Find<GameController>() != null && curtain.AnchorOffsetPixels.y > -800f, 20));
				Assert.True(LoadingController.LoadingVisible);
				Assert.False(game.Click("gameController/homeButton"));
				Assert.True(game.RunUntil(() => !LoadingController.LoadingVisible, 5));
				// Once the curtain is gone, the same button takes the click.
				Assert.True(game.Click("gameController/homeButton"));
			}
		}

		[Fact]
		public void APopUpWindowComesWithTheShadeAndTheShadeGoesWithTheLastOne()
		{
			using (var game = Anna())
			{
				Assert.False(Shade(game));
				var windows = game.Find<Windows>();
				windows.ShowDialog("Title", "First");
				// Two dialogs are asked for together, and the second waits behind the first.
				windows.ShowDialog("Title", "Second");
				game.Run(1);
				Assert.True(Shade(game));
				Assert.True(game.Click("dialog/okButton"));
				// After the first OK, the second dialog becomes active and the shade stays on
				// between them.
				Assert.True(game.RunUntil(() => windows.WindowOpenedAndActive(WindowType.dialog) && Shade(game), 3));
				Assert.True(game.Click("dialog/okButton"));
				game.Run(1);
				Assert.False(windows.WindowOpened());
				// The shade goes only with the last window.
				Assert.False(Shade(game));
			}
		}

		[Fact]
		public void TheResetNoticeClosesWithItsButtonAndTheLobbyGoesOn()
		{
			// The prefs are older than the server's last reset (appliedReset 0 in the seed).
			using (var game = Anna("playerDataResetValue", "-1"))
			{
				var windows = game.Find<Windows>();
				Assert.True(game.RunUntil(() => windows.WindowOpenedAndActive(WindowType.resetInfoDialog), 5));
				// The notice blocks the lobby's buttons until it is closed.
				Assert.False(game.Click("dollarsButton"));
				Assert.True(game.Click("resetInfoDialog/closeButton"));
				game.Run(1);
				Assert.False(windows.WindowOpened());
				Assert.True(game.Click("casinos0/uiItem"));
				Assert.True(game.RunUntil(() => game.Find<Interier>() != null, 5));
			}
		}

		[Fact]
		public void ThePromotionGoesAfterLaterAndTheNewVersionWindowOnceTheVersionIsUpToDate()
		{
			using (var game = Anna("lastInterstitialCounter", "13"))
			{
				// Each frame sleeps 10 ms of real time while waiting for the promotion info.
				Assert.True(game.RunUntil(() => { System.Threading.Thread.Sleep(10); return SolvoTix.CPromoManager.Instance.PromoAppInfo != null; }, 10));
				Assert.True(game.Click("casinos0/uiItem"));
				game.Run(2);
				// The welcome button opens the cross-sell promotion as the active window.
				Assert.True(game.Click("goWelcomeButton"));
				Assert.True(game.RunUntil(() => game.Find<CrossSellPromo>() != null && game.Find<Windows>().WindowOpenedAndActive(), 5));
				Assert.True(game.Click("laterButton"));
				game.Run(1);
				Assert.Null(game.Find<CrossSellPromo>());
				// After later, the promotion is gone, so its button no longer takes clicks.
				Assert.False(game.Click("laterButton"));

				// The new version window is a forced update: its button opens the store, and it goes once the version is up to date.
				var version = typeof(GameServer.Server).GetField("version", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				version.SetValue(game.Server, "2.0");
				SolvoTix.CSingleton<TCPConnection>.Instance.WelcomeHit();
				Assert.True(game.RunUntil(() => game.Find<Windows>().WindowOpenedAndActive(WindowType.newVersion), 5));
				Assert.True(game.Click("NewVersionWindow(Clone)/okButton"));
				// With the version back at 1.0 and the welcome request run again, both the window
				// and its shade go.
				version.SetValue(game.Server, "1.0");
				SolvoTix.CSingleton<TCPConnection>.Instance.WelcomeHit();
				Assert.True(game.RunUntil(() => game.Find<NewVersionWindow>() == null && !Shade(game), 5));
			}
		}

		[Fact]
		public void SwitchingLanguageInSettingsChangesTheLobbysProfileAtOnce()
		{
			using (var game = Anna())
			{
				Assert.True(game.Click("playerProfileButton"));
				game.Run(1);
				Assert.Equal("Wooden suitcase", game.Text("profileMenu/items0/infoText"));
				Assert.True(game.Click("buttonsToggle4/uiItem"));
				game.Run(1);
				Assert.True(game.Click("languages/cs"));
				// The profile text changes on the click itself, with no frames run.
				Assert.Equal("Dřevěný kufr", game.Text("profileMenu/items0/infoText"));
			}
		}

		[Fact]
		public void NoSuitcaseTextStaysAfterTheSuitcaseCloses()
		{
			using (var game = Anna())
			{
				var windows = game.Find<Windows>();
				Assert.True(game.RunUntil(() => game.Find<TimeBonus>().readyObject.activeSelf));
				Assert.True(game.Click("timeBonus/button"));
				Assert.True(game.RunUntil(() => windows.WindowOpened(WindowType.suitcaseOpening), 5));
				// The suitcase is clicked through, at most 10 times, while its window stays open.
				for (int i = 0; i < 10 && windows.WindowOpened(WindowType.suitcaseOpening); i++)
				{
					game.Click("suitcaseOpening/button");
					game.Run(1.5f);
				}
				Assert.False(windows.WindowOpened());
				// Every screen line under the suitcase window must end in ': ', leaving no text
				// after the colon.
				Assert.DoesNotContain(Example.Program.Screen(), l => l.StartsWith("Windows/suitcaseOpening/") && !l.EndsWith(": "));
			}
		}

		[Fact]
		public void TheSecondTutorialTournamentsFreezeStepPointsAtItsFreezeButton()
		{
			// The prefs mark the first tutorial casino and three tutorial steps as done, so the
			// second tutorial casino comes next.
			using (var game = new Game(Game.Prefs("initialTutorialStateChecked", "1", "firstCasinosAnimationShown", "1", "firstTutorialCasinoPass", "1",
				"tut_tut_casino01", "1", "tut_tut_players", "1", "tut_tut_winIcon", "1")))
			{
				game.Run(2);
				Assert.True(game.Click("tutorialCasinoButton"));
				game.Run(2);
				Assert.True(game.Click("machineTutorial/goButton"));
				Assert.True(game.RunUntil(() => game.Find<Tutorial>() != null && game.Find<Tutorial>().IsActive && GameManagerStatics.tutorialActiveId == "tut_Freeze", 15));
				// These are the boosts the tutorial tournament offers.
				Assert.Equal("1,3,4,6,11", (string)GameManagerStatics.tournamentBoosts);
				// The tutorial's click zone sits exactly on the first boost button.
				Assert.Equal(game.Find<BoostMenu>().buttons[0].transform.position, game.Find<Tutorial>().clickZone.transform.position);
			}
		}

		[Fact]
		public void TheMegaWinsStopWatchWaitsWhileAWindowIsOpen()
		{
			using (var game = Anna())
			{
				Assert.True(game.Click("casinos0/uiItem"));
				game.Run(4);
				Assert.True(game.Click("machine 1/goButton"));
				Assert.True(game.RunUntil(() => game.Find<Machine>() != null && !LoadingController.LoadingVisible, 20));
				int ended = 0;
				// The callback counts ends instead of acting on them, so the test sees whether the
				// stopwatch finished.
				game.Find<Machine>().stopWatch.Start(() => ended++);
				var windows = game.Find<Windows>();
				Assert.NotNull(windows.ShowWindow(WindowType.winTable));
				// 35 seconds with the win table open leave the stopwatch unfinished.
				game.Run(35);
				Assert.Equal(0, ended);
				windows.CloseWindow(null);
				// Once the window closes, it finishes within another 35 seconds, exactly once.
				Assert.True(game.RunUntil(() => ended == 1, 35));
			}
		}

		[Fact]
		public void TheSpiderMovesInCasinoZerosInterior()
		{
			using (var game = Anna())
			{
				Assert.True(game.Click("casinos0/uiItem"));
				Assert.True(game.RunUntil(() => game.Find<Interier>() != null, 5));
				game.Run(5);
				Spider spider = game.Find<Interier>().spider.GetComponent<Spider>();
				float y = spider.spider.transform.localPosition.y;
				// After five seconds the spider's local y is below -10.
				Assert.True(y < -10f, "the spider drops: " + y);
				// The rope's height equals the drop, so a spider at -12 has a rope 12 high.
				Assert.Equal(-y, spider.rope.dimensions.y);
			}
		}
	}
}
