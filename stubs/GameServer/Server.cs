// Stand-in for the game's server (not rebuilt): a plain stand-in that lets the project's code run.
// A TCP listener on 127.0.0.1 speaking TCPConnection's wire format: one request per line,
// <q c="command" v="3" key="value" .../>, and one reply per line, <x><r>command</r>...</x>, with the
// elements that the game's XMLResult classes read. A second listener serves machine bundles over HTTP.
// What it holds is written whole to server.xml in the data folder when it changes, and read from there at the start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace GameServer
{
	public class Server
	{
		// Error numbers the game knows: 5 is bmError.socialClientUnidentified, 16 ends a tournament game; 17 refuses a join the player can't pay.
		public const int ErrorUnknownCommand = 1;
		public const int ErrorUnknownUser = 5;
		public const int ErrorTournamentOver = 16;
		public const int ErrorNotEnoughDollars = 17;
		// purInfo's status: 0 is a done purchase (StoreItemValues.DONE), anything else is not paid.
		public const int StatusUnpaid = 1;
		// Attack boosts by their server id (BoostType): a sucker takes value percent of the target's points.
		public const int BoostSucker = 2;

		public int Port { get; private set; }
		public int HttpPort { get; private set; }
		public string BundleBaseUrl { get { return "http://127.0.0.1:" + HttpPort + "/"; } }

		public readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
		public readonly List<Casino> casinos = new List<Casino>();
		public readonly List<Tournament> tournaments = new List<Tournament>();
		public readonly List<Prize> prizes = new List<Prize>();
		public readonly List<Card> cards = new List<Card>();
		// The ad limits that userInfo hands the game, and the cross-promotion list served over HTTP at /promo.
		public int AdsMinimalLevel, MinimalSecondsBetweenAds, CrossSellPromoN;
		public XElement promo;

		private readonly object gate = new object();
		private readonly Dictionary<Connection, string> connections = new Dictionary<Connection, string>();
		private readonly Dictionary<string, int[]> paid = new Dictionary<string, int[]>();
		private XElement newPlayer;
		private string version;
		private int appliedReset, levelSize, nextUid;
		private int bundleSize, bundleBytesPerSecond;
		private TcpListener listener, httpListener;
		// What it holds is kept in the data folder (TELRELOR_DATA, as the player's prefs) and read again at the next start.
		private readonly string dataFile = Path.Combine(Path.GetFullPath(Environment.GetEnvironmentVariable("TELRELOR_DATA") ?? ".data"), "server.xml");
		private XElement stored;
		private string saved;

		public Server(string seedFile = null)
		{
			stored = XElement.Load(File.Exists(dataFile) ? dataFile : seedFile ?? Path.Combine(AppContext.BaseDirectory, "GameServer", "seed.xml"));
			Load(stored);
			Restore();
			saved = State().ToString();
		}

		/// <summary>Listens on 127.0.0.1; a port of 0 takes any free port. Returns the game port.</summary>
		public int Start(int port, int httpPort = 0)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			httpListener = new TcpListener(IPAddress.Loopback, httpPort);
			httpListener.Start();
			HttpPort = ((IPEndPoint)httpListener.LocalEndpoint).Port;
			new Thread(AcceptGame) { IsBackground = true }.Start();
			new Thread(AcceptHttp) { IsBackground = true }.Start();
			return Port;
		}

		public void Stop()
		{
			listener.Stop();
			httpListener.Stop();
			DropConnections();
		}

		/// <summary>Closes every client connection but keeps listening.</summary>
		public void DropConnections()
		{
			lock (gate)
			{
				foreach (var c in connections.Keys.ToList())
					c.Close();
				connections.Clear();
			}
		}

		/// <summary>Marks a purchase token as paid: the next purInfo for it answers this status and adds the bricks once.</summary>
		public void MarkPaid(string token, int status, int bricks = 0)
		{
			lock (gate)
				paid[token] = new[] { status, bricks };
		}

		public Player FindPlayer(string uid)
		{
			lock (gate)
				return uid != null && players.ContainsKey(uid) ? players[uid] : null;
		}

		private void Load(XElement seed)
		{
			version = (string)seed.Element("version");
			appliedReset = (int)seed.Element("appliedReset");
			levelSize = (int)seed.Element("levelSize");
			newPlayer = seed.Element("newPlayer");
			var ads = seed.Element("ads");
			AdsMinimalLevel = (int)ads.Attribute("adsMinimalLevel");
			MinimalSecondsBetweenAds = (int)ads.Attribute("minimalSecondsBetweenAds");
			CrossSellPromoN = (int)ads.Attribute("crossSellPromoN");
			promo = seed.Element("promo");
			bundleSize = (int)seed.Element("bundles").Attribute("size");
			bundleBytesPerSecond = (int)seed.Element("bundles").Attribute("bytesPerSecond");
			foreach (var x in seed.Element("cards").Elements("card"))
				cards.Add(new Card { Id = (int)x.Attribute("id"), Level = (int)x.Attribute("level"), Price = (int)x.Attribute("price") });
			foreach (var x in seed.Element("players").Elements("player"))
			{
				var p = NewPlayer((string)x.Attribute("uid"), (string)x.Attribute("name"));
				p.Wins = (long?)x.Attribute("wins") ?? p.Wins;
				p.Dollars = (long?)x.Attribute("dollars") ?? p.Dollars;
				p.Bricks = (long?)x.Attribute("bricks") ?? p.Bricks;
				p.Gold = (int?)x.Attribute("gold") ?? 0;
				p.Silver = (int?)x.Attribute("silver") ?? 0;
				p.Bronze = (int?)x.Attribute("bronze") ?? 0;
			}
			foreach (var x in seed.Elements("messages").Elements("message"))
				players[(string)x.Attribute("uid")].Messages.Add(new XElement("message", x.Elements()));
			foreach (var x in seed.Element("prizes").Elements("prize"))
				prizes.Add(new Prize { Position = (int)x.Attribute("position"), Dollars = (int)x.Attribute("dollars"), Wins = (int)x.Attribute("wins") });
			foreach (var xc in seed.Element("casinos").Elements("casino"))
			{
				var c = new Casino { Id = (int)xc.Attribute("id"), Name = (string)xc.Attribute("name"), MinLevel = (int)xc.Attribute("minLevel"), MaxBet = (int)xc.Attribute("maxBet") };
				casinos.Add(c);
				foreach (var xt in xc.Elements("tournament"))
				{
					var t = new Tournament
					{
						CasinoId = c.Id,
						AutomatId = (int)xt.Attribute("automatId"),
						BuyIn = (int)xt.Attribute("buyIn"),
						MaxBet = (int)xt.Attribute("maxBet"),
						Seconds = (int)xt.Attribute("seconds"),
						ForBeginner = (int?)xt.Attribute("forBeginner") == 1,
						Boosts = (string)xt.Attribute("boosts") ?? ""
					};
					foreach (var xe in xt.Elements("entry"))
						t.Seeded.Add(new Entry { Uid = (string)xe.Attribute("uid"), Points = (int)xe.Attribute("points") });
					t.Open(Now());
					tournaments.Add(t);
				}
			}
		}

		// Each player, casino and tournament takes every field that the stored file names.
		private void Restore()
		{
			nextUid = (int?)stored.Element("nextUid") ?? 0;
			foreach (var x in stored.Element("players").Elements("player"))
				Fields.Read(players[(string)x.Attribute("uid")], x);
			var xcasinos = stored.Element("casinos").Elements("casino").ToList();
			for (int i = 0; i < casinos.Count; i++)
				Fields.Read(casinos[i], xcasinos[i]);
			var xtournaments = xcasinos.Elements("tournament").ToList();
			for (int i = 0; i < tournaments.Count; i++)
				Fields.Read(tournaments[i], xtournaments[i]);
		}

		private XElement State()
		{
			var state = new XElement(stored);
			state.SetElementValue("nextUid", nextUid);
			state.Element("players").ReplaceNodes(players.Values.Select(p => Fields.Write(p, "player")));
			state.Element("casinos").ReplaceNodes(casinos.Select(k => Fields.Write(k, "casino",
				tournaments.Where(t => t.CasinoId == k.Id).Select(t => Fields.Write(t, "tournament")))));
			return state;
		}

		// The whole state is written when an answer has changed it; a new file takes the old one's place at once.
		private void Save()
		{
			string state = State().ToString();
			if (state == saved)
				return;
			Directory.CreateDirectory(Path.GetDirectoryName(dataFile));
			File.WriteAllText(dataFile + ".new", state);
			File.Move(dataFile + ".new", dataFile, true);
			saved = state;
		}

		private Player NewPlayer(string uid, string name)
		{
			var p = new Player
			{
				Uid = uid,
				Name = name,
				Wins = (long)newPlayer.Attribute("wins"),
				Dollars = (long)newPlayer.Attribute("dollars"),
				Bricks = (long)newPlayer.Attribute("bricks"),
				HBonus = (int)newPlayer.Attribute("hBonus"),
				SBonus = (int)newPlayer.Attribute("sBonus"),
				LBonus = (int)newPlayer.Attribute("lBonus")
			};
			players[uid] = p;
			return p;
		}

		private static double Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
		}

		private void AcceptGame()
		{
			try
			{
				while (true)
				{
					var c = new Connection(listener.AcceptTcpClient());
					lock (gate)
						connections[c] = null;
					new Thread(() => Serve(c)) { IsBackground = true }.Start();
				}
			}
			catch (Exception)
			{
			}
		}

		private void Serve(Connection c)
		{
			try
			{
				string line;
				while ((line = c.Reader.ReadLine()) != null)
				{
					if (line.Trim().Length == 0)
						continue;
					var q = XElement.Parse(line);
					var args = q.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value);
					string cmd = args.ContainsKey("c") ? args["c"] : "";
					XElement reply;
					lock (gate)
					{
						if (args.ContainsKey("uid"))
							connections[c] = Uri.UnescapeDataString(args["uid"]);
						reply = Answer(cmd, args, c);
						Save();
					}
					c.Send(reply);
				}
			}
			catch (Exception)
			{
			}
			lock (gate)
				connections.Remove(c);
			c.Close();
		}

		private static XElement Reply(string cmd, params object[] content)
		{
			return new XElement("x", new XElement("r", cmd), content);
		}

		private static XElement Error(string cmd, int error, string message)
		{
			return Reply(cmd, new XElement("error", error), new XElement("errorMessage", message));
		}

		private static int Int(Dictionary<string, string> args, string key)
		{
			int v;
			return args.ContainsKey(key) && int.TryParse(args[key], out v) ? v : 0;
		}

		private XElement Answer(string cmd, Dictionary<string, string> args, Connection c)
		{
			RenewTournaments();
			string uid = args.ContainsKey("uid") ? Uri.UnescapeDataString(args["uid"]) : "";
			Player p = players.ContainsKey(uid) ? players[uid] : null;

			switch (cmd)
			{
				case "heartbeats":
					return Reply(cmd);
				case "serverTime":
					return Reply(cmd, new XElement("timeStamp", Now()));
				case "updateUser":
					if (p == null)
						p = NewPlayer(uid.Length > 0 ? uid : "u" + (++nextUid), "");
					if (args.ContainsKey("name")) p.Name = args["name"];
					if (args.ContainsKey("version")) p.Version = args["version"];
					if (args.ContainsKey("gcmId")) p.GcmId = args["gcmId"];
					return Reply(cmd, new XElement("uid", p.Uid));
			}

			if (p == null)
				return Error(cmd, ErrorUnknownUser, "unknown user");

			switch (cmd)
			{
				case "welcome":
					return Reply(cmd, new XElement("version", version),
						new XElement("onlineTournament", tournaments.Sum(t => t.Entries.Count)),
						new XElement("online1x1", 0));
				case "userInfo":
					if (p.History.Count > 0)
						c.Send(Reply("getHistory", new XElement("tournaments", p.History)));
					DailyOffer(p);
					return UserValues(cmd, p,
						new XElement("uid", p.Uid),
						new XElement("boosts2", p.Boosts2),
						new XElement("dailyBoosts", p.DailyBoosts),
						new XElement("casinoData", p.CasinoData),
						new XElement("unreadMessagess", p.Messages.Count(m => (int)m.Element("read") == 0)),
						new XElement("appliedReset", appliedReset),
						new XElement("medalGold", p.Gold),
						new XElement("medalSilver", p.Silver),
						new XElement("medalBronze", p.Bronze),
						new XElement("adsMinimalLevel", AdsMinimalLevel),
						new XElement("minimalSecondsBetweenAds", MinimalSecondsBetweenAds),
						new XElement("crossSellPromoN", CrossSellPromoN));
				case "getBonus":
					p.Dollars += Int(args, "dollars");
					p.Bricks += Int(args, "bricks");
					p.Wins += Int(args, "wins");
					// lbonus is the level whose bonus was taken and sBonus the player's spin count: both are set, not added.
					if (args.ContainsKey("lbonus")) p.LBonus = Math.Max(p.LBonus, Int(args, "lbonus"));
					if (args.ContainsKey("sBonus")) p.SBonus = Int(args, "sBonus");
					if (args.ContainsKey("boosts2") && Int(args, "bricks") < 0)
					{
						// A card of the day's offer bought: its price paid in bricks and its cards in boosts2 changed. It is not offered again that day.
						var offer = p.DailyBoosts.Split(';');
						string bought = offer.Length < 3 ? null : offer[2].Split(',').FirstOrDefault(o => o.EndsWith(":" + -Int(args, "bricks")) && OfferedCard(p.Boosts2, o) != OfferedCard(args["boosts2"], o));
						if (bought != null)
							p.DailyBoosts = offer[0] + ";" + offer[1] + ";" + string.Join(",", offer[2].Split(',').Where(o => o != bought));
					}
					if (args.ContainsKey("boosts2")) p.Boosts2 = args["boosts2"];
					return UserValues(cmd, p);
				case "casinosList":
					return Reply(cmd, new XElement("casinos", casinos.Select(k => new XElement("casino",
						new XElement("casinoId", k.Id),
						new XElement("name", k.Name),
						new XElement("minLevel", k.MinLevel),
						new XElement("maxBet", k.MaxBet),
						new XElement("usersCount", tournaments.Where(t => t.CasinoId == k.Id).Sum(t => t.Entries.Count))))));
				case "tournamentsList":
					return Reply(cmd, new XElement("casinoId", Int(args, "casinoId")),
						new XElement("tournaments", tournaments.Where(t => t.CasinoId == Int(args, "casinoId")).Select(t => TournamentInfo(t, uid))));
				case "updatePoints":
				{
					var t = tournaments.FirstOrDefault(k => k.Id == args.GetValueOrDefault("tournamentId"));
					if (t == null)
						return Error(cmd, ErrorTournamentOver, "tournament over");
					var e = t.Entries.FirstOrDefault(k => k.Uid == uid);
					if (e == null)
					{
						if (p.Dollars < t.BuyIn)
							return Error(cmd, ErrorNotEnoughDollars, "not enough dollars");
						p.Dollars -= t.BuyIn;
						e = new Entry { Uid = uid };
						t.Entries.Add(e);
					}
					e.Points = Int(args, "points");
					e.Boost = args.GetValueOrDefault("boost", "");
					e.Bl = args.GetValueOrDefault("bl", "");
					var target = t.Entries.FirstOrDefault(k => k.Uid == args.GetValueOrDefault("target"));
					if (!args.ContainsKey("attack") || target == null)
						return Reply(cmd, new XElement("tournamentId", t.Id));
					// An attack waits in the target's not-applied boosts until its next getPosition.
					double value;
					double.TryParse(args.GetValueOrDefault("value"), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
					int attack = Int(args, "attack");
					var sucked = new List<XElement>();
					if (attack == BoostSucker)
					{
						value = (int)(target.Points * value / 100);
						sucked.Add(new XElement("suckerFromUid", target.Uid));
						sucked.Add(new XElement("suckerChips", (int)value));
					}
					target.NotApplied.Add(attack + "," + uid + "," + value.ToString(CultureInfo.InvariantCulture) + "," + Guid.NewGuid().ToString("N"));
					return Reply(cmd, new XElement("tournamentId", t.Id), sucked);
				}
				case "getPosition":
					return Position(cmd, uid, args.GetValueOrDefault("tournamentId"));
				case "action":
					foreach (var other in connections.Where(k => k.Key != c && k.Value != null && k.Value != uid))
					{
						var t = tournaments.FirstOrDefault(k => k.Id == args.GetValueOrDefault("tournamentId"));
						if (t != null && t.Entries.Any(k => k.Uid == other.Value))
							other.Key.Send(Reply("getAction", new XElement("tournamentId", t.Id), new XElement("type", args.GetValueOrDefault("type")),
								new XElement("fromUid", uid), new XElement("val", Int(args, "val"))));
					}
					return Reply(cmd);
				case "rankInfo":
					return Reply(cmd, new XElement("medalGold", p.Gold), new XElement("medalSilver", p.Silver), new XElement("medalBronze", p.Bronze),
						new XElement("position", players.Values.Count(k => k.Wins > p.Wins) + 1));
				case "messages":
				{
					// Newest first; the messages sent are read from now on.
					var sent = p.Messages.AsEnumerable().Reverse().Select(m => new XElement(m)).ToList();
					foreach (var m in p.Messages)
						m.SetElementValue("read", 1);
					return Reply(cmd, new XElement("unreadMessagess", p.Messages.Count(m => (int)m.Element("read") == 0)), new XElement("messages", sent));
				}
				case "purInfo":
				{
					string token = args.GetValueOrDefault("token", "");
					int[] pay = paid.ContainsKey(token) ? paid[token] : new[] { StatusUnpaid, 0 };
					p.Bricks += pay[1];
					if (paid.ContainsKey(token))
						paid[token] = new[] { pay[0], 0 };
					return Reply(cmd, new XElement("productId", args.GetValueOrDefault("productId")), new XElement("token", token),
						new XElement("status", pay[0]), new XElement("bricks", pay[1]));
				}
				case "ua":
					p.Actions.Add(args.GetValueOrDefault("val"));
					return Reply(cmd);
				case "deleteHistory":
					var ids = args.GetValueOrDefault("ids", "").Split(',');
					p.History.RemoveAll(h => ids.Contains((string)h.Element("id")));
					return Reply(cmd);
			}
			return Error(cmd, ErrorUnknownCommand, "unknown command");
		}

		// The day's offer, "1;made;id:price,...": three cards unlocked at the player's level, drawn anew on each new (UTC) day.
		private void DailyOffer(Player p)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), made;
			var offer = p.DailyBoosts.Split(';');
			if (offer.Length == 3 && long.TryParse(offer[1], out made) && made / 86400 == now / 86400)
				return;
			int level;
			long actWin, actSize;
			p.Level(levelSize, out level, out actWin, out actSize);
			var random = new Random();
			p.DailyBoosts = "1;" + now + ";" + string.Join(",", cards.Where(k => k.Level <= level).OrderBy(k => random.Next()).Take(3).Select(k => k.Id + ":" + k.Price));
		}

		// The player's cards of the offered card's type in boosts2 ("version;type:level:cards,..."), or null.
		private static string OfferedCard(string boosts2, string offered)
		{
			string type = offered.Split(':')[0];
			return boosts2.Split(';').Last().Split(',').FirstOrDefault(b => b.Split(':')[0] == type);
		}

		private XElement UserValues(string cmd, Player p, params object[] more)
		{
			int level;
			long actWin, actSize;
			p.Level(levelSize, out level, out actWin, out actSize);
			return Reply(cmd, new XElement("version", version),
				new XElement("level", level),
				new XElement("actLevelWin", actWin),
				new XElement("actLevelWinSize", actSize),
				new XElement("wins", p.Wins),
				new XElement("dollars", p.Dollars),
				new XElement("bricks", p.Bricks),
				new XElement("hBonus", p.HBonus),
				new XElement("sBonus", p.SBonus),
				new XElement("lBonus", p.LBonus),
				new XElement("boosts", p.Boosts),
				more);
		}

		private XElement TournamentInfo(Tournament t, string uid)
		{
			var ranked = t.Ranked();
			int pos = ranked.FindIndex(e => e.Uid == uid) + 1;
			return new XElement("tournament",
				new XElement("tournamentId", t.Id),
				new XElement("automatId", t.AutomatId),
				new XElement("buyIn", t.BuyIn),
				new XElement("maxBet", t.MaxBet),
				new XElement("winsPool", prizes.Sum(k => k.Wins)),
				new XElement("dollarsPool", prizes.Sum(k => k.Dollars) + t.BuyIn * t.Entries.Count),
				new XElement("forBeginner", t.ForBeginner ? 1 : 0),
				new XElement("points", pos > 0 ? ranked[pos - 1].Points : 0),
				new XElement("position", pos),
				new XElement("usersCount", t.Entries.Count),
				new XElement("start", t.Start),
				new XElement("finish", t.Finish),
				new XElement("remaining", (int)(t.Finish - Now())),
				new XElement("boosts", t.Boosts));
		}

		private XElement Position(string cmd, string uid, string tournamentId)
		{
			var t = tournaments.FirstOrDefault(k => k.Id == tournamentId);
			if (t == null)
				return Error(cmd, ErrorTournamentOver, "tournament over");
			var ranked = t.Ranked();
			int i = ranked.FindIndex(e => e.Uid == uid);
			Func<Entry, XElement> user = e => new XElement("user",
				new XElement("uid", e.Uid),
				new XElement("name", players.ContainsKey(e.Uid) ? players[e.Uid].Name : e.Uid),
				new XElement("points", e.Points),
				new XElement("boost", e.Boost),
				new XElement("bl", e.Bl),
				new XElement("active", 1));
			var up = i < 0 ? new List<Entry>() : ranked.Take(i).Skip(Math.Max(0, i - 5));
			var down = i < 0 ? ranked.Take(5) : ranked.Skip(i + 1).Take(5);
			string notApplied = i < 0 ? "" : string.Join(";", ranked[i].NotApplied);
			if (i >= 0)
				ranked[i].NotApplied.Clear();
			return Reply(cmd,
				new XElement("notAppliedBoosts", notApplied),
				new XElement("tournamentId", t.Id),
				new XElement("tournamentStart", t.Start),
				new XElement("tournamentFinish", t.Finish),
				new XElement("tournamentRemaining", (int)(t.Finish - Now())),
				new XElement("pos", i + 1),
				new XElement("points", i < 0 ? 0 : ranked[i].Points),
				new XElement("usersCount", ranked.Count),
				new XElement("usersUp", up.Select(user)),
				new XElement("usersDown", down.Select(user)),
				new XElement("top3Users", ranked.Take(3).Select(user)),
				new XElement("prizes", prizes.Select(k => new XElement("prize",
					new XElement("position", k.Position), new XElement("dollars", k.Dollars), new XElement("wins", k.Wins)))));
		}

		// A finished tournament pays its prizes, gives medals and a history entry, and starts again with a new id.
		private void RenewTournaments()
		{
			double now = Now();
			foreach (var t in tournaments.Where(k => k.Finish <= now))
			{
				var ranked = t.Ranked();
				for (int i = 0; i < ranked.Count; i++)
				{
					if (!players.ContainsKey(ranked[i].Uid))
						continue;
					var p = players[ranked[i].Uid];
					var prize = prizes.FirstOrDefault(k => k.Position == i + 1) ?? new Prize();
					p.Dollars += prize.Dollars;
					p.Wins += prize.Wins;
					if (i == 0) p.Gold++;
					if (i == 1) p.Silver++;
					if (i == 2) p.Bronze++;
					p.History.Add(new XElement("tournament", new XElement("id", t.Id), new XElement("buyIn", t.BuyIn),
						new XElement("position", i + 1), new XElement("wins", prize.Wins), new XElement("dollars", prize.Dollars)));
					p.Messages.Add(new XElement("message", new XElement("type", "wins"), new XElement("time", (long)now), new XElement("read", 0),
						new XElement("content", "{0} tournament: place {1}, won {2} wins and {3} dollars."),
						new XElement("values", new XElement("automatId", t.AutomatId), new XElement("position", i + 1),
							new XElement("usersCount", ranked.Count), new XElement("wins", prize.Wins), new XElement("dollars", prize.Dollars))));
				}
				t.Open(now);
			}
		}

		private void AcceptHttp()
		{
			try
			{
				while (true)
				{
					var client = httpListener.AcceptTcpClient();
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (Exception)
			{
			}
		}

		// /promo answers the cross-promotion list, its paths made addresses on this port; a bundle under /bundles/ a placeholder of
		// the seed's size, sent at its pace; any other path a small placeholder made here.
		private void Serve(TcpClient client)
		{
			try
			{
				using (client)
				{
					var stream = client.GetStream();
					var reader = new StreamReader(stream, Encoding.ASCII);
					string path = (reader.ReadLine() ?? "").Split(' ').Skip(1).FirstOrDefault() ?? "/";
					while (!string.IsNullOrEmpty(reader.ReadLine()))
					{
					}
					byte[] body = Encoding.UTF8.GetBytes("TELRELOR placeholder bundle " + path);
					if (path == "/promo")
					{
						var list = new XElement(promo);
						foreach (var x in list.Descendants().Where(x => x.Name == "url" || x.Name == "image"))
							x.Value = BundleBaseUrl + x.Value.TrimStart('/');
						body = Encoding.UTF8.GetBytes(new XElement("xml", new XElement("list", list.Elements()), new XElement("settings", "{}")).ToString());
					}
					int step = body.Length;
					if (path.StartsWith("/bundles/"))
					{
						Array.Resize(ref body, Math.Max(body.Length, bundleSize));
						step = Math.Max(1, bundleBytesPerSecond / 10);
					}
					byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(head, 0, head.Length);
					for (int i = 0; i < body.Length; i += step)
					{
						if (i > 0)
							Thread.Sleep(100);
						stream.Write(body, i, Math.Min(step, body.Length - i));
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private class Connection
		{
			public readonly TcpClient Client;
			public readonly StreamReader Reader;
			private readonly StreamWriter writer;

			public Connection(TcpClient client)
			{
				Client = client;
				Reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
				writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
			}

			public void Send(XElement reply)
			{
				try
				{
					lock (writer)
						writer.WriteLine(reply.ToString(SaveOptions.DisableFormatting));
				}
				catch (Exception)
				{
				}
			}

			public void Close()
			{
				Client.Close();
			}
		}
	}
}
