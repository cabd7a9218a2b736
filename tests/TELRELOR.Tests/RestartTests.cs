/*
 * Restarts the game on the same data folder and checks that what the player had is restored, both
 * on screen and in the server's records. Each test plays one Game, disposes it, then starts
 * another Game on the folder the first one used, so only what was written to storage or sent to
 * the server survives. Waits here sleep a little each frame so the server's answers get real time
 * to arrive. The helpers play the tutorial casino to its end and enter the first casino's
 * tournament.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	/// <summary>What the player has, after the program is started again on the same data folder.</summary>
	[Collection("engine")]
	public class RestartTests
	{
		/// <summary>Frames with real time beside them, for the server's answers.</summary>
		static bool Until(Game game, Func<bool> condition, float seconds = 20)
		{
			// The 10 ms sleep per frame gives the server's answers real time. The seconds value is
			// passed through as RunUntil's limit, 20 by default.
			return game.RunUntil(() => { Thread.Sleep(10); return condition(); }, seconds);
		}

		static string Lobby(Game game, string text)
		{
			// Reads a text under the lobby's LevelSelectController.
			return game.Text("LevelSelectController/" + text);
		}

		/// <summary>From the street, the tutorial casino's tournament, played to the end and home again.</summary>
		static void PlayTutorialCasino(Game game)
		{
			// Each step clicks as soon as its target appears, within its own limit. The last wait
			// allows 200 for the whole tournament, until the lobby is back and the curtain is
			// gone.
			Assert.True(game.RunUntil(() => game.Click("tutorialCasinoButton"), 10));
			Assert.True(game.RunUntil(() => game.Click("machineTutorial/goButton"), 5));
			Assert.True(game.RunUntil(() => game.Find<GameController>() != null, 10));
			Assert.True(game.RunUntil(() => game.Find<LevelSelectController>() != null && !LoadingController.LoadingVisible, 200));
			// Two more seconds let the lobby settle after the curtain.
			game.Run(2);
		}

		[Fact]
		public void ANewPlayersTutorialRewardsComeBackAfterARestartAndTheLogInSendsBothOnce()
		{
			string folder;
			using (var game = new Game())
			{
				// A new game with no prefs starts in the tutorial.
				Assert.True(game.RunUntil(() => game.Find<Tutorial>() != null && game.Find<Tutorial>().IsActive, 15));
				// A single touch lasts one frame, then is cleared so it is not read as held.
				Input.touches = new[] { new Touch() };
				EngineHost.Frame();
				Input.touches = new Touch[0];
				PlayTutorialCasino(game);
				folder = game.DataFolder;
			}
			using (var game = new Game(folder))
			{
				// After the restart the first tutorial's rewards show: 11,000 dollars and 101 of
				// 105 level points.
				Assert.True(Until(game, () => Lobby(game, "actualDollarsText") == "11,000"));
				Assert.Equal("101/105", Lobby(game, "levelProgressText"));
				PlayTutorialCasino(game);
				// After the second tutorial, both results are kept in storage under
				// tutorialGameValues.
				Assert.Equal("2|201|12000|35|0|1:1:1,3:1:1,4:1:1,6:1:1", Storage.GetString("tutorialGameValues", null));
				// Logging in sends them, and the dollars reach 11,500.
				Assert.True(game.Click("loginWindow/fcbLoginButton"));
				Assert.True(game.Click("loginWindow/closeButton"));
				Assert.True(Until(game, () => Lobby(game, "actualDollarsText") == "11,500"));
			}
			using (var game = new Game(folder))
			{
				Assert.True(Until(game, () => Lobby(game, "actualDollarsText") == "11,500"));
				// The condition is always false, so this just runs three seconds of frames to let
				// any late request arrive before the server is read.
				Until(game, () => false, 3);
				var player = game.Server.FindPlayer(GameManager.Instance.UserId);
				// The server holds 201 wins and 11,500 dollars, so neither tutorial was counted
				// twice across the restarts.
				Assert.Equal(new[] { 201L, 11500L }, new[] { player.Wins, player.Dollars });
			}
		}

		[Fact]
		public void ASignedUpPlayerIsKnownAfterARestartWithTheDollarsBricksAndCardsOfTheLastRun()
		{
			// No user id is seeded, so the player signs up through the login button on the first
			// run.
			string folder = Game.Prefs("secondTutorialCasinoPass", "1", "firstTutorialCasinoPass", "1", "firstCasinosAnimationShown", "1");
			GameServer.Player last;
			using (var game = new Game(folder))
			{
				Assert.True(Until(game, () => game.Click("loginWindow/fcbLoginButton")));
				Assert.True(game.Click("loginWindow/closeButton"));
				// Sign-up leaves the player with 35 bricks.
				Assert.True(Until(game, () => Lobby(game, "actualBrickText") == "35"));
				// A suitcase for bricks: its dollars, bricks and cards go to the server.
				Assert.True(game.Click("dollarsButton"));
				Assert.True(game.RunUntil(() => game.Click("shopLeftButton"), 2));
				Assert.True(game.RunUntil(() => game.Click("suitcaseItem1/infoButton"), 2));
				Assert.True(game.RunUntil(() => game.Click("buySuitcase"), 2));
				Windows windows = game.Find<Windows>();
				Assert.True(Until(game, () => windows.WindowObject is SuitcaseOpening));
				// The suitcase is clicked through, at most 20 times, until its window closes.
				for (int i = 0; i < 20 && windows.WindowObject is SuitcaseOpening; i++)
				{
					game.Click("suitcaseOpening/button");
					game.Run(1.5f);
				}
				Until(game, () => false, 3);
				last = game.Server.FindPlayer(GameManager.Instance.UserId);
				// Paying for the suitcase, plus what it gave, leaves between 20 and 25 bricks on
				// the server.
				Assert.InRange(last.Bricks, 20, 25);
			}
			using (var game = new Game(folder))
			{
				// The restarted lobby must show the server's dollars in N0 form, such as 11,500,
				// and the same bricks.
				Assert.True(Until(game, () => Lobby(game, "actualDollarsText") == last.Dollars.ToString("N0")));
				Assert.Equal(last.Bricks.ToString(), Lobby(game, "actualBrickText"));
				var player = game.Server.FindPlayer(GameManager.Instance.UserId);
				// The same user id comes back, and the client's boosts match the server's stored
				// boosts string.
				Assert.Equal(new[] { last.Uid, last.Boosts2 }, new[] { player.Uid, (string)GameManager.Instance.boosts.GetBoostsValues() });
				// The restored boosts include crazyWild at level 2.
				Assert.Equal(2, (int)GameManager.Instance.boosts[BoostType.crazyWild].ActualLevel);
			}
		}

		static bool VideoButtonOn()
		{
			// The video offer counts as on when the screen dump shows the bonus game's button with
			// that sprite.
			return Example.Program.Screen().Contains("RewardedVideoAdBonusGame/buttonSprite [Btn_O_L]");
		}

		/// <summary>Anna's tournament in the first casino, from the street or from the casino that the lobby opens in.</summary>
		static void EnterTournament(Game game, bool fromStreet = false)
		{
			// Short-circuit: without fromStreet the first operand is true and nothing waits or
			// clicks. From the street, it waits for the 40,000 dollars and then opens casino 0.
			Assert.True(!fromStreet || Until(game, () => Lobby(game, "actualDollarsText") == "40,000") && game.Click("casinos0/uiItem"));
			Assert.True(Until(game, () => game.Click("machine 1/goButton")));
			Assert.True(Until(game, () => game.Find<GameController>() != null && !LoadingController.LoadingVisible));
		}

		[Fact]
		public void TheTournamentsFreeVideoBonusGameIsOfferedOnceAcrossGoingHomeAndARestart()
		{
			string folder = Game.Prefs("userId", "b_anna", "playerName", "Anna", "secondTutorialCasinoPass", "1", "firstTutorialCasinoPass", "1",
				"firstCasinosAnimationShown", "1", "newLevelBonus", "3");
			using (var game = new Game(folder))
			{
				EnterTournament(game, true);
				// The free video bonus game is offered on the first entry, within 30 seconds.
				Assert.True(Until(game, VideoButtonOn, 30));
				Assert.True(game.Click("buttonBonusGame"));
				// All three chests are opened, then OK ends the bonus game.
				foreach (string chest in new[] { "chest_0", "chest_1", "chest_2" })
					Assert.True(game.RunUntil(() => game.Click(chest + "/uiItem"), 5));
				Assert.True(game.RunUntil(() => game.Click("BonusGameChest(Clone)/okButton"), 10));
				Assert.True(game.RunUntil(() => game.Find<BonusGameChest>() == null, 10));
				Assert.True(game.Click("gameController/homeButton"));
				Assert.True(game.RunUntil(() => game.Click("donePlaying/homeButton"), 5));
				Assert.True(Until(game, () => game.Find<LevelSelectController>() != null && !LoadingController.LoadingVisible));
				EnterTournament(game);
				// Back in the tournament after going home, the offer must not come again within 30
				// seconds.
				Assert.False(game.RunUntil(VideoButtonOn, 30));
			}
			using (var game = new Game(folder))
			{
				EnterTournament(game);
				// Nor may it come after a restart on the same folder.
				Assert.False(game.RunUntil(VideoButtonOn, 30));
			}
		}
	}
}
