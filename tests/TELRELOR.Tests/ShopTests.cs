using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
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
		static Game LoggedIn()
		{
			string folder = Path.Combine(Path.GetTempPath(), "telrelor-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "playerprefs.xml"), "<prefs><pref key=\"userId\">shopper</pref><pref key=\"playerName\">Me</pref>" +
				"<pref key=\"secondTutorialCasinoPass\">1</pref><pref key=\"firstTutorialCasinoPass\">1</pref><pref key=\"firstCasinosAnimationShown\">1</pref></prefs>");
			var game = new Game(folder);
			game.Server.players["shopper"] = new Player { Uid = "shopper", Name = "Me", Wins = 1, Dollars = 10000, Bricks = 35 };
			Assert.True(game.RunUntil(() => GameManager.Instance.ActualBricks == 35));
			game.Run(1);
			return game;
		}

		static Player Me(Game game)
		{
			return game.Server.FindPlayer(GameManager.Instance.UserId);
		}

		static ShopWindow Shop(Game game)
		{
			return game.Find<LevelSelectController>().windowBookmarks.shopWindow;
		}

		static void Touch(TouchPhase phase, float x)
		{
			Input.touches = new[] { new Touch { position = new Vector2(x, 360f), phase = phase } };
			EngineHost.Frame();
		}

		[Fact]
		public void TheShopPagesByButtonsAndSwipesAndOpensOnDollarsOrBricks()
		{
			using (var game = LoggedIn())
			{
				Assert.True(game.Click("dollarsButton"));
				game.Run(1);
				Assert.True(Shop(game).IsActualPageDollars());
				Assert.True(game.Click("bricksButton"));
				Assert.True(Shop(game).IsActualPageBricks());
				Assert.True(game.Click("shopRightButton"));
				game.Run(1);
				Assert.Equal(0, Shop(game).bookmarkPager.GetActualPage());
				Assert.True(game.Click("shopLeftButton"));
				game.Run(1);
				Assert.True(Shop(game).IsActualPageBricks());
				// A drag of more than 25 to the left turns to the next page.
				Touch(TouchPhase.Began, 640f);
				Touch(TouchPhase.Moved, -1400f);
				Touch(TouchPhase.Ended, -1400f);
				Input.touches = new Touch[0];
				game.Run(1);
				Assert.Equal(0, Shop(game).bookmarkPager.GetActualPage());
			}
		}

		[Fact]
		public void DollarsAreBoughtForBricksUnlessTooFewBricks()
		{
			using (var game = LoggedIn())
			{
				Windows windows = game.Find<Windows>();
				windows.ShowPopUpShopInfo(new MyCasino.CasinoDollarItem(XElement.Parse("<dollars key='Base.Dollars' price='10' amount='5000'/>")));
				game.Run(1);
				Assert.Equal("+5,000", game.Text("shopInfoDollarPage/amountDollars"));
				Assert.True(game.Click("buyDollars"));
				Assert.True(game.RunUntil(() => Me(game).Bricks == 25));
				Assert.True(game.RunUntil(() => game.Text("actualBrickText") == "25"));
				Assert.Equal(15000, Me(game).Dollars);
				Assert.Matches("^0;[0-9]+;1;10;5000$", Me(game).Actions.Last());

				windows.ShowPopUpShopInfo(new MyCasino.CasinoDollarItem(XElement.Parse("<dollars key='Base.Dollars' price='26' amount='5000'/>")));
				game.Run(1);
				Assert.False(game.Click("buyDollars"));
				game.Run(1);
				Assert.Equal(25, Me(game).Bricks);
			}
		}

		[Fact]
		public void ASuitcaseShowsItsContentsAndIsBoughtForBricks()
		{
			using (var game = LoggedIn())
			{
				Assert.True(game.Click("dollarsButton"));
				game.Run(1);
				Assert.True(game.Click("shopLeftButton"));
				game.Run(1);
				Assert.True(game.Click("suitcaseItem1/infoButton"));
				game.Run(1);
				Assert.Equal("+1,500 - +3,000", game.Text("shopInfoSuitcasePage/dollarsSuitcase"));
				Assert.Equal("2 - 5", game.Text("shopInfoSuitcasePage/bricksSuitcase"));
				Assert.True(game.Click("buySuitcase"));
				Assert.True(game.RunUntil(() => Me(game).Bricks == 20));
				Assert.Matches("^0;[0-9]+;3;15;1$", Me(game).Actions.Last());
			}
		}
	}
}
