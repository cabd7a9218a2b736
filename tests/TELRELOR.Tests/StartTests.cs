/*
 * Checks the start of the game: the lobby a new player sees, the lobby of a logged-in player past
 * the tutorial, the trip from the lobby into the game scene and back, and the Windows queue that
 * shows one window at a time. The returning player's tests change the server record right after
 * the game is built and wait for the lobby to show it, so the expected texts come from the server
 * and not from saved prefs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	[Collection("engine")]
	public class StartTests
	{
		[Fact]
		public void ANewPlayerSeesTheTutorialsLobbyValues()
		{
			// Empty prefs give a new player, shown with the default name, level 1, 10,000 dollars
			// and 35 bricks.
			using (var game = new Game())
			{
				game.Run(2);
				Assert.Equal("Me", game.Text("LevelSelectController/playerNameText"));
				Assert.Equal("LEVEL 1", game.Text("LevelSelectController/levelText"));
				Assert.Equal("10,000", game.Text("LevelSelectController/actualDollarsText"));
				Assert.Equal("35", game.Text("LevelSelectController/actualBrickText"));
			}
		}

		/// <summary>The seeded player Anna, past the tutorial, as her prefs keep her.</summary>
		static Game Anna()
		{
			return new Game(Game.Prefs("userId", "b_anna", "playerName", "Anna", "firstTutorialCasinoPass", "1", "secondTutorialCasinoPass", "1", "newLevelBonus", "3"));
		}

		static void AssertLobby(Game game, string dollars)
		{
			Assert.Equal("Anna", game.Text("LevelSelectController/playerNameText"));
			Assert.Equal("Level 3", game.Text("LevelSelectController/levelText"));
			// Level progress is shown as the current amount over the amount needed.
			Assert.Equal("2,200 / 3,000", game.Text("LevelSelectController/levelProgressText"));
			Assert.Equal(dollars, game.Text("LevelSelectController/actualDollarsText"));
			Assert.Equal("77", game.Text("LevelSelectController/actualBrickText"));
		}

		[Fact]
		public void APlayerPastTheTutorialLogsInAndSeesTheServersValues()
		{
			using (var game = Anna())
			{
				// Changed before login completes; seeing 77 on screen proves the client took the
				// server's record.
				game.Server.FindPlayer("b_anna").Bricks = 77;
				Assert.True(game.RunUntil(() => game.Text("LevelSelectController/actualBrickText") == "77", 10));
				AssertLobby(game, "40,000");
			}
		}

		[Fact]
		public void TheLobbyGoesToTheGameSceneCleanAndHomeBringsItBackWithThePlayersValues()
		{
			// The console is captured to check that the trip logs no Exception or Error lines, and
			// finally restores it.
			TextWriter console = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try
			{
				using (var game = Anna())
				{
					game.Server.FindPlayer("b_anna").Bricks = 77;
					game.RunUntil(() => game.Text("LevelSelectController/actualBrickText") == "77", 10);
					Assert.True(game.Click("casinos0/uiItem"));
					game.RunUntil(() => game.Text("machine 1/goButtonText") == "GO", 10);
					// The casino fades in before it takes clicks.
					game.Run(1);
					Assert.True(game.Click("machine 1/goButton"));
					// The loading screen is up right after the click, before the scene changes.
					Assert.True(LoadingController.LoadingVisible);
					Assert.True(game.RunUntil(() => game.Find<GameController>() != null && !LoadingController.LoadingVisible, 10));
					// The lobby controller is gone once the game scene is in.
					Assert.Null(game.Find<LevelSelectController>());
					Assert.Equal("500", game.Text("Machine/creditsText"));

					Assert.True(game.Click("gameController/homeButton"));
					game.Run(1);
					Assert.True(game.Click("donePlaying/homeButton"));
					// Back in the lobby, the dollars are 500 fewer, as many as the machine's
					// credits.
					Assert.True(game.RunUntil(() => game.Find<LevelSelectController>() != null && !LoadingController.LoadingVisible
						&& game.Text("LevelSelectController/actualDollarsText") == "39,500", 10));
					Assert.Null(game.Find<GameController>());
					AssertLobby(game, "39,500");
				}
			}
			finally
			{
				Console.SetOut(console);
			}
			// Checked after the console is restored, over every line logged during the trip.
			Assert.DoesNotContain(log.ToString().Split('\n'), l => l.StartsWith("Exception") || l.StartsWith("Error"));
		}

		[Fact]
		public void WindowsShowOneWindowAtATimeOverTheShadeAndTheNextWhenTheFirstIsHidden()
		{
			using (var game = new Game())
			{
				game.Run(2);
				var windows = game.Find<Windows>();
				// Both windows use the shade for this test.
				windows.dialog.showShade = windows.rateUs.showShade = true;
				windows.ShowDialog("Title", "Message");
				// ShowWindow returns null when the window is queued behind the open dialog.
				Assert.Null(windows.ShowWindow(WindowType.rateUs));
				game.Run(1);
				Assert.True(windows.WindowOpened(WindowType.dialog));
				Assert.True(windows.dialog.gameObject.activeSelf);
				Assert.False(windows.rateUs.gameObject.activeSelf);
				Assert.True(windows.shade.gameObject.activeSelf);

				Assert.True(game.Click("dialog/okButton"));
				// Half a second hides the dialog; the queued rate-us window is up a second later.
				game.Run(0.5f);
				Assert.False(windows.dialog.gameObject.activeSelf);
				game.Run(1);
				Assert.True(windows.WindowOpened(WindowType.rateUs));
				Assert.True(windows.rateUs.gameObject.activeSelf);

				// Closing the last window hides the shade too.
				windows.CloseWindow(null);
				game.Run(1);
				Assert.False(windows.WindowOpened());
				Assert.False(windows.rateUs.gameObject.activeSelf);
				Assert.False(windows.shade.gameObject.activeSelf);
			}
		}

		[Fact]
		public void AQueuedWindowKeepsItsPlaceAndEndActionWhenAnotherIsShownBeforeItsTurn()
		{
			using (var game = new Game())
			{
				game.Run(2);
				var windows = game.Find<Windows>();
				int ended = 0;
				windows.ShowDialog("Title", "First");
				// The rate-us window, with its end action, queues behind "First", and "Last"
				// queues after it.
				Assert.Null(windows.ShowWindow(WindowType.rateUs, null, () => ended++));
				windows.ShowDialog("Title", "Last");
				game.Run(1);
				Assert.True(game.Click("dialog/okButton"));
				Assert.True(game.RunUntil(() => !windows.WindowOpened(), 2));
				// Nothing is open after "First" closes, so "Direct" opens at once; the queue then
				// resumes in order, rate-us before "Last".
				windows.ShowDialog("Title", "Direct");
				game.Run(1);
				Assert.True(game.Click("dialog/okButton"));
				Assert.True(game.RunUntil(() => windows.WindowOpened(WindowType.rateUs), 2));
				windows.CloseWindow(null);
				Assert.True(game.RunUntil(() => game.Text("dialog/message") == "Last", 2));
				// The end action ran once, when the rate-us window closed.
				Assert.Equal(1, ended);
			}
		}
	}
}
