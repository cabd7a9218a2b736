/*
 * Checks the lobby shop end to end: paging, dollar packages bought with bricks, suitcases, the
 * day's boost cards, brick packs paid through the store, the shop's rewarded video and the hot
 * deal. LoggedIn builds each game on fresh prefs or a folder passed in, and writes a known player
 * record to the server before any frame runs. It returns only once the client shows the server's
 * brick count, so each test starts from 10,000 dollars and 35 bricks. Purchases are then checked
 * on the server's Player record: balances, the Actions log, whose last entry ends with the kind,
 * price and item of a buy, and the DailyBoosts string.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using GameServer;
using TELRELOR;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	[Collection("engine")]
	public class ShopTests
	{
		/// <summary>A new player (level 1, 10,000 dollars, 35 bricks) past the tutorial, logged in.</summary>
		internal static Game LoggedIn(string folder = null, Action<Game> beforeLogin = null)
		{
			// A folder from an earlier game is reused as it is, which is how a second start sees
			// the first start's saved prefs and pending tokens.
			var game = new Game(folder ?? Game.Prefs("userId", "shopper", "playerName", "Me", "secondTutorialCasinoPass", "1", "firstTutorialCasinoPass", "1",
				"firstCasinosAnimationShown", "1"));
			// Written before any frame runs, so the first login fetches these values and
			// overwrites any earlier record for the same id.
			game.Server.players["shopper"] = new Player { Uid = "shopper", Name = "Me", Wins = 1, Dollars = 10000, Bricks = 35 };
			// beforeLogin runs after the game is built but before the wait for login, for server
			// changes that the first connection must already see.
			if (beforeLogin != null)
				beforeLogin(game);
			// Login counts as complete when the client's brick count equals the server's; one more
			// second lets the lobby settle.
			Assert.True(game.RunUntil(() => GameManager.Instance.ActualBricks == game.Server.players["shopper"].Bricks));
			game.Run(1);
			return game;
		}

		static Player Me(Game game)
		{
			// Looks the record up by the UserId the client holds, so it follows whatever id login
			// set.
			return game.Server.FindPlayer(GameManager.Instance.UserId);
		}

		static ShopWindow Shop(Game game)
		{
			return game.Find<LevelSelectController>().windowBookmarks.shopWindow;
		}

		[Fact]
		public void TheShopPagesByButtonsAndOpensOnDollarsOrBricks()
		{
			using (var game = LoggedIn())
			{
				// The dollars button opens the shop on its dollars page.
				Assert.True(game.Click("dollarsButton"));
				game.Run(1);
				Assert.True(Shop(game).IsActualPageDollars());
				Assert.True(game.Click("bricksButton"));
				Assert.True(Shop(game).IsActualPageBricks());
				// Right from the bricks page gives page 0, and left from there is the bricks page
				// again.
				Assert.True(game.Click("shopRightButton"));
				game.Run(1);
				Assert.Equal(0, Shop(game).bookmarkPager.GetActualPage());
				Assert.True(game.Click("shopLeftButton"));
				game.Run(1);
				Assert.True(Shop(game).IsActualPageBricks());
			}
		}

		[Fact]
		public void TheDollarsPageListsPackagesScaledByTheLevelBoughtForBricksUnlessTooFewBricks()
		{
			using (var game = LoggedIn())
			{
				// Both level values are set to 3 so the packages are scaled for level 3.
				GameManager.Instance.ActualLevel = 3;
				GameManager.Instance.NewLevelBonus = 3;
				Assert.True(game.Click("dollarsButton"));
				game.Run(1);
				// Level 3: 1.2 times myCasino's 5,000 and 20,000.
				Assert.Equal("+6,000", game.Text("dollarsItem1/amountDollars"));
				Assert.Equal("+24,000", game.Text("dollarsItem2/amountDollars"));
				Assert.True(game.Click("dollarsItem1/infoButton"));
				game.Run(1);
				Assert.Equal("+6,000", game.Text("shopInfoDollarPage/amountDollars"));
				Assert.True(game.Click("buyDollars"));
				// The first package costs 10 bricks: 35 down to 25.
				Assert.True(game.RunUntil(() => Me(game).Bricks == 25));
				// Waits for both the screen text and the Actions entry, which can arrive at
				// different frames.
				Assert.True(game.RunUntil(() => game.Text("actualBrickText") == "25" && Me(game).Actions.Count > 0));
				Assert.Equal(16000, Me(game).Dollars);
				// The entry ends with kind 1, price 10 and the 6,000 dollars bought.
				Assert.Matches("^0;[0-9]+;1;10;6000$", Me(game).Actions.Last());

				Assert.True(game.Click("shopInfoDollarPage/closeButton"));
				game.Run(1);
				Assert.True(game.Click("dollarsItem2/infoButton"));
				game.Run(1);
				// With 25 bricks left, the second package is beyond reach: buyDollars cannot be
				// clicked and the count stays 25.
				Assert.False(game.Click("buyDollars"));
				game.Run(1);
				Assert.Equal(25, Me(game).Bricks);
			}
		}

		[Fact]
		public void ASuitcaseIsBoughtForBricksAndOpensItemByItemCreditingTheServer()
		{
			using (var game = LoggedIn())
			{
				Assert.True(game.Click("dollarsButton"));
				game.Run(1);
				// Left from the dollars page lands on the suitcase page.
				Assert.True(game.Click("shopLeftButton"));
				game.Run(1);
				Assert.True(game.Click("suitcaseItem1/infoButton"));
				game.Run(1);
				Assert.Equal("+1,500 - +3,000", game.Text("shopInfoSuitcasePage/dollarsSuitcase"));
				Assert.Equal("2 - 5", game.Text("shopInfoSuitcasePage/bricksSuitcase"));
				// Card progress over the activated boosts before the buy, to compare with the
				// server's total after opening.
				int cardsBefore = GameManager.Instance.boosts.items.Values.Where(b => b.ActivatedCard).Sum(b => (int)b.ActualLevelProgress);
				Assert.True(game.Click("buySuitcase"));
				// The suitcase costs 15 bricks: 35 down to 20.
				Assert.True(game.RunUntil(() => Me(game).Bricks == 20 && Me(game).Actions.Count > 0));
				// Kind 3, price 15, item 1.
				Assert.Matches("^0;[0-9]+;3;15;1$", Me(game).Actions.Last());

				// The large suitcase opens: dollars (1,500-3,000 at level 1), maybe 2-5 bricks, then its cards, one per click.
				var shown = new System.Collections.Generic.List<string>();
				Windows windows = game.Find<Windows>();
				Assert.True(game.RunUntil(() => windows.WindowObject is SuitcaseOpening));
				// Each pass waits for an item title, gives the item 1.5 s to count up, records its
				// title and number, and clicks on. The loop stops when the window object becomes
				// null or RunUntil times out.
				while (game.RunUntil(() => !string.IsNullOrEmpty(game.Text("suitcaseOpening/item/title")) || windows.WindowObject == null) && windows.WindowObject != null)
				{
					game.Run(1.5f);
					shown.Add(game.Text("suitcaseOpening/item/title") + " " + game.Text("item/number/numberText"));
					Assert.True(game.Click("suitcaseOpening/button"));
					game.Run(0.5f);
				}
				// The first item is dollars: "Dollars 2,400" parses to 2400.
				int dollars = int.Parse(shown[0].Substring("Dollars ".Length).Replace(",", ""));
				Assert.InRange(dollars, 1500, 3000);
				// The second item is bricks only when its title says so; otherwise it is already
				// the first card.
				int bricks = shown[1].StartsWith("Bricks ") ? int.Parse(shown[1].Substring("Bricks ".Length)) : 0;
				Assert.True(bricks == 0 || bricks >= 2 && bricks <= 5);
				// Skipping 1 or 2 leading items leaves only cards, whose numbers end in x: "Freeze
				// 2x" adds 2.
				int cards = shown.Skip(bricks == 0 ? 1 : 2).Sum(t => int.Parse(t.Substring(t.LastIndexOf(' ') + 1).TrimEnd('x')));
				Assert.InRange(cards, 4, 8);
				// The server credits exactly what the opening showed.
				Assert.True(game.RunUntil(() => Me(game).Dollars == 10000 + dollars && Me(game).Bricks == 20 + bricks));
				// The second ';' field of Boosts2 lists boosts as colon-separated parts with the
				// progress third; its sum equals the earlier client sum plus the cards opened.
				Assert.Equal(cardsBefore + cards, Me(game).Boosts2.Split(';')[1].Split(',').Sum(b => int.Parse(b.Split(':')[2])));
				// N0 adds thousand separators, as the lobby shows the balance.
				Assert.Equal((10000 + dollars).ToString("N0"), game.Text("actualDollarsText"));
			}
		}

		[Fact]
		public void TheDaysThreeCardsOfTheLevelAreOfferedABoughtOneIsNotSoldAgainThatDayAndANewDayDrawsAnew()
		{
			using (var game = LoggedIn())
			{
				// At level 1 the offer draws from freeze, fast spins, crazy wild and slot.
				string[] offer = Me(game).DailyBoosts.Split(';')[2].Split(',');
				Assert.Equal(3, offer.Length);
				Assert.All(offer, o => Assert.Contains(o.Split(':')[0], new[] { "1", "3", "4", "6" }));
				Assert.True(game.Click("dollarsButton"));
				game.Run(1);
				// Two pages left of the dollars page is the cards page.
				Assert.True(game.Click("shopLeftButton"));
				game.Run(1);
				Assert.True(game.Click("shopLeftButton"));
				game.Run(1);
				string name = game.Text("cards0/boostName");
				Assert.NotNull(game.Text("cards2/boostName"));
				Assert.True(game.Click("cards0/infoButton"));
				game.Run(1);
				int price = int.Parse(offer[0].Split(':')[1]);
				// The price is shown with a plus: a price of 8 shows "+8".
				Assert.Equal("+" + price, game.Text("shopInfoCardPage/priceCard"));
				Assert.Equal(name, game.Text("shopInfoCardPage/nameCard"));
				var type = (BoostType)int.Parse(offer[0].Split(':')[0]);
				// Progress of that boost type before the buy.
				int progress = GameManager.Instance.boosts.items[type].ActualLevelProgress;
				Assert.True(game.Click("buyCard"));
				Assert.True(game.RunUntil(() => Me(game).Bricks == 35 - price));
				// Extra frames make sure the bricks are taken only once.
				game.Run(2);
				Assert.Equal(35 - price, Me(game).Bricks);
				Assert.Equal(progress + 1, (int)GameManager.Instance.boosts.items[type].ActualLevelProgress);
				// The bought card leaves the day's offer; the other two keep their order.
				Assert.Equal(offer.Skip(1), Me(game).DailyBoosts.Split(';')[2].Split(','));
				// The same card cannot be bought twice.
				Assert.False(game.Click("buyCard"));
				// Single makes this buy the only action logged: kind 0, then the price and the
				// boost type.
				Assert.Matches("^0;[0-9]+;0;" + price + ";" + (int)type + "$", Me(game).Actions.Single());

				Assert.True(game.Click("shopInfoCardPage/closeButton"));
				game.Run(1);
				// Switching to toggle 1 and back rebuilds the shop page. It now lists two cards:
				// slot 2 is empty and slot 0 holds another card.
				Assert.True(game.Click("buttonsToggle1/uiItem"));
				game.Run(1);
				Assert.True(game.Click("buttonsToggle0/uiItem"));
				game.Run(1);
				Assert.Null(game.Text("cards2/boostName"));
				Assert.NotEqual(name, game.Text("cards0/boostName"));

				// Dates the offer 86,400 seconds back with an empty list; after a new user-info
				// request the client holds a fresh draw of three.
				Me(game).DailyBoosts = "1;" + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 86400) + ";";
				TCPConnection.Instance.UserInfoHit();
				Assert.True(game.RunUntil(() => GameManager.Instance.boosts.dailyBoosts.Count == 3));
			}
		}

		[Fact]
		public void BrickPacksAreCreditedOnlyWhenPaidAndConfirmedTokensResentOnNextStart()
		{
			string folder;
			using (var game = LoggedIn())
			{
				// Kept so the second game starts on the same prefs, including any tokens pending
				// under prch.
				folder = game.DataFolder;
				Assert.True(game.Click("bricksButton"));
				game.Run(1);
				// Not marked paid at the store, so no bricks are credited and no token is kept.
				Assert.True(game.Click("bricks_pack_2"));
				game.Run(2);
				Assert.Equal(35, Me(game).Bricks);
				Assert.Equal("", PlayerPrefs.GetString("prch"));

				// Marked paid, the click stores the purchase token in prch, one token per line.
				Soomla.Store.SoomlaStore.TestMarkPaid("bricks_pack_2");
				Assert.True(Program.Click("bricks_pack_2"));
				// The server is told this token pays 60 bricks; the client shows 35 + 60 = 95 and
				// empties prch.
				game.Server.MarkPaid(PlayerPrefs.GetString("prch").Split('\n')[0], 0, 60);
				Assert.True(game.RunUntil(() => game.Text("actualBrickText") == "95"));
				Assert.Equal("", PlayerPrefs.GetString("prch"));

				// Paid at the store, the game ends before the server is asked: the token is kept and sent by the next start.
				Soomla.Store.SoomlaStore.TestMarkPaid("bricks_pack_1");
				// Paid at the store, but the game is disposed before the server confirms, so the
				// token stays in prch.
				Assert.True(Program.Click("bricks_pack_1"));
			}
			// The kept token is marked paid for 10 before the first connection; the player is
			// reset to 35 bricks, so the resend gives 45 and empties prch.
			using (var game = LoggedIn(folder, g => g.Server.MarkPaid(PlayerPrefs.GetString("prch").Split('\n')[0], 0, 10)))
			{
				Assert.True(game.RunUntil(() => Me(game).Bricks == 45 && game.Text("actualBrickText") == "45"));
				Assert.Equal("", PlayerPrefs.GetString("prch"));
			}
		}

		[Fact]
		public void TheShopsVideoRefusesAfterTheDaysLimitUntilANewDay()
		{
			using (var game = LoggedIn())
			{
				// Four of the day's five videos seen: the fifth is the last.
				Storage.SetString("shopAds", "1|" + DateTime.Now + "|4");
				// The last field of shopAds is the day's video count; with 4 saved, one more video
				// is allowed.
				Assert.True(game.Click("bricksButton"));
				game.Run(3);
				Assert.True(game.Click("rewardedVideoShop/buttonRewShop"));
				// One brick per video: 35 up to 36.
				Assert.True(game.RunUntil(() => Me(game).Bricks == 36));
				game.Run(3);
				// The fifth video was the day's last, so the button refuses.
				Assert.False(game.Click("rewardedVideoShop/buttonRewShop"));

				// The count saved yesterday is dropped when the shop opens again.
				Storage.SetString("shopAds", "1|" + DateTime.Now.AddDays(-1) + "|5");
				// Leaving through toggle 2 and opening the bricks page again makes the shop read
				// shopAds afresh.
				Assert.True(game.Click("buttonsToggle2/uiItem"));
				game.Run(1);
				Assert.True(game.Click("bricksButton"));
				game.Run(3);
				Assert.True(game.Click("rewardedVideoShop/buttonRewShop"));
				// The new day allows videos again: 36 up to 37.
				Assert.True(game.RunUntil(() => Me(game).Bricks == 37));
			}
		}

		[Fact]
		public void TheBuyBricksWindowOffersARunningUnboughtHotDealFirstWhichPaidCreditsBricksAndSpins()
		{
			using (var game = LoggedIn())
			{
				// The first connection started a deal; one started 61 minutes ago is over and the packs show.
				Windows windows = game.Find<Windows>();
				// The deal's start is kept so it can be put back after the 61-minute test.
				DateTime start = GameManager.Instance.StartHotDealTime;
				GameManager.Instance.StartHotDealTime = start.AddMinutes(-61);
				windows.ShowBuyBrickWindow(null);
				game.Run(1);
				// A null text means the hot-deal menu is not shown, and the regular packs are.
				Assert.Null(game.Text("hotDealMenu/spinsText"));
				Assert.Equal("$9.99", game.Text("bricks_pack_3/buttonText"));
				Assert.True(game.Click("buyBricksWindow(Clone)/closeButton"));
				game.Run(1);

				// The running deal shows first; unpaid at the store, nothing is credited.
				GameManager.Instance.StartHotDealTime = start;
				windows.ShowBuyBrickWindow(null);
				game.Run(1);
				Assert.Equal("5x", game.Text("hotDealMenu/spinsText"));
				// While the deal is offered, the regular packs are hidden.
				Assert.Null(game.Text("bricks_pack_3/buttonText"));
				Assert.True(game.Click("hotDealMenu/buyButton"));
				game.Run(2);
				// Unpaid at the store: bricks stay 35 and the deal is still offered.
				Assert.Equal(35, Me(game).Bricks);
				Assert.Equal("5x", game.Text("hotDealMenu/spinsText"));

				Soomla.Store.SoomlaStore.TestMarkPaid("bricks_pack_hot");
				Assert.True(Program.Click("hotDealMenu/buyButton"));
				// The server pays 120 bricks for the token. The wait expects 35 + 60 + 120 bricks,
				// SBonus 5 for the 5x spins shown, and the regular packs back in place of the
				// deal.
				game.Server.MarkPaid(PlayerPrefs.GetString("prch").Split('\n')[0], 0, 120);
				Assert.True(game.RunUntil(() => Me(game).Bricks == 35 + 60 + 120 && Me(game).SBonus == 5 && game.Text("bricks_pack_3/buttonText") == "$9.99"));
				Assert.Null(game.Text("hotDealMenu/spinsText"));
				// Bought, the deal is not offered again.
				Assert.True(game.Click("buyBricksWindow(Clone)/closeButton"));
				game.Run(1);
				windows.ShowBuyBrickWindow(null);
				game.Run(1);
				// Bought once, the deal stays hidden even though StartHotDealTime still marks it
				// as running.
				Assert.Null(game.Text("hotDealMenu/spinsText"));
			}
		}
	}
}
