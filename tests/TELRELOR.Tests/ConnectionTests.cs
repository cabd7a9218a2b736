/*
 * Tests of TCPConnection against the server on loopback. Returning saves a profile in one Game and
 * reopens its folder in a second, so the lobby connects and logs in by itself. Handlers on
 * TCPConnection.Instance events catch each parsed reply. The tests then check that reply, the
 * game's state and the server's player record. Wait pumps frames with short real sleeps, because
 * the replies come from a socket on real time, not game time.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SolvoTix;
using Xunit;

namespace TELRELOR.Tests
{
	/// <summary>The lobby against the server stand-in on loopback, through TCPConnection.</summary>
	[Collection("engine")]
	public class ConnectionTests
	{
		/// <summary>A player past the tutorial, so that the lobby logs in at its start; uid null is one never registered.</summary>
		static Game Returning(string uid)
		{
			string folder;
			using (var first = new Game())
			{
				first.Run(0.5f);
				GameManager.Instance.SecondTutorialCasinoPass = true;
				// Null becomes an empty id, which stores a player with no registration.
				GameManager.Instance.UserId = uid ?? string.Empty;
				// Saved into first.DataFolder before the first game is disposed, so the second
				// game starts from that stored state.
				Storage.Save();
				folder = first.DataFolder;
			}
			return new Game(folder);
		}

		/// <summary>Runs frames until the condition holds, giving the socket up to ten seconds of real time.</summary>
		internal static bool Wait(Game game, Func<bool> condition)
		{
			var clock = Stopwatch.StartNew();
			// Each RunUntil gets 0.1 of game time. The ten-second limit is measured on the wall
			// clock, so a slow socket fails the wait instead of hanging the test.
			while (!game.RunUntil(condition, 0.1f))
			{
				if (clock.Elapsed.TotalSeconds > 10)
					return false;
				Thread.Sleep(5);
			}
			return true;
		}

		[Fact]
		public void ANewPlayerIsWelcomedRegisteredAndReadsBackItsValues()
		{
			using (var game = Returning(null))
			{
				var tcp = TCPConnection.Instance;
				XMLResultWelcome welcome = null;
				XMLResultUpdateUser update = null;
				XMLResultUserInfo info = null;
				tcp.OnWelcome += r => welcome = r;
				tcp.OnUpdateUser += r => update = r;
				tcp.OnUserInfo += r => info = r;
				var login = game.Find<Windows>().loginWindow;
				// A player with no id gets the login window once the connection is ready.
				Assert.True(Wait(game, () => tcp.Ready() && login.gameObject.activeSelf));

				// The login window's sign-in, then the window closes.
				game.Find<FCB>().Login();
				login.HideWindow();
				Assert.True(Wait(game, () => info != null));

				string uid = GameManager.Instance.UserId;
				// The id the client stored must be the one the updateUser reply carried, and the
				// server must now know that player.
				Assert.Equal(uid, (string)update.UID);
				Assert.Equal(bmError.none, welcome.Error);
				Assert.NotNull(game.Server.FindPlayer(uid));

				game.Server.FindPlayer(uid).Dollars = 12345;
				info = null;
				// After the server-side dollars change, asking for userInfo again returns 12345.
				// The lobby label then shows it with a separator, as "12,345".
				tcp.UserInfoHit();
				Assert.True(Wait(game, () => info != null));
				Assert.Equal(12345L, (long)info.Dollars);
				Assert.True(Wait(game, () => game.Text("LevelSelectController/actualDollarsText") == "12,345"));
			}
		}

		[Fact]
		public void GetBonusChangesDollarsAndBricksAndRepliesTheTotals()
		{
			using (var game = Returning("b_boris"))
			{
				var tcp = TCPConnection.Instance;
				XMLResultGetBonus bonus = null;
				tcp.OnGetBonus += r => bonus = r;
				// The lobby's own getBonus (the tutorial's values) is answered first.
				Assert.True(Wait(game, () => GameManager.Instance.tutorialGameValues.SentToServer));

				bonus = null;
				// The hit passes name/value pairs after the command. +500 dollars and −5 bricks
				// give 15500 and 15, so Boris had 15000 and 20 just before.
				tcp.Hit("getBonus", false, "uid", "b_boris", "dollars", "500", "bricks", "-5");
				Assert.True(Wait(game, () => bonus != null));

				Assert.Equal(15500L, (long)bonus.Dollars);
				Assert.Equal(15L, (long)bonus.Bricks);
				Assert.Equal(15500L, game.Server.FindPlayer("b_boris").Dollars);
				Assert.Equal(15L, game.Server.FindPlayer("b_boris").Bricks);
			}
		}

		[Fact]
		public void AServerErrorComesBackAsTheResultsError()
		{
			// The server does not know the stored player: the lobby forgets it and asks for a login.
			using (var game = Returning("f_gone"))
			{
				XMLResultWelcome welcome = null;
				TCPConnection.Instance.OnWelcome += r => welcome = r;
				Assert.True(Wait(game, () => welcome != null));
				game.Run(0.5f);

				// A stored id the server does not know comes back as socialClientUnidentified. The
				// lobby clears the id to "" and shows the login window.
				Assert.Equal(bmError.socialClientUnidentified, welcome.Error);
				Assert.Equal("", (string)GameManager.Instance.UserId);
				Assert.True(game.Find<Windows>().loginWindow.gameObject.activeSelf);
			}
		}

		[Fact]
		public void ADroppedConnectionReconnectsAndTheLobbyAsksAgain()
		{
			using (var game = Returning("b_anna"))
			{
				var tcp = TCPConnection.Instance;
				bool reconnected = false;
				XMLResultUserInfo info = null;
				tcp.OnReconnected += () => reconnected = true;
				// Waits until Anna's 40000 dollars are loaded before adding the userInfo handler,
				// so only the request sent after the reconnect is caught.
				Assert.True(Wait(game, () => tcp.CanHit() && GameManager.Instance.ActualDollars == 40000));
				tcp.OnUserInfo += r => info = r;

				game.Server.DropConnections();
				// First waits for the drop to be noticed, then for the reconnect. The lobby's
				// repeated userInfo request proves it asks again.
				Assert.True(Wait(game, () => !tcp.Ready()));
				Assert.True(Wait(game, () => reconnected));

				Assert.True(Wait(game, () => info != null));
				Assert.Equal(40000L, (long)info.Dollars);
			}
		}

		[Fact]
		public void TheClientConnectsOnlyWhereTheSettingsSayOnThisMachine()
		{
			using (var game = new Game())
			{
				var tcp = TCPConnection.Instance;
				Assert.True(IPAddress.IsLoopback(IPAddress.Parse(tcp.host)));

				// Binding port 0 picks a free port; stopping the listener leaves nothing there, so
				// connecting to it must raise OnConnectError.
				var closed = new TcpListener(IPAddress.Loopback, 0);
				closed.Start();
				int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
				closed.Stop();
				int serverPort = tcp.port;
				bool connectError = false;
				tcp.OnConnectError += () => connectError = true;

				tcp.port = closedPort;
				tcp.Connect();
				Assert.True(Wait(game, () => connectError));
				Assert.False(tcp.Ready());

				// Shuts the failed connection down before restoring the server's port and
				// connecting again.
				tcp.Shutdown();
				tcp.port = serverPort;
				tcp.Connect();
				Assert.True(Wait(game, tcp.Ready));
			}
		}

		[Fact]
		public void APurchaseTheServerWasNotToldOfIsNotDone()
		{
			using (var game = Returning("b_clara"))
			{
				var tcp = TCPConnection.Instance;
				XMLResultPurInfo pur = null;
				tcp.OnPurInfo += r => pur = r;
				Assert.True(Wait(game, tcp.CanHit));

				// A purchase with a token the server never issued must not come back DONE, and
				// Clara's bricks stay at 35.
				tcp.Hit("purInfo", false, "uid", "b_clara", "productId", "1", "token", "t-1", "info", "");
				Assert.True(Wait(game, () => pur != null));

				Assert.NotEqual(StoreItemValues.DONE, (StoreItemValues)(int)pur.status);
				Assert.Equal(35L, game.Server.FindPlayer("b_clara").Bricks);
			}
		}
	}
}
