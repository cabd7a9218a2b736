/*
 * Drives the game through the Game host's text commands (drag, hold and where) and its Click
 * helper, as a player would by touch. Anna starts a game from preset preferences with both
 * tutorial passes and the opening casino animation marked done. It then runs until the first
 * casino's player count reads 3. X performs a drag, waits for the glide to settle and reads the
 * object's screen x from the where reply. The tests check drag limits on the street and inside a
 * casino, swipe paging against the arrow buttons, and auto spin.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	/// <summary>A player's taps, drags and holds, given as typed commands.</summary>
	[Collection("engine")]
	public class InputTests
	{
		static Game Anna()
		{
			var game = new Game(Game.Prefs("userId", "b_anna", "playerName", "Anna", "secondTutorialCasinoPass", "1", "firstTutorialCasinoPass", "1",
				"firstCasinosAnimationShown", "1", "newLevelBonus", "3"));
			game.RunUntil(() => game.Text("casinos0/playersText") == "3");
			return game;
		}

		/// <summary>The screen x of the object, as `where` prints it, once the drag's glide has ended.</summary>
		static float X(Game game, string drag, string name)
		{
			Assert.StartsWith("dragged", game.Command(drag));
			game.Run(2);
			// The where reply is split on spaces and its second-last word is taken as x, parsed in
			// the invariant culture so the decimal point reads the same under any locale.
			return float.Parse(game.Command("where " + name).Split(' ').Reverse().Skip(1).First(), CultureInfo.InvariantCulture);
		}

		[Fact]
		public void DragsMoveTheStreetAndACasinosTilesAndStopAtTheirEnds()
		{
			using (var game = Anna())
			{
				// A drag right at the left end leaves casinos0 at 640, while a 400-pixel drag left
				// from there moves it by exactly 400, to 240.
				Assert.Equal(640f, X(game, "drag 200 360 1200 360", "casinos0"));
				Assert.Equal(240f, X(game, "drag 900 360 500 360", "casinos0"));
				// A long drag right from 240 brings it back near the end, expected between 540 and
				// 640 once the glide ends.
				Assert.InRange(X(game, "drag 100 360 1200 360", "casinos0"), 540f, 640f);
				float end = 0;
				// Six long drags left reach the far end, where casinos5 is expected to rest
				// between 640 and 740.
				for (int i = 0; i < 6; i++)
				{
					end = X(game, "drag 1200 360 100 360", "casinos5");
				}
				Assert.InRange(end, 640f, 740f);

				Assert.True(game.Click("casinos0/uiItem"));
				Assert.True(game.RunUntil(() => game.Text("machine 1/titleText") != null));
				game.Run(1);
				// Inside the casino the machine row keeps the same limits: machine 0 rests at 640
				// at one end and machine 1 at 640 at the other, however often it is dragged
				// further.
				Assert.Equal(640f, X(game, "drag 100 360 1200 360", "machine 0"));
				Assert.InRange(X(game, "drag 700 360 600 360", "machine 0"), 121f, 600f);
				Assert.Equal(640f, X(game, "drag 1200 360 100 360", "machine 1"));
				Assert.Equal(640f, X(game, "drag 1200 360 100 360", "machine 1"));
				Assert.Equal(640f, X(game, "drag 100 360 1200 360", "machine 0"));
			}
		}

		[Fact]
		public void ASwipeTurnsTheShopsAndMyCardsPagesAsTheArrowsDo()
		{
			using (var game = Anna())
			{
				Assert.True(game.Click("dollarsButton"));
				game.Run(1);
				BookmarkPager pager = game.Find<LevelSelectController>().windowBookmarks.shopWindow.bookmarkPager;
				int start = pager.GetActualPage();
				// A 600-pixel drag left turns the shop page, and the arrow buttons are then
				// expected to step between the same two pages the swipes reach.
				game.Command("drag 900 360 300 360");
				game.Run(1);
				int swiped = pager.GetActualPage();
				Assert.NotEqual(start, swiped);
				Assert.True(game.Click("shopLeftButton"));
				game.Run(1);
				Assert.Equal(start, pager.GetActualPage());
				Assert.True(game.Click("shopRightButton"));
				game.Run(1);
				Assert.Equal(swiped, pager.GetActualPage());
				game.Command("drag 300 360 900 360");
				game.Run(1);
				Assert.Equal(start, pager.GetActualPage());

				Assert.True(game.Click("buttonsToggle1/uiItem"));
				game.Run(1);
				// The first card's name stands for the visible My Cards page, so a changed name
				// means a turned page.
				string first = game.Text("myCardsWindow/boostItems0/boostName");
				Assert.True(game.Click("myCardsRightButton"));
				game.Run(2);
				string next = game.Text("myCardsWindow/boostItems0/boostName");
				Assert.NotEqual(first, next);
				game.Command("drag 900 360 300 360");
				game.Run(2);
				string swipedCards = game.Text("myCardsWindow/boostItems0/boostName");
				Assert.NotEqual(next, swipedCards);
				Assert.True(game.Click("myCardsLeftButton"));
				game.Run(2);
				Assert.Equal(next, game.Text("myCardsWindow/boostItems0/boostName"));
				game.Command("drag 300 360 900 360");
				game.Run(2);
				Assert.Equal(first, game.Text("myCardsWindow/boostItems0/boostName"));
			}
		}

		static int Credits(Game game)
		{
			// The credits text is shown with thousands commas, which are removed before parsing.
			return int.Parse(game.Text("Machine/creditsText").Replace(",", ""));
		}

		[Fact]
		public void HoldingSpinOpensAutoSpinWhoseRoundsPlayAloneUntilAWindowOpensOrTheChipsRunOut()
		{
			using (var game = Anna())
			{
				Assert.True(game.Click("casinos0/uiItem"));
				game.Run(4);
				Assert.True(game.Click("machine 1/goButton"));
				Assert.True(game.RunUntil(() => game.Text("Machine/creditsText") != null, 20));
				game.Run(3);
				Machine machine = game.Find<Machine>();
				// Before the spin button is held, the round buttons are not clickable.
				Assert.False(game.Click("roundButtons0"));
				// A fixed seed makes the spin outcomes repeat from run to run.
				UnityEngine.Random.InitState(3);
				Assert.Equal("held spinButton 1.5", game.Command("hold spinButton 1.5"));
				int credits = Credits(game);
				// Holding spin for 1.5 s opens the round choice without spending chips, so the
				// credits are still the starting 500.
				Assert.Equal(500, credits);
				Assert.True(game.Click("roundButtons0"));
				string remaining = game.Text("spinButton/remainingTextMesh");
				int rounds = 0;
				// Each change of the remaining count is one finished round: the bet of 1 is taken
				// and that round's win is added, and the shown credits must match the running
				// total.
				Assert.True(game.RunUntil(() =>
				{
					if (game.Text("spinButton/remainingTextMesh") != remaining)
					{
						remaining = game.Text("spinButton/remainingTextMesh");
						rounds++;
						credits += int.Parse(game.Text("Machine/winText").Replace(",", "")) - 1;
						Assert.Equal(credits, Credits(game));
					}
					return !machine.autoSpin;
				}, 120));
				// roundButtons0 is expected to give ten rounds.
				Assert.Equal(10, rounds);

				game.Command("hold spinButton 1.5");
				Assert.True(game.Click("roundButtons1"));
				game.Run(3);
				// Opening the win table is expected to stop auto spin.
				Assert.True(game.Click("winTableButton"));
				game.Run(3);
				Assert.False(machine.autoSpin);
				Assert.True(game.Click("winTable/closeButton"));
				game.Run(2);

				// The lowest bet's minus wraps to the highest, 250.
				Assert.True(game.Click("minusButton"));
				game.Command("hold spinButton 1.5");
				Assert.True(game.Click("roundButtons3"));
				// At the highest bet, auto spin is expected to run until fewer than 250 credits
				// remain, then stop and show the need-chips bubble.
				Assert.True(game.RunUntil(() => !machine.autoSpin, 120));
				Assert.InRange(Credits(game), 0, 249);
				Assert.True(game.Find<NeedChipsBubble>().gameObject.activeSelf);
			}
		}
	}
}
