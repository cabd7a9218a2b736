using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	/// <summary>The tournament around the machine, against the server stand-in and another player's raw client.</summary>
	[Collection("engine")]
	public class TournamentTests
	{
		/// <summary>A player known to the server, logged in at the lobby, enters tournament 1 as its tile does.</summary>
		static Game Enter(string boosts2 = "")
		{
			string folder;
			using (var first = new Game())
			{
				first.Run(0.5f);
				GameManager.Instance.SecondTutorialCasinoPass = true;
				GameManager.Instance.UserId = "b_clara";
				Storage.Save();
				folder = first.DataFolder;
			}
			var game = new Game(folder);
			game.Server.FindPlayer("b_clara").Boosts2 = boosts2;
			Assert.True(Wait(game, TCPConnection.Instance.CanHit));
			game.Run(2);
			GameManagerStatics.machineAssetToLoad = GameManagerStatics.tournamentMachineId = 1;
			GameManagerStatics.tournamentId = Tournament(game).Id;
			GameManagerStatics.tournamentChips = 1000;
			GameManagerStatics.tournamentMaxBet = 250;
			GameManagerStatics.tournamentBoosts = "1,2,3,11,12,";
			Utils.LoadTELRELORLevel("game");
			Assert.True(Wait(game, () => Row(game, 0, "nameText") == "Anna"));
			return game;
		}

		static GameServer.Tournament Tournament(Game game)
		{
			return game.Server.tournaments.First(t => t.AutomatId == 1 && t.CasinoId == 0);
		}

		/// <summary>Runs frames until the condition holds, giving the socket real time; paced, a game second takes a real one.</summary>
		static bool Wait(Game game, Func<bool> condition, double seconds = 10, bool paced = false)
		{
			var clock = Stopwatch.StartNew();
			for (double ran = 0.1; !game.RunUntil(condition, 0.1f); ran += 0.1)
			{
				if (clock.Elapsed.TotalSeconds > seconds)
					return false;
				Thread.Sleep(paced ? Math.Max(0, (int)((ran - clock.Elapsed.TotalSeconds) * 1000)) : 5);
			}
			return true;
		}

		static string Row(Game game, int row, string part)
		{
			return game.Text("TournamentGame/players" + row + "/" + part);
		}

		static string[] Rank(Game game, int row)
		{
			return new[] { Row(game, row, "positionText"), Row(game, row, "nameText"), Row(game, row, "scoreText") };
		}

		static int Seconds(Game game)
		{
			return (int)TimeSpan.ParseExact(game.Text("TournamentGame/timerText"), @"mm\:ss", null).TotalSeconds;
		}

		static string Sprite(string path)
		{
			string line = Example.Program.Screen().FirstOrDefault(l => l.StartsWith(path + " ["));
			return line == null ? null : line.Substring(path.Length + 2).TrimEnd(']');
		}

		/// <summary>Another player's game: a second client on the server's line protocol.</summary>
		sealed class Other : IDisposable
		{
			readonly TcpClient client = new TcpClient();
			readonly BlockingCollection<XElement> replies = new BlockingCollection<XElement>();
			readonly StreamWriter writer;

			public Other(Game game)
			{
				client.Connect("127.0.0.1", game.Server.Port);
				writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
				var reader = new StreamReader(client.GetStream());
				new Thread(() =>
				{
					try
					{
						for (string line; (line = reader.ReadLine()) != null;)
							replies.Add(XElement.Parse(line));
					}
					catch (IOException)
					{
					}
				}) { IsBackground = true }.Start();
			}

			public XElement Hit(string cmd, params string[] keyValues)
			{
				var q = new XElement("q", new XAttribute("c", cmd), new XAttribute("uid", "b_anna"));
				for (int i = 0; i < keyValues.Length; i += 2)
					q.SetAttributeValue(keyValues[i], keyValues[i + 1]);
				writer.WriteLine(q.ToString(SaveOptions.DisableFormatting));
				return Next(cmd);
			}

			public XElement Next(string reply)
			{
				XElement x;
				while (replies.TryTake(out x, 10000) && (string)x.Element("r") != reply)
				{
				}
				return x;
			}

			public void Dispose()
			{
				client.Dispose();
			}
		}

		[Fact]
		public void TheLeaderboardPointsAndTimeFollowTheServerAndTheEndGoesHomeWithTheResult()
		{
			using (var game = Enter())
			{
				var t = Tournament(game);
				Assert.Equal(new[] { "1", "Anna", "1,500" }, Rank(game, 0));
				Assert.Equal(new[] { "2", "Me", "1,000" }, Rank(game, 1));
				Assert.Equal(new[] { "3", "Boris", "900" }, Rank(game, 2));
				Assert.Equal("", Row(game, 3, "nameText"));

				// Boris passes everyone on the server: the next asking of the position shows him first.
				lock (game.Server) t.Entries.First(e => e.Uid == "b_boris").Points = 3000;
				Assert.True(Wait(game, () => Row(game, 0, "nameText") == "Boris"));
				Assert.Equal(new[] { "3", "Me", "1,000" }, Rank(game, 2));

				// Spins change the chips (a spin may win its bet back), and the points that the server holds follow them.
				var me = t.Entries.First(e => e.Uid == "b_clara");
				Assert.True(Wait(game, () => me.Points != 1000 || (game.Click("spinButton") && false), 30));
				Assert.True(Wait(game, () => me.Points == (long)GameManager.Instance.ActualChips));

				// The time left counts down with the clock, between the standings that set it again.
				Wait(game, () => false, 6, true);
				int left = Seconds(game);
				Assert.InRange(left, 540, 600);
				Wait(game, () => false, 3, true);
				Assert.InRange(Seconds(game), left - 5, left - 1);

				// The free bonus game's button goes off in the last minute; at the end the player goes home with the prize.
				Assert.True(game.RunUntil(() => Sprite("RewardedVideoAdBonusGame/buttonSprite") == "Btn_O_L", 20));
				t.Finish = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 + 4;
				Assert.True(Wait(game, () => Sprite("RewardedVideoAdBonusGame/buttonSprite") == "Btn_D_L", 10, true));
				Assert.True(Wait(game, () => game.Find<LevelSelectController>() != null, 30, true));
				XElement prize = game.Server.FindPlayer("b_clara").History.Last();
				Assert.Equal(GameManagerStatics.tournamentId, (string)prize.Element("id"));
				Assert.True(Wait(game, () => !string.IsNullOrEmpty(game.Text("winEffect/dollarsText"))));
				Assert.Equal("+ " + Utils.GetNumber((int)prize.Element("dollars")), game.Text("winEffect/dollarsText"));
				Assert.Equal("+ " + Utils.GetNumber((int)prize.Element("wins")), game.Text("winEffect/winsText"));
			}
		}

		[Fact]
		public void BoostsAttackTheOthersAndTheirAttacksFreezeAndSuckAsTheServerSays()
		{
			using (var game = Enter("1;1:1:0,2:1:0"))
			using (var anna = new Other(game))
			{
				var t = Tournament(game);
				var me = t.Entries.First(e => e.Uid == "b_clara");
				// My freeze at a player with no row still shows its snow burst.
				var tnt = game.Find<TournamentGame>();
				tnt.ShowFreezeFxFromMe("b_nobody");
				Assert.True(tnt.snowBurst2.activeSelf);
				// A new game starts with the boosts cooling down.
				Assert.False(game.Click("boostMenu/buttons1"));
				Assert.True(game.RunUntil(() => game.Find<BoostMenu>().buttons[1].enabled, 60));

				// My sucker goes to the player above me; my chips get what the server's reply says it took.
				Assert.True(game.Click("boostMenu/buttons1"));
				var annas = t.Entries.First(e => e.Uid == "b_anna").NotApplied;
				Assert.True(Wait(game, () => annas.Count == 1));
				Assert.StartsWith("2,b_clara,75,", annas[0]);
				Assert.True(Wait(game, () => game.Text("Machine/creditsText") == "1,075"));

				// Anna freezes me: my row is frozen, and the spin and boosts wait for the freeze's five seconds.
				anna.Hit("updatePoints", "tournamentId", t.Id, "points", "1500", "attack", "1", "target", "b_clara", "value", "5");
				Assert.True(Wait(game, () => Sprite("TournamentGame/players1/background") == "Tournament_Player_Frozen"));
				float frozenAt = Time.time;
				Assert.False(game.Click("spinButton"));
				Assert.False(game.Click("boostMenu/buttons0"));
				Assert.True(game.RunUntil(() => game.Click("spinButton"), 10));
				Assert.InRange(Time.time - frozenAt, 4.5f, 5.5f);
				Assert.True(Wait(game, () => me.Points == (long)GameManager.Instance.ActualChips));

				// Anna's sucker takes from my chips what the server told her it took; an attack brought again is taken once.
				long chips = GameManager.Instance.ActualChips;
				XElement reply = anna.Hit("updatePoints", "tournamentId", t.Id, "points", "1500", "attack", "2", "target", "b_clara", "value", "5");
				Assert.Equal("b_clara", (string)reply.Element("suckerFromUid"));
				chips -= (int)reply.Element("suckerChips");
				Assert.True(Wait(game, () => GameManager.Instance.ActualChips == chips));
				lock (game.Server) me.NotApplied.Add("2,b_anna,40,again");
				Assert.True(Wait(game, () => GameManager.Instance.ActualChips == chips - 40));
				lock (game.Server) me.NotApplied.Add("2,b_anna,40,again");
				Assert.True(Wait(game, () => me.NotApplied.Count == 0));
				game.Run(1);
				Assert.Equal(chips - 40, (long)GameManager.Instance.ActualChips);
				// Being sucked does not keep my own sucker from coming back.
				Assert.True(game.RunUntil(() => game.Find<BoostMenu>().buttons[1].enabled, 130));
			}
		}

		[Fact]
		public void SmileysGoToTheOthersAsInfoPanelAllowsAndTheirsShowOnTheirRows()
		{
			using (var game = Enter())
			using (var anna = new Other(game))
			{
				var t = Tournament(game);
				anna.Hit("heartbeats");
				foreach (int smiley in new[] { 2, 4 })
				{
					Assert.True(game.Click("smileyMenuButton"));
					Assert.True(game.RunUntil(() => game.Click("smileys" + smiley), 2));
					XElement action = anna.Next("getAction");
					Assert.Equal(new[] { t.Id, "smile", "b_clara", smiley.ToString() }, new[] { "tournamentId", "type", "fromUid", "val" }.Select(n => (string)action.Element(n)));
					game.Run(1);
				}
				// Two smileys, then the menu's button waits.
				Assert.False(game.Click("smileyMenuButton"));

				anna.Hit("action", "tournamentId", t.Id, "type", "smile", "val", "3");
				var rows = game.Find<TournamentGame>().players;
				Assert.True(Wait(game, () => rows[0].smileBubble.gameObject.activeSelf));
				Assert.Equal("Smiley_3", Sprite("TournamentGame/players0/smileSprite"));
				Assert.False(rows[1].smileBubble.gameObject.activeSelf || rows[2].smileBubble.gameObject.activeSelf);
			}
		}

		[Fact]
		public void TheFreeBonusGameFromAVideoOpensTheMachinesBonusGameOncePerTournament()
		{
			using (var game = Enter())
			{
				// Not in the game's first seconds.
				Assert.Equal("Btn_D_L", Sprite("RewardedVideoAdBonusGame/buttonSprite"));
				Assert.False(game.Click("buttonBonusGame"));
				Assert.True(game.RunUntil(() => Sprite("RewardedVideoAdBonusGame/buttonSprite") == "Btn_O_L", 20));

				Assert.True(game.Click("buttonBonusGame"));
				var windows = game.Find<Windows>();
				Assert.True(game.RunUntil(() => windows.WindowType == WindowType.bonusGame && windows.WindowObject is BonusGameWheel, 3));
				Assert.Equal("Btn_D_L", Sprite("RewardedVideoAdBonusGame/buttonSprite"));
				game.Run(30);
				Assert.False(game.Click("buttonBonusGame"));
			}
		}

		[Fact]
		public void TheTutorialTournamentPlaysOfflineAgainstBotsWithConfigGamesValues()
		{
			using (var game = new Game())
			{
				game.Run(2);
				ConfigGame.tutorialTournamentLength = 30;
				ConfigGame.tutorialBotsChips = 700;
				// As the tutorial's tile does.
				GameManagerStatics.machineAssetToLoad = GameManagerStatics.tournamentMachineId = 21;
				GameManagerStatics.tournamentId = "00001";
				GameManagerStatics.tournamentChips = ConfigGame.tutorialMyChips;
				GameManagerStatics.tournamentMaxBet = ConfigGame.tutorialMaxBet;
				GameManagerStatics.tutorialGame = true;
				GameManagerStatics.tournamentBoosts = "1,2,3,11,12,";
				int won = GameManager.Instance.tutorialGameValues.DollarsWon;
				Utils.LoadTELRELORLevel("game");
				Assert.True(game.RunUntil(() => Row(game, 5, "scoreText") == "700", 20));
				Assert.Equal(new[] { "1", "Me", "1,000" }, Rank(game, 0));
				Assert.Equal(new[] { "6", "Emma", "700" }, Rank(game, 5));
				Assert.Equal(30, Seconds(game));
				Assert.Equal("Smiley_0", Sprite("TournamentGame/players1/smileSprite"));

				// The bots lose chips as the time goes; the player, first at the end, goes home with the chips won.
				game.Run(12);
				Assert.NotEqual("700", Row(game, 5, "scoreText"));
				Assert.True(game.RunUntil(() => game.Find<LevelSelectController>() != null, 30));
				Assert.Equal(won + ConfigGame.tutorialMyChips, (int)GameManager.Instance.tutorialGameValues.DollarsWon);
				Assert.True(game.Server.tournaments.All(t => t.Entries.Count == t.Seeded.Count));
			}
		}

		[Fact]
		public void ATournamentEndedWithNoPrizeGoesHomeToALobbyShowingThePlayersValues()
		{
			using (var game = Enter())
			{
				// Fourth of four, past the paid places.
				var t = Tournament(game);
				lock (game.Server)
				{
					t.Entries.First(e => e.Uid == "b_boris").Points = 3000;
					t.Entries.Add(new GameServer.Entry { Uid = "b_dana", Points = 5000 });
					t.Finish = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 + 3;
				}
				Assert.True(Wait(game, () => game.Find<LevelSelectController>() != null, 30, true));
				Assert.Equal("0", (string)game.Server.FindPlayer("b_clara").History.Last().Element("dollars"));
				Assert.True(Wait(game, () => game.Text("LevelSelectController/levelText") == "Level 1", 5));
			}
		}
	}
}
