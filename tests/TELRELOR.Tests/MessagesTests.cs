/*
 * Checks the messages tab and the lost-connection dialog against the server running alongside the
 * client. Tests log in through the shared lobby helper, then stop and restart the server to cut
 * the connection. While the server is down the dialog covers the screen and input is held.
 * Requests and windows asked for in that time are kept until the connection is back, then go out
 * or show in the order asked.
 */
using TELRELOR;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	/// <summary>The messages tab, and the dialog shown while the server connection is lost.</summary>
	[Collection("engine")]
	public class MessagesTests
	{
		[Fact]
		public void ATournamentResultIsListedInTheMessagesTabAndReadingItLowersTheUnreadCount()
		{
			// The seeded player Anna has one unread message: her first place in a tournament on machine 3.
			using (var game = LobbyTests.LoggedIn())
			{
				// The tab button's badge shows the unread count.
				Assert.True(game.RunUntil(() => game.Text("unreadMessagesText") == "1"));
				Assert.True(game.Click("buttonsToggle3/uiItem"));
				// The list fills only after the tab's request is answered.
				Assert.True(ConnectionTests.Wait(game, () => game.Text("messages/message0") != null));

				Assert.EndsWith("  Cleopatra tournament: place 1, won 500 wins and 5,000 dollars.", game.Text("messages/message0"));
				// The screen dump lists a newMark entry for the first message on first opening.
				Assert.Contains(Example.Program.Screen(), l => l.EndsWith("messages/message0/newMark []"));
				// Opening the tab marks the message read, so the count drops to 0 and the lobby
				// indicator hides.
				Assert.True(game.RunUntil(() => game.Text("unreadMessagesText") == "0"));
				Assert.False(game.Find<LevelSelectController>().messagesIndicator.gameObject.activeSelf);

				// Opened again, the message is listed as read.
				Assert.True(game.Click("buttonsToggle2/uiItem"));
				game.Run(1f);
				Assert.True(game.Click("buttonsToggle3/uiItem"));
				Assert.True(ConnectionTests.Wait(game, () => game.Text("messages/message0") != null && !Example.Program.Screen().Exists(l => l.EndsWith("newMark []"))));
			}
		}

		[Fact]
		public void WhileTheConnectionIsLostTheDialogShowsAndDragsWaitThenHeldRequestsArrive()
		{
			using (var game = LobbyTests.LoggedIn())
			{
				Transform street = game.Find<Exterier>().casinosGroup.transform;
				float x = street.localPosition.x;
				// Stopping the server drops the connection, which brings up the dialog.
				game.Server.Stop();
				Assert.True(ConnectionTests.Wait(game, () => LostConnectionDialog.isVisible));
				Assert.Equal("Connection error", game.Text("LostConnectionDialog/messageText"));

				// A drag across the street while the dialog shows must leave the street where it
				// was.
				game.Command("drag 900 360 600 360");
				game.Run(2f);
				Assert.Equal(x, street.localPosition.x);
				// The messages tab asks the server; the request waits for the connection.
				Assert.True(game.Click("buttonsToggle3/uiItem"));
				game.Run(2f);
				Assert.Null(game.Text("messages/message0"));

				// Restarting on the same ports lets the client reconnect to the same address.
				game.Server.Start(game.Server.Port, game.Server.HttpPort);
				// The held request goes out once the client reconnects, and its answer fills the
				// list.
				Assert.True(ConnectionTests.Wait(game, () => game.Text("messages/message0") != null));
				Assert.False(LostConnectionDialog.isVisible);
				Assert.Null(game.Text("LostConnectionDialog/messageText"));
			}
		}

		[Fact]
		public void WindowsAskedForWhileTheConnectionIsLostWaitAndThenShowInTheOrderAsked()
		{
			using (var game = LobbyTests.LoggedIn())
			{
				var windows = game.Find<Windows>();
				game.Server.Stop();
				Assert.True(ConnectionTests.Wait(game, () => LostConnectionDialog.isVisible));
				// Each click is taken, but the windows they ask for wait while the dialog shows.
				Assert.True(game.Click("dollarsButton"));
				game.Run(1f);
				Assert.True(game.Click("dollarsItem1/infoButton"));
				Assert.True(game.Click("buttonsToggle1/uiItem"));
				game.Run(1f);
				Assert.True(game.Click("boostItems0/infoButton"));
				game.Run(1f);
				Assert.Null(windows.OpenedWindowName());

				game.Server.Start(game.Server.Port, game.Server.HttpPort);
				Assert.True(ConnectionTests.Wait(game, () => windows.OpenedWindowName() != null));
				// The shop info, asked first, shows first. The card info follows only after it
				// closes.
				Assert.Equal("shopInfo", windows.OpenedWindowName());
				Assert.True(game.RunUntil(() => game.Click("shopInfoDollarPage/closeButton"), 5));
				Assert.True(game.RunUntil(() => windows.OpenedWindowName() == "cardInfo", 5));
			}
		}
	}
}
