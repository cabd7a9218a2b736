/*
 * Each test drives the running game through Game, the way a player would. EnterMachine sets
 * GameManagerStatics, loads the "game" level and raises the bet. OpenBonusGame then calls
 * Machine's private ShowBonusGame directly, so the test does not have to wait for a spin that
 * happens to draw three bonus symbols. The tests click objects by their hierarchy path and read
 * amounts back from on-screen text through Number. Sprite names come from the
 * Example.Program.Screen dump. Every expected balance is counted from the 1000 chips set here, so
 * a change to that starting value breaks the credit assertions in all tests.
 */
using System;
using System.Linq;
using Xunit;

namespace TELRELOR.Tests
{
	/// <summary>The risk game and each machine's bonus game, opened as three bonus symbols open it.</summary>
	[Collection("engine")]
	public class BonusGamesTests
	{
		/// <summary>As a tile does: the tournament's values and the machine, then the game scene; the bet is 10.</summary>
		static Machine EnterMachine(Game game, int machine, int plus = 3)
		{
			game.Run(2);
			// These statics are written before LoadTELRELORLevel, so the scene it loads starts
			// with this tournament and machine. The tournament id is taken from the first of the
			// server's tournaments.
			GameManagerStatics.machineAssetToLoad = machine;
			GameManagerStatics.tournamentId = game.Server.tournaments.First().Id;
			GameManagerStatics.tournamentChips = 1000;
			GameManagerStatics.tournamentMachineId = machine;
			GameManagerStatics.tournamentMaxBet = 250;
			GameManagerStatics.tournamentBoosts = "1,2,3,11,12,";
			Utils.LoadTELRELORLevel("game");
			// Fails the test if, within 20, the Machine component and its credits text do not both
			// exist. Clicking earlier could miss buttons that are not built yet.
			Assert.True(game.RunUntil(() => game.Find<Machine>() != null && game.Text("Machine/creditsText") != null, 20));
			game.Run(2);
			// Each click on plusButton raises the bet one step. The freeze test passes 0 and keeps
			// the starting bet.
			for (int i = 0; i < plus; i++)
			{
				Assert.True(game.Click("plusButton"));
			}
			return game.Find<Machine>();
		}

		/// <summary>The bonus game that three bonus symbols open, for the last spin's bet.</summary>
		static void OpenBonusGame(Game game, Machine machine)
		{
			// Bonus prizes are reckoned from lastSpinBet. Fixing it at 10 makes the expected sums
			// below (bet times multiplier, 20 per tomb row, 100 per cup game) hold whatever the
			// plus clicks did.
			game.Find<GameManager>().lastSpinBet = 10;
			typeof(Machine).GetMethod("ShowBonusGame", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(machine, null);
			game.Run(3);
		}

		static int Number(string text)
		{
			// Strips thousands separators, signs and the multiplier mark, so "+1,250" gives 1250
			// and "x3" gives 3. Empty or other text makes int.Parse throw, which fails the test.
			return int.Parse(text.Replace(",", "").Replace("+", "").Replace("x", ""));
		}

		static int Credits(Game game)
		{
			return Number(game.Text("Machine/creditsText"));
		}

		static string Sprite(string path)
		{
			// Screen lines end in the sprite name in brackets, so "…/cups0/item [icon_win]" gives
			// "icon_win". The path must follow a slash. Null comes back when no line matches.
			string line = Example.Program.Screen().FirstOrDefault(l => l.Contains("/" + path + " ["));
			return line?.Substring(line.IndexOf('[') + 1).TrimEnd(']');
		}

		[Fact]
		public void ARiskedWinDoublesWhileTheStopShowsRedAndIsLostOnBlack()
		{
			using (var game = new Game())
			{
				EnterMachine(game, 1, 2);
				// The fixed seed makes one of the first 15 spins win. The loop stops at that spin,
				// and chips is read after the win has already been credited.
				UnityEngine.Random.InitState(7);
				int chips = 1000, win = 0;
				for (int spin = 0; spin < 15 && win == 0; spin++)
				{
					Assert.True(game.Click("spinButton"));
					game.Run(8);
					win = Number(game.Text("Machine/winText"));
					chips = Credits(game);
				}
				Assert.True(game.Click("riskButton"));
				game.Run(1);
				int doubled = 0;
				// Each round shows the original win doubled once per round survived: a win of 20
				// shows 20, then 40, then 80. The risk window disappears on the first loss, which
				// ends the loop.
				while (game.Find<RiskGame>() != null)
				{
					Assert.Equal(win << doubled, Number(game.Text("riskGame/winText")));
					Assert.True(game.Click("riskGame/stopButton"));
					game.Run(4);
					doubled++;
				}
				// More than one round shown means at least one double was won before the loss.
				Assert.True(doubled > 1);
				// A loss takes back only the original win, not the doubled amount shown.
				Assert.Equal(chips - win, Credits(game));
				Assert.Equal(0, Number(game.Text("Machine/winText")));
			}
		}

		[Fact]
		public void TheWheelSpinsThreeTimesOntoItsSlotsAndCreditsTheSum()
		{
			using (var game = new Game())
			{
				OpenBonusGame(game, EnterMachine(game, 1));
				// Reads the twelve slot values printed on the wheel. Slot 0 is expected to show
				// 200 at bet 10.
				var slots = Enumerable.Range(0, 12).Select(i => Number(game.Text("wheel/wheelItem_" + i + "/winText"))).ToList();
				Assert.Equal(200, slots[0]);
				int sum = 0;
				for (int spin = 0; spin < 3; spin++)
				{
					Assert.True(game.Click("startButton"));
					// A second press while the wheel turns is refused, so each loop pass is
					// exactly one spin.
					Assert.False(game.Click("startButton"));
					game.Run(5);
					int now = Number(game.Text("actualWinText"));
					// Each spin must add one positive slot value to the running total shown in
					// actualWinText.
					Assert.Contains(now - sum, slots.Where(s => s > 0));
					sum = now;
				}
				game.Run(8);
				Assert.Null(game.Find<BonusGameWheel>());
				Assert.Equal(1000 + sum, Credits(game));
			}
		}

		[Fact]
		public void ThreeChestsRevealTheWinFactorsTheRestAreShownAndOkCreditsBetTimesMultiplierTimesCoefficient()
		{
			using (var game = new Game())
			{
				OpenBonusGame(game, EnterMachine(game, 2));
				int multiplier = 0, coefficient = 1;
				// A value starting with "x" multiplies the coefficient; any other value adds to
				// the multiplier. For example "+5", "x2", "+3" give multiplier 8 and coefficient
				// 2, a win of 8 × 10 × 2 = 160 and the banner "8 x +10 x 2 = +160". If all three
				// are "x" values, the multiplier counts as 1.
				for (int i = 0; i < 3; i++)
				{
					Assert.True(game.Click("chest_" + i + "/uiItem"));
					game.Run(1.5f);
					string value = game.Text("chest_" + i + "/winTextMesh");
					if (value.StartsWith("x"))
					{
						coefficient *= Number(value);
					}
					else
					{
						multiplier += Number(value);
					}
				}
				int win = Math.Max(multiplier, 1) * 10 * coefficient;
				Assert.Equal(Math.Max(multiplier, 1) + " x +10 x " + coefficient + " = +" + win.ToString("N0"), game.Text("BonusGameChest(Clone)/winTextMesh"));
				// After three picks a fourth chest refuses clicks. Chests 3 to 8 then reveal their
				// values, while the credits stay unchanged until okButton is pressed.
				Assert.False(game.Click("chest_3/uiItem"));
				game.Run(3);
				Assert.All(Enumerable.Range(3, 6), i => Assert.NotEqual("", game.Text("chest_" + i + "/winTextMesh")));
				Assert.Equal(1000, Credits(game));
				Assert.True(game.Click("BonusGameChest(Clone)/okButton"));
				game.Run(3);
				Assert.Null(game.Find<BonusGameChest>());
				Assert.Equal(1000 + win, Credits(game));
			}
		}

		/// <summary>Cleopatra's three picks, each a win or a loss of the prize, asserting that the banner shows what is credited; the credited amount.</summary>
		static int PlayCups(Game game)
		{
			var cleopatra = game.Find<BonusGameCleopatra>();
			int credits = Credits(game), total = 0;
			for (int pick = 0; pick < 3; pick++)
			{
				// The cups shuffle between picks, so each pick waits, up to 60, for the choosing
				// state.
				Assert.True(game.RunUntil(() => cleopatra.GameState == gameState.choosing, 60));
				// Exactly one of the four cups hides the losing icon.
				Assert.Equal(1, Enumerable.Range(0, 4).Count(i => Sprite("cups" + i + "/item") == "icon_lose"));
				// Peeks at the sprite under the cup before clicking it, which tells the test
				// whether this pick wins (+1) or loses (−1).
				total += Sprite("cups" + pick + "/item") == "icon_win" ? 1 : -1;
				Assert.True(game.Click("cups" + pick + "/cup"));
				Assert.NotEqual(gameState.choosing, cleopatra.GameState);
			}
			Assert.True(game.RunUntil(() => game.Find<BonusGameCleopatra>() == null, 60));
			int won = Credits(game) - credits;
			// The credit is max(total, 1) × 100. Win, lose, win totals 1 and pays 100; lose, lose,
			// win totals −1 and still pays 100.
			Assert.Equal(Math.Max(total, 1) * 100, won);
			Assert.Equal(Utils.GetNumberWithSign(won), game.Text("winBonusEffect/winText"));
			return won;
		}

		[Fact]
		public void CleopatrasCupsShuffleAndEachGameOfAStartTakesThreePicksThatWinOrLoseThePrizeShownAloneAsTheWin()
		{
			using (var game = new Game())
			{
				OpenBonusGame(game, EnterMachine(game, 3));
				PlayCups(game);
				// The next tournament, before its first spin.
				OpenBonusGame(game, EnterMachine(game, 3));
				// The new tournament's machine shows only this bonus win in winText, without the
				// sign the banner carries.
				Assert.Equal(Utils.GetNumber(PlayCups(game)), game.Text("Machine/winText"));
			}
		}

		[Fact]
		public void TheTombClimbsRowByRowUntilTheHeartsAreLostOrTheTopIsReachedAndCreditsTheRowReached()
		{
			using (var game = new Game())
			{
				OpenBonusGame(game, EnterMachine(game, 4));
				// The row prizes run from 20 at row 1 to 200 at row 10. The final check credits 20
				// for each row climbed.
				Assert.Equal("+20", game.Text("rows/row1/rightText"));
				Assert.Equal("+200", game.Text("rows/row10/rightText"));
				int rows = 0, hearts = 3;
				for (int pick = 0; hearts > 0 && rows < 10; pick++)
				{
					Assert.True(game.Click(pick % 2 == 0 ? "leftButton" : "rightButton"));
					game.Run(5);
					// Counts the hearts still held as those whose sprite is not heart01. A pick
					// that keeps every heart climbs a row; a pick that loses one stays on the row.
					int left = Enumerable.Range(0, 3).Count(i => Sprite("hearts" + i) != "heart01");
					rows += left == hearts ? 1 : 0;
					hearts = left;
				}
				Assert.True(game.RunUntil(() => game.Find<BonusGameTomb>() == null, 10));
				Assert.Equal(1000 + 20 * rows, Credits(game));
			}
		}

		[Fact]
		public void ThreeBonusSymbolsOfASpinOpenTheMachinesBonusGame()
		{
			using (var game = new Game())
			{
				EnterMachine(game, 1);
				// Seed 72 draws three G.
				UnityEngine.Random.InitState(72);
				Assert.True(game.Click("spinButton"));
				Assert.True(game.RunUntil(() => game.Find<BonusGameWheel>() != null, 10));
				// Exactly three slot sprites must show item_bonus once the wheel opens.
				Assert.Equal(3, Example.Program.Screen().Count(l => l.StartsWith("Machine/slots") && l.EndsWith("[item_bonus]")));
			}
		}

		/// <summary>A logged-in player in tournament 1 (machine 1) is frozen by Anna at the open wheel.</summary>
		[Fact]
		public void TheFreezeBoostDisablesTheWheelWhileItRuns()
		{
			string folder;
			// The first game stores a logged-in player past the second tutorial in its data
			// folder. The second game opens that folder and starts as that player.
			using (var first = new Game())
			{
				first.Run(0.5f);
				GameManager.Instance.SecondTutorialCasinoPass = true;
				GameManager.Instance.UserId = "b_clara";
				Storage.Save();
				folder = first.DataFolder;
			}
			using (var game = new Game(folder))
			{
				OpenBonusGame(game, EnterMachine(game, 1, 0));
				var t = game.Server.tournaments.First(k => k.Id == GameManagerStatics.tournamentId);
				// The lock guards the server's tournament entries while the test adds a boost that
				// has not been applied yet. The client picks it up over its connection.
				lock (game.Server) t.Entries.First(e => e.Uid == "b_clara").NotApplied.Add("1,b_anna,5,freeze");
				var tnt = game.Find<TournamentGame>();
				// The boost arrives over a socket in real time, so the loop pumps frames with real
				// sleeps, up to 100 times.
				for (int i = 0; i < 100 && !tnt.BoostActive(BoostType.freeze); i++)
				{
					game.Run(0.1f);
					System.Threading.Thread.Sleep(20);
				}
				Assert.True(tnt.BoostActive(BoostType.freeze));
				Assert.False(game.Click("startButton"));
				// Keeps trying startButton every frame. It only succeeds once the freeze has
				// ended, which the next line confirms.
				Assert.True(game.RunUntil(() => game.Click("startButton"), 10));
				Assert.False(tnt.BoostActive(BoostType.freeze));
			}
		}

		/// <summary>The vampire's machine sends a bonus win to the risk game.</summary>
		[Fact]
		public void TheVampireRedrawsThePrizeFiveTimesAndTakeSendsItToTheRiskGame()
		{
			using (var game = new Game())
			{
				OpenBonusGame(game, EnterMachine(game, 5));
				Assert.Equal("Tries: 5", game.Text("triesText"));
				for (int i = 0; i < 5; i++)
				{
					Assert.True(game.Click("riskButton"));
					game.Run(2);
					Assert.InRange(Number(game.Text("BonusGameVampireTip(Clone)/winText")), 50, 300);
				}
				Assert.Equal("Tries: 0", game.Text("triesText"));
				Assert.False(game.Click("riskButton"));
				int prize = Number(game.Text("BonusGameVampireTip(Clone)/winText"));
				Assert.True(game.Click("takeButton"));
				game.Run(5);
				Assert.Null(game.Find<BonusGameVampireTip>());
				// Take does not credit the prize; it passes the prize to the risk game, whose own
				// take button pays it out.
				Assert.Equal(1000, Credits(game));
				Assert.Equal(prize, Number(game.Text("riskGame/winText")));
				Assert.True(game.Click("riskGame/takeButton"));
				game.Run(2);
				Assert.Equal(1000 + prize, Credits(game));
			}
		}

		[Fact]
		public void TheZombieWindowClosesOnOkAndGivesTheMachineBack()
		{
			using (var game = new Game())
			{
				Machine machine = EnterMachine(game, 6);
				OpenBonusGame(game, machine);
				// A spin clicked while the zombie window is open takes no bet, because the credits
				// stay at 1000.
				game.Click("spinButton");
				game.Run(1);
				Assert.Equal(1000, Credits(game));
				Assert.True(game.Click("BonusGameZombie(Clone)/okButton"));
				game.Run(3);
				Assert.Null(game.Find<BonusGameZombie>());
				Assert.Equal(1000, Credits(game));
				Assert.True(game.Click("spinButton"));
				// Once the window has closed, a spin takes the bet of 10 at once.
				Assert.Equal(990, Credits(game));
			}
		}
	}
}
