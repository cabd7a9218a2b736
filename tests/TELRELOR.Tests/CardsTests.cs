/*
 * Tests of the card screens, played against the server's player b_anna, whose cards string and
 * dollars are set on the server before the lobby runs. MyCards opens the cards window from the
 * lobby toggle, and Page reads the card names on the current page, up to six. The UI tests click
 * info and buy buttons, then check both the window's texts and the server's player record after an
 * upgrade is paid. The last test checks, without any UI, that Boosts and BoostsCombination read
 * back exactly what they write in each of their string formats.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	[Collection("engine")]
	public class CardsTests
	{
		/// <summary>The server's Anna, past the tutorial, with the given cards and dollars; her level's bonus is taken.</summary>
		static Game Anna(string boosts2, long dollars = 40000)
		{
			// The stored preferences make the client start as Anna, a returning player past the
			// second tutorial, so the lobby logs her in and reads her cards from the server.
			var game = new Game(Game.Prefs("secondTutorialCasinoPass", "1", "userId", "b_anna", "playerName", "Anna"));
			GameServer.Player anna = game.Server.FindPlayer("b_anna");
			anna.Boosts2 = boosts2;
			anna.Dollars = dollars;
			anna.LBonus = 3;
			game.Run(4);
			return game;
		}

		static Game MyCards(string boosts2, long dollars = 40000)
		{
			Game game = Anna(boosts2, dollars);
			Assert.True(game.Click("buttonsToggle1/uiItem"));
			game.Run(1);
			return game;
		}

		static string[] Page(Game game)
		{
			// Names that are not shown come back null and are dropped, so a short last page gives
			// fewer than six entries.
			return Enumerable.Range(0, 6).Select(i => game.Text("myCardsWindow/boostItems" + i + "/boostName")).Where(t => t != null).ToArray();
		}

		[Fact]
		public void MyCardsShowOwnedCardsFirstSixToAPageTurnedByArrows()
		{
			using (Game game = MyCards("1;1:1:12,3:2:30,6:1:3"))
			{
				// Freeze and fast spins have the cards and dollars for their next level; slot lacks cards.
				Assert.Equal("2", game.Text("LevelSelectController/cardsForUpgradeText"));
				Assert.Equal(new[] { "FREEZE", "FAST SPINS", "CRAZY WILD", "SLOT", "SUCKER", "MULTI WILDS" }, Page(game));
				Assert.Equal("Level 2", game.Text("boostItems1/levelText"));
				// A card Anna does not own shows level 0.
				Assert.Equal("Level 0", game.Text("boostItems4/levelText"));

				Assert.True(game.Click("myCardsRightButton"));
				game.Run(2);
				Assert.Equal(new[] { "FIRE", "FIREBALL", "FREE SPIN", "MAX BET", "REFRESH", "SPEED UP" }, Page(game));
			}
		}

		[Fact]
		public void UpgradingACardPaysItsPriceRaisesItsLevelAndTellsTheServer()
		{
			using (Game game = MyCards("1;1:1:12,3:2:30,6:1:3"))
			{
				Assert.True(game.Click("boostItems0/infoButton"));
				game.Run(1);
				Assert.Equal("FREEZE", game.Text("cardInfo/title"));
				Assert.Equal("Level 1", game.Text("cardInfo/levelText"));
				Assert.Equal("Normal", game.Text("cardInfo/rarity"));
				Assert.Equal("5 s", game.Text("cardInfo/effect"));
				Assert.Equal("+1 s", game.Text("cardInfo/bonusOfUpgradeEffect"));
				Assert.Equal("-10 s", game.Text("cardInfo/bonusOfUpgradeRefresh"));
				// The price of the level-1 upgrade is 500 and the next upgrade's price is 2,000.
				// Paying 500 leaves 40000 − 500 = 39500 on the server and in the lobby's dollar
				// text.
				Assert.Equal("500", game.Text("cardInfo/buyTextValue"));

				Assert.True(game.Click("buyButton"));
				game.Run(5);
				Assert.Equal("Level 2", game.Text("cardInfo/levelText"));
				Assert.Equal("6 s", game.Text("cardInfo/effect"));
				Assert.Equal("2,000", game.Text("cardInfo/buyTextValue"));
				GameServer.Player anna = game.Server.FindPlayer("b_anna");
				Assert.Equal(39500, anna.Dollars);
				// After the upgrade, freeze's entry in the server's cards string reads 1:2:2 in
				// place of 1:1:12.
				Assert.Contains("1:2:2", anna.Boosts2);
				Assert.Equal("39,500", game.Text("LevelSelectController/actualDollarsText"));
				// Freeze has just been upgraded, so only one card is still counted as ready to
				// upgrade.
				Assert.Equal("1", game.Text("LevelSelectController/cardsForUpgradeText"));
				Assert.Equal("Level 2", game.Text("boostItems0/levelText"));
			}
		}

		[Fact]
		public void ACardShortOfDollarsOrCardsCannotBeUpgraded()
		{
			// 400 dollars is less than freeze's 500 price, so no card counts as ready although
			// freeze has the cards. SLOT lacks cards, so both buy buttons refuse and the server's
			// dollars stay at 400.
			using (Game game = MyCards("1;1:1:12,6:1:3", 400))
			{
				Assert.Equal("0", game.Text("LevelSelectController/cardsForUpgradeText"));
				Assert.True(game.Click("boostItems0/infoButton"));
				game.Run(1);
				Assert.False(game.Click("buyButton"));
				Assert.True(game.Click("closeButton"));
				game.Run(1);
				Assert.True(game.Click("boostItems3/infoButton"));
				game.Run(1);
				Assert.Equal("SLOT", game.Text("cardInfo/title"));
				Assert.False(game.Click("buyButton"));
				game.Run(1);
				Assert.Equal(400, game.Server.FindPlayer("b_anna").Dollars);
			}
		}

		[Fact]
		public void ACardReadyToUpgradeShownAgainPulsesItsHighlightOnce()
		{
			using (Game game = MyCards("1;1:1:12,6:1:3"))
			{
				Assert.True(game.Click("boostItems0/infoButton"));
				game.Run(1);
				Assert.True(game.Click("closeButton"));
				game.Run(1);
				Assert.True(game.Click("boostItems0/infoButton"));
				game.Run(1);
				// Shown again, the ready card's bar pulses with one tween, not one more each time.
				GameObject highlight = UnityEngine.Object.FindObjectsOfType<ProgressBarCards>().First(b => b.transform.parent.name == "cardInfo").progressBarHighlight.gameObject;
				// LeanTween keeps its tweens in a private static list and each LTDescr holds a
				// private target. Counting the entries that target the highlight shows whether
				// reopening the window stacked a second pulse.
				var tweens = (System.Collections.IList)typeof(LeanTween).GetField("tweens", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				Assert.Equal(1, tweens.Cast<LTDescr>().Count(t => ReferenceEquals(typeof(LTDescr).GetField("target", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t), highlight)));
			}
		}

		[Fact]
		public void BoostsStringsReadBackWhatTheClientWrites()
		{
			var written = new Boosts(null);
			written[BoostType.freeze].SetAndActivate(1, 12);
			written[BoostType.fire].SetAndActivate(3, 7);
			var read = new Boosts(null);
			// GetBoostsValues feeds ParseBoosts2 directly. Every card must come back with the same
			// activated flag, level and progress, in the same order.
			read.ParseBoosts2(written.GetBoostsValues());
			Assert.Equal(written.items.Values.Select(b => (bool)b.ActivatedCard + ":" + b.ActualLevel + ":" + b.ActualLevelProgress),
				read.items.Values.Select(b => (bool)b.ActivatedCard + ":" + b.ActualLevel + ":" + b.ActualLevelProgress));

			var on = new BoostsCombination();
			on.SetBoost(BoostType.freeze, true);
			on.SetBoost(BoostType.fastSpins, true);
			on.SetBoost(BoostType.bonusGameSpin, true);
			var types = Enum.GetValues(typeof(BoostType)).Cast<BoostType>();
			// BoostsCombination reads a "bl" element written by GetStringForServer, or a "boost"
			// element written by GetStringForServerVersion1. Both must give the same on/off state
			// as the source for every BoostType.
			var list = new BoostsCombination(new XElement("user", new XElement("bl", on.GetStringForServer())));
			var bits = new BoostsCombination(new XElement("user", new XElement("boost", on.GetStringForServerVersion1())));
			Assert.Equal(types.Select(on.IsBoostOn), types.Select(list.IsBoostOn));
			Assert.Equal(types.Select(on.IsBoostOn), types.Select(bits.IsBoostOn));
		}
	}
}
