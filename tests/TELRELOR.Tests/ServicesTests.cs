/*
 * Drives the game through the Game class to check interstitial ads, the cross-promotion offer, the
 * shop and tournament rewarded videos, the Facebook login window, reminder notifications and
 * first-progress analytics. Each test builds a Game from a prefs folder and changes values on
 * game.Server. It waits with RunUntil for the client to pick those values up, then checks the hits
 * sent to GoogleAnalyticsV3 or GameAnalytics, the player's record on the server, or the texts on
 * screen. Tests that switch the TELRELOR_ environment variables restore them in finally blocks, so
 * a failing assertion cannot leave a failing video or login behind for later tests of the engine
 * collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.SimpleAndroidNotifications;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	/// <summary>Ads, cross-promotion, Facebook, notifications and analytics, on their stand-ins.</summary>
	[Collection("engine")]
	public class ServicesTests
	{
		/// <summary>The seeded player Anna (level 3) past the tutorial, with these prefs too.</summary>
		static string Anna(params string[] prefs)
		{
			// Game.Prefs takes alternating key and value strings, so prefs appended here with
			// Concat must also come in pairs, as in the call with gs_CREDITS_BUY_MONEY and 20
			// below.
			return Game.Prefs(new[] { "userId", "b_anna", "playerName", "Anna", "secondTutorialCasinoPass", "1", "firstTutorialCasinoPass", "1",
				"firstCasinosAnimationShown", "1", "newLevelBonus", "3" }.Concat(prefs).ToArray());
		}

		static int Interstitials()
		{
			// A shown interstitial is counted by its AdMob-category hit. Callers compare against a
			// count taken before acting, never against an absolute number.
			return GoogleAnalyticsV3.instance.Hits.Count(h => h.Contains("category=Category_AdMob"));
		}

		/// <summary>Into the first casino and back out to the street, where the lobby checks for an ad.</summary>
		static void InAndOut(Game game)
		{
			// Click returns a bool, so asserting it makes a lobby without a clickable casino tile
			// fail here rather than in a later check.
			Assert.True(game.Click("casinos0/uiItem"));
			// Two seconds of frames let the casino open before its welcome button is looked for;
			// the second Run(2) gives the lobby time to come back and decide on an ad.
			game.Run(2);
			Assert.True(game.Click("goWelcomeButton"));
			game.Run(2);
		}

		[Fact]
		public void AnInterstitialShowsAtTheServersMinimalLevelAfterItsCoolDownAndNeverToASpender()
		{
			using (var game = new Game(Anna()))
			{
				// The server value reaches AdManager only on a later exchange, so the count is
				// taken after the client holds the new 2-second cool-down.
				game.Server.MinimalSecondsBetweenAds = 2;
				Assert.True(game.RunUntil(() => AdManager.Instance.MinimalSecondsBetweenAds == 2, 10));
				int shown = Interstitials();
				InAndOut(game);
				Assert.Equal(shown + 1, Interstitials());
				Assert.Contains(GameAnalytics.Events.ToList(), e => e.StartsWith("adImpression userID=b_anna userLevel=3 source=Interstitial"));

				game.Server.AdsMinimalLevel = 4;
				// The client still holds level 3 here, yet no ad shows: the frames cost little
				// wall-clock time, so the cool-down since the first ad has not run out.
				InAndOut(game);
				Assert.Equal(shown + 1, Interstitials());
				Assert.True(game.RunUntil(() => AdManager.Instance.AdsMinimalLevel == 4, 10));
				// Sleeping 2.1 s of real time passes the 2-second cool-down, so only the minimal
				// level of 4, above the player's 3, can hold this ad back.
				Thread.Sleep(2100);
				InAndOut(game);
				Assert.Equal(shown + 1, Interstitials());

				// Lowered to 3 but not yet received, so the client still holds 4 and the trip
				// shows nothing.
				game.Server.AdsMinimalLevel = 3;
				InAndOut(game);
				Assert.Equal(shown + 1, Interstitials());
				Assert.True(game.RunUntil(() => AdManager.Instance.AdsMinimalLevel == 3, 10));
				// With level 3 received and the cool-down long over, this trip gives the second
				// interstitial in total.
				InAndOut(game);
				Assert.Equal(shown + 2, Interstitials());
			}
			// Same player with a gs_CREDITS_BUY_MONEY pref set. Even with no cool-down at all, two
			// trips add no interstitial.
			using (var game = new Game(Anna("gs_CREDITS_BUY_MONEY", "20")))
			{
				game.Server.MinimalSecondsBetweenAds = 0;
				Assert.True(game.RunUntil(() => AdManager.Instance.MinimalSecondsBetweenAds == 0, 10));
				int shown = Interstitials();
				InAndOut(game);
				InAndOut(game);
				Assert.Equal(shown, Interstitials());
			}
		}

		[Fact]
		public void EveryNthAdIsTheCrossPromotionWhoseInstallIsPaidThroughGetBonusOnTheReturn()
		{
			// With lastInterstitialCounter at 1 and CrossSellPromoN set to 2, the asserts below
			// trace the turns: the first trip gives an ordinary interstitial, the second gives the
			// cross-promotion in its place.
			using (var game = new Game(Anna("lastInterstitialCounter", "1")))
			{
				game.Server.MinimalSecondsBetweenAds = 0;
				game.Server.CrossSellPromoN = 2;
				// The list and the picture come over real HTTP: the frames wait for them in real time.
				Assert.True(game.RunUntil(() => { Thread.Sleep(10); return AdManager.Instance.CrossSellPromoN == 2 && SolvoTix.CPromoManager.Instance.PromoAppInfo != null; }, 10));
				int shown = Interstitials();
				InAndOut(game);
				Assert.Equal(shown + 1, Interstitials());
				Assert.Null(game.Find<CrossSellPromo>());
				InAndOut(game);
				// The promotion takes the ad's turn, so no AdMob hit is added.
				Assert.Equal(shown + 1, Interstitials());
				CrossSellPromo promo = game.Find<CrossSellPromo>();
				Assert.True(promo != null && promo.gameObject.activeInHierarchy);
				Assert.Equal("Install Crystal Reels", game.Text("CrossSellPromo(Clone)/title"));
				Assert.Equal("Get +5,000 dollars", game.Text("CrossSellPromo(Clone)/offer"));
				// The promo shows with its picture already loaded into the image's texture.
				Assert.True(promo.image.gameObject.activeSelf && promo.image.texture != null);

				// Console output is captured because the opened store link is checked as an
				// "OpenURL:" line on the console. Restoring the writer in finally keeps output
				// going to the real console even if the click throws.
				TextWriter console = Console.Out;
				var log = new StringWriter();
				Console.SetOut(log);
				try
				{
					Assert.True(game.Click("installButton"));
				}
				finally
				{
					Console.SetOut(console);
				}
				Assert.Contains("OpenURL: " + game.Server.BundleBaseUrl + "store/crystalreels", log.ToString());
				// Back from the store: the reward is paid once and the app is not offered again.
				long dollars = game.Server.FindPlayer("b_anna").Dollars;
				// Sending OnApplicationPause(false) to the lobby controller resumes the app, and
				// that resume is what claims the install reward.
				EngineHost.SendMessageTo(game.Find<LevelSelectController>(), "OnApplicationPause", false);
				// Paid once: exactly 5,000 dollars more than before the resume, matching the offer
				// text.
				Assert.True(game.RunUntil(() => game.Server.FindPlayer("b_anna").Dollars == dollars + 5000, 10));
				// The promo info is cleared after the payout, so the same app is not offered
				// again.
				Assert.Null(SolvoTix.CPromoManager.Instance.PromoAppInfo);
				// A second resume must not pay again; two seconds of frames give any repeated
				// request time to land before the balance is compared.
				EngineHost.SendMessageTo(game.Find<LevelSelectController>(), "OnApplicationPause", false);
				game.Run(2);
				Assert.Equal(dollars + 5000, game.Server.FindPlayer("b_anna").Dollars);
			}
		}

		[Fact]
		public void TheShopsRewardedVideoPaysBricksWhenItFinishesAndNotWhenItFails()
		{
			// "fail" makes the rewarded-video load fail. The finally block clears it so the
			// failure cannot reach other tests.
			Environment.SetEnvironmentVariable("TELRELOR_REWARDED_VIDEO", "fail");
			try
			{
				using (var game = new Game(Anna()))
				{
					// Seeing 60 bricks in the lobby means the server's values have arrived before
					// the shop is opened.
					Assert.True(game.RunUntil(() => game.Text("LevelSelectController/actualBrickText") == "60", 10));
					Assert.True(game.Click("buttonsToggle0/uiItem"));
					game.Run(3);
					// With no video loaded, the shop's video button cannot be clicked and the
					// brick count on the server stays 60.
					Assert.False(game.Click("rewardedVideoShop/buttonRewShop"));
					Assert.Equal(60, game.Server.FindPlayer("b_anna").Bricks);

					// A failed load is asked again 20 seconds later.
					Environment.SetEnvironmentVariable("TELRELOR_REWARDED_VIDEO", null);
					// 22 seconds covers the 20-second retry plus time for the load itself.
					game.Run(22);
					Assert.True(game.Click("rewardedVideoShop/buttonRewShop"));
					// A finished video pays one brick, seen both on screen and on the server
					// record.
					Assert.True(game.RunUntil(() => game.Text("LevelSelectController/actualBrickText") == "61", 10));
					Assert.Equal(61, game.Server.FindPlayer("b_anna").Bricks);
				}
			}
			finally
			{
				// Cleared again in case an assert threw before the reset in the middle of the
				// test.
				Environment.SetEnvironmentVariable("TELRELOR_REWARDED_VIDEO", null);
			}
		}

		static bool VideoButtonOn()
		{
			// The bonus-game video button counts as on when Screen() lists it with the sprite
			// named in this string.
			return Example.Program.Screen().Contains("RewardedVideoAdBonusGame/buttonSprite [Btn_O_L]");
		}

		/// <summary>Frames with real time beside them, for the server's answers.</summary>
		static bool Paced(Game game, Func<bool> condition, float seconds)
		{
			// The 10 ms sleep per frame lets real time pass so HTTP answers can arrive; the
			// seconds limit goes to RunUntil unchanged.
			return game.RunUntil(() => { Thread.Sleep(10); return condition(); }, seconds);
		}

		[Fact]
		public void TheTournamentsFreeBonusGameWaitsForALoadedVideoIsOffInTheLastMinuteAndComesOnceEvenIfTheNextLoadFails()
		{
			Environment.SetEnvironmentVariable("TELRELOR_REWARDED_VIDEO", "fail");
			try
			{
				using (var game = new Game(Anna()))
				{
					// Paced rather than plain RunUntil, because the login answer comes over real
					// HTTP.
					Assert.True(Paced(game, () => game.Text("LevelSelectController/actualBrickText") == "60", 10));
					Assert.True(game.Click("casinos0/uiItem"));
					Assert.True(game.RunUntil(() => game.Text("machine 1/goButtonText") == "GO", 10));
					// The casino fades in before it takes clicks.
					game.Run(1);
					Assert.True(game.Click("machine 1/goButton"));
					// The game scene is ready once its controller exists and the loading screen is
					// gone.
					Assert.True(game.RunUntil(() => game.Find<GameController>() != null && !LoadingController.LoadingVisible, 10));
					// 30 seconds of play while every video load fails: the free bonus game cannot
					// be clicked.
					game.Run(30);
					Assert.False(game.Click("buttonBonusGame"));

					Environment.SetEnvironmentVariable("TELRELOR_REWARDED_VIDEO", null);
					// Once loads succeed, the button turns on within the 20-second retry; 25
					// seconds are allowed.
					Assert.True(game.RunUntil(VideoButtonOn, 25));
					GameServer.Tournament tournament = game.Server.tournaments.First(t => t.Id == GameManagerStatics.tournamentId);
					// cut is the amount that leaves 50 seconds to play. With 300 seconds
					// remaining, cut is 250 and the server's Finish moves 250 earlier; Finish is
					// in the same units as RemainingSeconds.
					int cut = game.Find<TournamentGame>().RemainingSeconds - 50;
					tournament.Finish -= cut;
					// With 50 seconds left, inside the last minute, the button turns off once the
					// client has the new finish.
					Assert.True(Paced(game, () => !VideoButtonOn(), 30));
					tournament.Finish += cut;
					// Putting the finish back turns the button on again.
					Assert.True(Paced(game, VideoButtonOn, 30));

					// The video plays and the reload after it fails: the game opens once and the button stays off.
					Environment.SetEnvironmentVariable("TELRELOR_REWARDED_VIDEO", "fail");
					// Set to fail before the click, so the reload that follows this video fails.
					Assert.True(game.Click("buttonBonusGame"));
					var windows = game.Find<Windows>();
					// The video plays and opens the bonus game window within three seconds.
					Assert.True(game.RunUntil(() => windows.WindowType == WindowType.bonusGame, 3));
					Environment.SetEnvironmentVariable("TELRELOR_REWARDED_VIDEO", null);
					// After 30 more seconds with loads working again, the button is still off: the
					// failed reload left nothing to show, and the bonus game is not offered a
					// second time.
					game.Run(30);
					Assert.False(VideoButtonOn());
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("TELRELOR_REWARDED_VIDEO", null);
			}
		}

		[Fact]
		public void FacebookLogInSetsThePlayerAndPictureLogOutClearsThePictureAndAFailedLogInOffersItAgain()
		{
			// The previous value is kept so finally can restore it rather than just clear it.
			string user = Environment.GetEnvironmentVariable("TELRELOR_FACEBOOK_USER");
			try
			{
				// Past the tutorial with no account yet: the login window comes up.
				using (var game = new Game(Game.Prefs("secondTutorialCasinoPass", "1", "firstTutorialCasinoPass", "1", "firstCasinosAnimationShown", "1")))
				{
					// The login window comes up by itself because these prefs hold no userId.
					Window login = game.Find<Windows>().loginWindow;
					Assert.True(game.RunUntil(() => login.gameObject.activeInHierarchy, 10));
					// An empty user name makes the Facebook login fail.
					Environment.SetEnvironmentVariable("TELRELOR_FACEBOOK_USER", "");
					Assert.True(game.Click("loginWindow/fcbLoginButton"));
					game.Run(1);
					// After the failed login UserId stays empty and the login button is still
					// shown and enabled, so the player can try again.
					Assert.Equal("", (string)GameManager.Instance.UserId);
					Assert.True(login.fcbLoginButton.gameObject.activeSelf && login.fcbLoginButton.enabled);
					Assert.False(login.fcbLogoutButton.gameObject.activeSelf);

					Environment.SetEnvironmentVariable("TELRELOR_FACEBOOK_USER", "Ema Novak");
					Assert.True(game.Click("loginWindow/fcbLoginButton"));
					game.Run(1);
					Assert.Equal("Ema Novak", game.Text("loginWindow/fcbPlayerName"));
					Assert.Equal("Ema Novak", (string)GameManager.Instance.PlayerName);
					string id = null;
					// The next line reads id straight away, so the test relies on getMe calling
					// back before it returns.
					Prime31.Facebook.instance.getMe((e, me) => id = me.id);
					// The game's UserId is the Facebook id with an "f_" prefix.
					Assert.Equal("f_" + id, (string)GameManager.Instance.UserId);
					Assert.True(login.fcbPicture.gameObject.activeSelf && login.fcbPicture.texture != null);
					Assert.False(login.fcbGuestPicture.activeSelf);
					Assert.False(login.fcbLoginButton.gameObject.activeSelf);

					// Logout swaps the picture back to the guest one, shows the login button again
					// and deletes the saved profileImage.png from the data folder.
					Assert.True(game.Click("loginWindow/fcbLogoutButton"));
					game.Run(1);
					Assert.False(login.fcbPicture.gameObject.activeSelf);
					Assert.True(login.fcbGuestPicture.activeSelf);
					Assert.True(login.fcbLoginButton.gameObject.activeSelf);
					Assert.False(File.Exists(Path.Combine(game.DataFolder, "profileImage.png")));
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("TELRELOR_FACEBOOK_USER", user);
			}
		}

		[Fact]
		public void RemindersAreScheduledWhenTheSettingIsOnAndCancelledWhenItIsOff()
		{
			using (var game = new Game(Anna()))
			{
				game.Run(1);
				// One second after start, three reminders are scheduled, 5, 7 and 15 days ahead.
				// The cast to whole days ignores hours, and sorting makes the order of scheduling
				// irrelevant.
				Assert.Equal(new[] { 5, 7, 15 }, NotificationManager.Scheduled.Select(n => (int)n.Delay.TotalDays).OrderBy(d => d));
				// Turning the setting off and running InitNotifications again cancels every
				// scheduled reminder.
				Utils.SetBoolPref("settings_notifications", false);
				game.Find<LevelSelectController>().InitNotifications();
				Assert.Empty(NotificationManager.Scheduled);
				// SetBonusNotifications also schedules nothing while the setting is off.
				Notifications.SetBonusNotifications();
				Assert.Empty(NotificationManager.Scheduled);
			}
		}

		[Fact]
		public void AFirstProgressEventGoesOnceAndOnlyForANewInstall()
		{
			// Prefs with no pairs gives a fresh folder. All three games reuse it, so only the
			// first start finds no earlier data.
			string folder = Game.Prefs();
			for (int start = 0; start < 2; start++)
			{
				// The first tournament left unplayed: the next start shows its step again.
				using (var game = new Game(folder))
				{
					Assert.True(game.RunUntil(() => GameManagerStatics.tutorialActiveId == "tut_casino01", 15));
					int sent = FirstPassHits();
					// One touch for a single frame and then none is a single tap at the tutorial
					// step.
					Input.touches = new[] { new Touch() };
					EngineHost.Frame();
					Input.touches = new Touch[0];
					// The first start adds one Login hit and the second adds none.
					Assert.Equal(start == 0 ? sent + 1 : sent, FirstPassHits());
				}
			}
			// A milestone reached while the install is not a new one is never reported, not even later.
			using (var game = new Game(folder))
			{
				int sent = GoogleAnalyticsV3.instance.Hits.Count(h => h.Contains("category=FirstPass"));
				// SendEvent is called with the flag off and then again with it on; the unchanged
				// count shows neither call was reported.
				FirstPass.NewInstallationForFirstPassEvents = false;
				FirstPass.SendEvent(FirstPass.Events.SecondMachine);
				FirstPass.NewInstallationForFirstPassEvents = true;
				FirstPass.SendEvent(FirstPass.Events.SecondMachine);
				Assert.Equal(sent, GoogleAnalyticsV3.instance.Hits.Count(h => h.Contains("category=FirstPass")));
			}
		}

		static int FirstPassHits()
		{
			// Only the Login first-pass hits, the ones the tutorial tap sends.
			return GoogleAnalyticsV3.instance.Hits.Count(h => h.Contains("category=FirstPass action=Login"));
		}
	}
}
