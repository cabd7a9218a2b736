/*
 * Plays the slot machine scene and checks spins, bets, line wins, the risk game, the
 * special-symbol bonus, the mega win and the way home. EnterMachine sets the GameManagerStatics
 * values that a tournament tile sets and loads the game scene. The tests seed UnityEngine.Random
 * so the reels stop the same way on every run. ScreenWin independently recomputes what the five
 * lines pay from the symbols listed by Program.Screen and the pay table in machines.xml, and the
 * machine's own win text and credits are compared against that sum.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	/// <summary>The slot machine, played from a tournament tile of the lobby.</summary>
	[Collection("engine")]
	public class SlotMachineTests
	{
		/// <summary>As a tournament tile does: the tournament's values, then the game scene.</summary>
		static Machine EnterMachine(Game game, int chips, int machine = 1)
		{
			// Lets the lobby finish starting before its scene is replaced.
			game.Run(2);
			GameManagerStatics.machineAssetToLoad = machine;
			// The id of the first server tournament on automat 1 stands for the tile's tournament.
			GameManagerStatics.tournamentId = game.Server.tournaments.First(t => t.AutomatId == 1).Id;
			GameManagerStatics.tournamentChips = chips;
			GameManagerStatics.tournamentMachineId = machine;
			GameManagerStatics.tournamentMaxBet = 250;
			GameManagerStatics.tournamentBoosts = "1,2,3,11,12,";
			Utils.LoadTELRELORLevel("game");
			// The machine is ready once it exists and shows its credits text; two more seconds let
			// it settle.
			Assert.True(game.RunUntil(() => game.Find<Machine>() != null && game.Text("Machine/creditsText") != null, 20));
			game.Run(2);
			return game.Find<Machine>();
		}

		static int Number(string text)
		{
			// Drops separators and the plus sign: "+1,500" gives 1500.
			return int.Parse(text.Replace(",", "").Replace("+", ""));
		}

		/// <summary>The reels as shown, row by row, and what the first five pay lines pay on them by the machines file.</summary>
		static int ScreenWin(Game game, int bet)
		{
			XElement items = XDocument.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "machines.xml")).Root.Element("items");
			// Maps each sprite name to the first character of its symbol.
			var symbols = items.Elements("item").ToDictionary(x => (string)x.Attribute("sprite"), x => ((string)x.Attribute("symbol"))[0]);
			// Maps each symbol to six pays indexed by run length 0 to 5; items without a win
			// attribute pay nothing.
			var pays = items.Elements("item").ToDictionary(x => ((string)x.Attribute("symbol"))[0], x => ((string)x.Attribute("win") ?? "0,0,0,0,0,0").Split(',').Select(int.Parse).ToArray());
			var shown = Example.Program.Screen();
			char[,] reels = new char[3, 5];
			for (int i = 0; i < 15; i++)
			{
				string line = shown.Single(l => l.StartsWith("Machine/slots" + i + " ["));
				// Slots run down each reel: slot i is row i % 3 of reel i / 3, so slot 4 is row 1
				// of reel 1.
				reels[i % 3, i / 3] = symbols[line.Substring(line.IndexOf('[') + 1).TrimEnd(']')];
			}
			// Each line gives the row for reels 0 to 4: middle, top, bottom, then a V and an
			// inverted V.
			int[][] lines = { new[] { 1, 1, 1, 1, 1 }, new[] { 0, 0, 0, 0, 0 }, new[] { 2, 2, 2, 2, 2 }, new[] { 0, 1, 2, 1, 0 }, new[] { 2, 1, 0, 1, 2 } };
			int win = 0;
			foreach (int[] l in lines)
			{
				string s = new string(Enumerable.Range(0, 5).Select(r => reels[l[r], r]).ToArray());
				int best = 0;
				// Every start position is tried and only the best paying run counts for the line.
				for (int i = 0; i < 5; i++)
				{
					char symbol = 'W';
					int n = 0;
					// A run grows while the next symbol is W, matches, or is anything but G while
					// only W has been seen. W takes the first other symbol: "WWAAB" gives A with n
					// = 4.
					for (int j = i; j < 5 && (s[j] == 'W' || s[j] == symbol || (symbol == 'W' && s[j] != 'G')); j++, n++)
					{
						symbol = s[j] == 'W' ? symbol : s[j];
					}
					// n is at most 5, so the index stays within the six pays.
					best = Math.Max(best, pays[symbol][n] * bet);
				}
				win += best;
			}
			return win;
		}

		static int Credits(Game game)
		{
			return Number(game.Text("Machine/creditsText"));
		}

		[Fact]
		public void ATapSpinsForTheBetPaysTheLinesOnTheReelsAndAWinCanGoToTheRiskGame()
		{
			using (var game = new Game())
			{
				EnterMachine(game, 1000);
				Assert.True(game.Click("plusButton"));
				Assert.True(game.Click("plusButton"));
				// Two steps up from the lowest bet of 1 give 5.
				Assert.Equal("+5", game.Text("InfoPanel/betTextMesh"));
				// A fixed seed makes the spins and their results repeatable.
				UnityEngine.Random.InitState(7);
				int chips = 1000, win = 0;
				for (int spin = 0; spin < 15 && win == 0; spin++)
				{
					Assert.True(game.Click("spinButton"));
					// The bet is taken as soon as the spin starts, before the reels stop.
					Assert.Equal(chips - 5, Credits(game));
					game.Run(8);
					win = ScreenWin(game, 5);
					// Running total: each spin adds its win and costs the bet of 5.
					chips += win - 5;
					Assert.Equal(chips, Credits(game));
					Assert.Equal(win, Number(game.Text("Machine/winText")));
				}
				Assert.NotEqual(0, win);

				Assert.True(game.Click("riskButton"));
				game.Run(1);
				// Entering the risk game stakes the win, taking it off the credits; "take" gives
				// it back and closes the game.
				Assert.Equal(chips - win, Credits(game));
				Assert.True(game.Click("riskGame/takeButton"));
				game.Run(2);
				Assert.Null(game.Find<RiskGame>());
				Assert.Equal(chips, Credits(game));
			}
		}

		[Fact]
		public void AWinIsCountedUpOnTheLineHighlightWithItsSoundAndThePayTableShowsTheMachinesSymbols()
		{
			using (var game = new Game())
			{
				EnterMachine(game, 1000);
				UnityEngine.Random.InitState(7);
				int win = 0;
				for (int spin = 0; spin < 15 && win == 0; spin++)
				{
					Assert.True(game.Click("spinButton"));
					game.Run(8);
					win = Number(game.Text("Machine/winText"));
				}
				Assert.Equal("+" + win, game.Text("lineWinHighlight/textMesh"));
				// One of the line-sound sources plays the win or the wild clip.
				Assert.Contains(game.Find<WinLinesSounds>().GetComponentsInChildren<AudioSource>(), s => s.isPlaying && (s.clip.name == "win" || s.clip.name == "wild"));

				Assert.True(game.Click("winTableButton"));
				game.Run(1);
				var shown = Example.Program.Screen();
				Assert.Contains(shown, l => l.EndsWith("winTableSymbols/bonusSprite [item_bonus]"));
				Assert.Contains(shown, l => l.EndsWith("winTableSymbols/wildSprite [item_wild]"));
				Assert.True(game.Click("winTable/closeButton"));
				game.Run(1);
				Assert.False(game.Find<Windows>().WindowOpened());
			}
		}

		[Fact]
		public void OnPirateChestEachMAddsOnceTheWinAndTheLineHighlightShowsTheWinAsCredited()
		{
			using (var game = new Game())
			{
				EnterMachine(game, 1000, 2);
				UnityEngine.Random.InitState(7);
				int win = 0, m = 0;
				// Spins, up to 40, until one both wins and shows at least one special symbol.
				for (int spin = 0; spin < 40 && (win == 0 || m == 0); spin++)
				{
					Assert.True(game.Click("spinButton"));
					game.Run(8);
					win = Number(game.Text("Machine/winText"));
					m = Example.Program.Screen().Count(l => l.StartsWith("Machine/slots") && l.EndsWith("[item_special]"));
				}
				Assert.True(m > 0);
				// Each special symbol adds the line sum once more: with m = 2 and lines paying 30,
				// the win is 3 × 30 = 90.
				Assert.Equal((1 + m) * ScreenWin(game, Number(game.Text("InfoPanel/betTextMesh"))), win);
				Assert.Equal("+" + win, game.Text("lineWinHighlight/textMesh"));
			}
		}

		[Fact]
		public void ThreeSpecialSymbolsStartTheMegaWinWhoseStopwatchDoublesTheWinsUntilItRunsOut()
		{
			using (var game = new Game())
			{
				Machine machine = EnterMachine(game, 1000);
				// Seed 16 draws a winning screen with three M.
				UnityEngine.Random.InitState(16);
				Assert.True(game.Click("spinButton"));
				game.Run(8);
				// Three special symbols on this seeded screen.
				Assert.Equal(3, Example.Program.Screen().Count(l => l.StartsWith("Machine/slots") && l.EndsWith("[item_special]")));
				int win = Number(game.Text("Machine/winText"));
				Assert.True(win > 0);
				// The mega-win window opens with its stopwatch at 30 seconds.
				Assert.True(game.Find<Windows>().WindowOpened(WindowType.megaWin));
				Assert.Equal("00:30", game.Text("stopWatch/timeText"));
				Assert.True(game.Click("megaWin/closeButton"));
				game.Run(1);

				// Reseeding with 16 repeats the same screen, so the win is exactly doubled and no
				// second mega-win window opens while the stopwatch runs.
				UnityEngine.Random.InitState(16);
				Assert.True(game.Click("spinButton"));
				game.Run(8);
				Assert.Equal(2 * win, Number(game.Text("Machine/winText")));
				Assert.False(game.Find<Windows>().WindowOpened());
				// 9 seconds have passed since the stopwatch started: 1 after closing the window
				// and 8 of spinning, so 21 remain.
				Assert.Equal("00:" + (30 - 9), game.Text("stopWatch/timeText"));

				// Once the stopwatch hides, the same screen pays its plain win again.
				Assert.True(game.RunUntil(() => !machine.stopWatch.gameObject.activeSelf, 30));
				UnityEngine.Random.InitState(16);
				Assert.True(game.Click("spinButton"));
				game.Run(8);
				Assert.Equal(win, Number(game.Text("Machine/winText")));
			}
		}

		[Fact]
		public void TheBetStepsWithinItsBoundsAndSpinsOnlyWhenThePlayerCanPay()
		{
			using (var game = new Game())
			{
				// 30 chips cover bets up to 25 but not 50.
				EnterMachine(game, 30);
				foreach (string bet in new[] { "+2", "+5", "+10", "+20", "+25" })
				{
					Assert.True(game.Click("plusButton"));
					Assert.Equal(bet, game.Text("InfoPanel/betTextMesh"));
				}
				Assert.True(game.Click("plusButton"));
				Assert.Equal("+50", game.Text("InfoPanel/betTextMesh"));
				// At 50 the spin button shows its disabled sprite and refuses the click.
				Assert.Contains("InfoPanel/spinButton [Btn_Spin_D]", Example.Program.Screen());
				Assert.False(game.Click("spinButton"));
				// Four more steps reach 250, the tournament's maximum bet set in EnterMachine, and
				// plus then refuses.
				for (int i = 0; i < 4; i++)
				{
					Assert.True(game.Click("plusButton"));
				}
				Assert.Equal("+250", game.Text("InfoPanel/betTextMesh"));
				Assert.False(game.Click("plusButton"));
				// Ten steps down cover the eleven bets from 250 to 1.
				for (int i = 0; i < 10; i++)
				{
					Assert.True(game.Click("minusButton"));
				}
				Assert.Equal("+1", game.Text("InfoPanel/betTextMesh"));
				Assert.Contains("InfoPanel/spinButton [Btn_Spin]", Example.Program.Screen());

				// Minus at the lowest bet wraps to the highest, which the chips do not cover.
				Assert.True(game.Click("minusButton"));
				Assert.Equal("+250", game.Text("InfoPanel/betTextMesh"));
				// The click is taken but the spin is refused: credits stay 30 and the need-chips
				// bubble shows.
				Assert.True(game.Click("spinButton"));
				game.Run(1);
				Assert.Equal(30, Credits(game));
				Assert.True(game.Find<NeedChipsBubble>().gameObject.activeSelf);
			}
		}

		[Fact]
		public void HomeAsksAndThenGoesBackToTheLobby()
		{
			using (var game = new Game())
			{
				EnterMachine(game, 1000);
				// Home asks first; the done-playing window's home button then loads the lobby.
				Assert.True(game.Click("gameController/homeButton"));
				game.Run(1);
				Assert.True(game.Click("donePlaying/homeButton"));
				Assert.True(game.RunUntil(() => game.Find<Machine>() == null && game.Text("LevelSelectController/levelText") != null, 20));
			}
		}
	}
}
