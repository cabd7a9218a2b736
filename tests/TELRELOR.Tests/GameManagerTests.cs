/*
 * Runs GameManager through whole-game sessions: each Game host starts the game and is disposed at
 * the end of its using block. The manager is always reached through CSingleton, so Gm belongs to
 * whichever Game is running. The tests cover persistence across a restart from the same data
 * folder, tournament bet stepping through the InfoPanel buttons, level-scaled suitcase rewards,
 * chance draws, and the loading of data files into their readers.
 */
using System.Linq;
using SolvoTix;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	[Collection("engine")]
	public class GameManagerTests
	{
		static GameManager Gm
		{
			get { return CSingleton<GameManager>.Instance; }
		}

		[Fact]
		public void APlayersValuesSurviveARestart()
		{
			string folder;
			using (var game = new Game())
			{
				game.Run(1);
				Gm.ActualDollars = 1234567;
				Gm.ActualLevel = 7;
				Gm.QuickSpin = true;
				Gm.UserId = "u-1";
				// The folder is kept so the second Game starts from the same stored data, which is
				// what the restart reads back.
				folder = game.DataFolder;
			}
			using (var game = new Game(folder))
			{
				Assert.Equal("u-1", (string)Gm.UserId);
				Assert.Equal(1234567L, (long)Gm.ActualDollars);
				Assert.Equal(7, (int)Gm.ActualLevel);
				Assert.True(Gm.QuickSpin);
			}
		}

		[Fact]
		public void TheBetStepsWithinATournamentsMaxAndMinusWrapsToIt()
		{
			using (var game = new Game())
			{
				game.Run(1);
				// These statics set up a tournament with 1000 chips and a maximum bet of 120
				// before the game level loads.
				GameManagerStatics.tournamentId = "t";
				GameManagerStatics.tournamentChips = 1000;
				GameManagerStatics.tournamentMaxBet = 120;
				GameManagerStatics.tournamentMachineId = 1;
				GameManagerStatics.machineAssetToLoad = 1;
				Utils.LoadTELRELORLevel("game");
				Assert.True(game.RunUntil(() => game.Find<InfoPanel>() != null && game.Text("InfoPanel/betTextMesh") != null && !LoadingController.LoadingVisible, 20));
				// UpdateBetInfo makes the panel show 50 before the buttons step from it.
				Gm.SetActualBet(50);
				game.Find<InfoPanel>().UpdateBetInfo();

				// Plus is expected to go from 50 to 100, then stop at the tournament maximum of
				// 120, and a third click is expected to fail.
				Assert.True(game.Click("plusButton"));
				Assert.Equal("+100", game.Text("InfoPanel/betTextMesh"));
				Assert.True(game.Click("plusButton"));
				Assert.Equal("+120", game.Text("InfoPanel/betTextMesh"));
				Assert.False(game.Click("plusButton"));
				Assert.True(game.Click("minusButton"));
				Assert.Equal("+100", game.Text("InfoPanel/betTextMesh"));

				// There is no panel update here, because minus steps from the manager's bet of 2:
				// first down to 1, then from the lowest bet it wraps to the maximum, 120.
				Gm.SetActualBet(2);
				Assert.True(game.Click("minusButton"));
				Assert.Equal("+1", game.Text("InfoPanel/betTextMesh"));
				Assert.True(game.Click("minusButton"));
				Assert.Equal("+120", game.Text("InfoPanel/betTextMesh"));
			}
		}

		[Fact]
		public void TheSuitcasePageShowsRewardsScaledByTheLevel()
		{
			using (var game = new Game())
			{
				game.Run(2);
				var windows = game.Find<Windows>();
				// At level 11 the gold suitcase is expected to show its configured dollar range
				// doubled.
				Gm.ActualLevel = 11;
				windows.ShowPopUpShopInfo(Gm.myCasino.suitcaseItems[0], Suitcase.Type.gold);
				game.Run(0.1f);
				var gold = Gm.suitcaseInfos.GetInfo(Suitcase.Type.gold);
				Assert.Equal(Utils.GetNumberWithSign(gold.DollarsMin * 2) + " - " + Utils.GetNumberWithSign(gold.DollarsMax * 2), game.Text("dollarsSuitcase"));
			}
		}

		[Fact]
		public void DrawsFollowTheChanceTheyAreGiven()
		{
			using (new Game())
			{
				// With 20000 draws, each count must stay within two percentage points of its
				// chance; a chance of 0 must never hit and a chance of 1 must always hit.
				const int n = 20000;
				int wanted = Enumerable.Range(0, n).Count(i => Gm.ActionWanted(0.25f));
				int winWanted = Enumerable.Range(0, n).Count(i => Gm.WinActionWanted(WinAction.bonusGame, 0.7f));
				Assert.InRange(wanted, n * 0.23, n * 0.27);
				Assert.InRange(winWanted, n * 0.68, n * 0.72);
				Assert.DoesNotContain(true, Enumerable.Range(0, 1000).Select(i => Gm.ActionWanted(0f)));
				Assert.True(Enumerable.Range(0, 1000).All(i => Gm.ActionWanted(1f)));
			}
		}

		[Fact]
		public void TheDataFilesLoadIntoTheirReaders()
		{
			using (new Game())
			{
				var games = new[] { "wheel", "chest", "cleopatra", "tomb", "vampire", "zombie" };
				// Asset numbers 1 to 6 are expected to map, in order, to the six bonus games, and
				// each of those games has a positive bet coefficient.
				var machines = Enumerable.Range(1, 6).Select(Gm.GetMachineInfoByAssetNum).ToList();
				Assert.Equal(games, machines.Select(m => m.bonusGame));
				Assert.All(games, g => Assert.True(Gm.bonusGames[g].betCoefficient > 0));
				Assert.Equal(30f, (float)Gm.bonusGames["vampire"].betCoefficientMax);

				Assert.Equal(14, Gm.boosts.items.Count);
				Assert.Equal(1000, (int)Gm.levelBonuses.GetBonusInfo(2)[0].HowMany);
				Assert.Equal(1, Gm.suitcaseInfos.GetInfo(Suitcase.Type.tutorial).DollarsMin / 500);
				Assert.True(Gm.suitcaseInfos.GetInfo(Suitcase.Type.diamond).DollarsMax > Gm.suitcaseInfos.GetInfo(Suitcase.Type.gold).DollarsMax);
			}
		}
	}
}
