/*
 * Connects to the game server over TCP and trades one-line XML messages with it. Connect starts a
 * background thread for a new session. That thread connects, reads reply lines and reconnects
 * after drops. It puts every line, plus connected, dropped and error markers, into a queue tagged
 * with its session. Update empties the queue on the main thread, ignores items from older
 * sessions, tracks readiness and raises the event named by each reply. Outgoing hits wait in
 * heldHits until their condition holds, and Update keeps retrying them. Heartbeats are sent every
 * 20 seconds while enabled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using SolvoTix;
using UnityEngine;

namespace TELRELOR
{
	/// <summary>
	/// The connection to the game server. Each hit goes as one line, &lt;q c="command" v="hitVersion" key="value" .../&gt;,
	/// and each reply comes back as one line of XML whose r element names it. Replies are read on a
	/// thread of their own and handed to the events in Update, on the main thread.
	/// </summary>
	[CSingleton(true)]
	public class TCPConnection : CSingleton<TCPConnection>
	{
		public event Action<XMLResultWelcome> OnWelcome;
		public event Action<XMLResultUpdateUser> OnUpdateUser;
		public event Action<XMLResultUserInfo> OnUserInfo;
		public event Action<XMLResultCasinosList> OnCasinosList;
		public event Action<XMLResultTournamentsList> OnTournamentsList;
		public event Action<XMLResultGetBonus> OnGetBonus;
		public event Action<XMLResultServerTime> OnServerTime;
		public event Action<XMLResultRankInfo> OnRankInfo;
		public event Action<XMLResultPurInfo> OnPurInfo;
		public event Action<XMLResultTournamentHistory> OnGetHistory;
		public event Action<XMLResultTournamentUserPosition> OnGetPosition;
		public event Action<XMLResultTournamentUpdatePoints> OnUpdatePoints;
		public event Action<XMLResultTournamentBoostItem> OnBoostItem;
		public event Action<XMLResultTournamentGetAction> OnGetAction;
		public event Action<XMLResultMessages> OnMessages;
		public event Action OnReconnected;
		public event Action OnConnectError;

		/// <summary>
		/// The server's address, read from Resources/server.
		/// </summary>
		public string host;
		public int port;

		public bool AppHasFocus { get; private set; }

		private const float heartbeatSeconds = 20f;
		private const int reconnectMilliseconds = 1000;
		/// <summary>
		/// Markers share the queue with reply lines, and Update checks for them before any parsing.
		/// </summary>
		private const string connectedMark = "\u0001connected";
		private const string droppedMark = "\u0001dropped";
		private const string errorMark = "\u0001error";

		/// <summary>
		/// Each line is paired with the session that read it. The reader thread fills the queue and
		/// Update empties it.
		/// </summary>
		private readonly ConcurrentQueue<KeyValuePair<object, string>> received = new ConcurrentQueue<KeyValuePair<object, string>>();
		/// <summary>
		/// Used only on the main thread; the bool is the force flag, and the string is the finished
		/// line.
		/// </summary>
		private readonly List<KeyValuePair<bool, string>> heldHits = new List<KeyValuePair<bool, string>>();
		/// <summary>
		/// Guards client and writer, which both the main thread and the reader thread replace.
		/// </summary>
		private readonly object sendLock = new object();
		/// <summary>
		/// A fresh token per Connect. Nulling it stops the reader loop, and Update then drops the
		/// items that loop queued.
		/// </summary>
		private volatile object session;
		private TcpClient client;
		private StreamWriter writer;
		private volatile bool socketConnected;
		private bool ready;
		/// <summary>
		/// Set by the first connected marker, so later ones are recognised as reconnects.
		/// </summary>
		private bool wasReady;
		private bool sendHeartbeats;
		private bool forceHeartbeats;
		private float lastHeartbeat;

		protected override void Init()
		{
			base.Init();

			AppHasFocus = true;

			// Resources/server is XML with host and port elements; a missing port element makes
			// the int cast throw.
			XElement settings = XElement.Parse(Resources.Load<TextAsset>("server").text);
			host = (string)settings.Element("host");
			port = (int)settings.Element("port");
		}

		public void Connect()
		{
			// Only one reader thread runs per session, so calling Connect again while connected
			// does nothing.
			if (session != null)
			{
				return;
			}

			object mySession = new object();
			session = mySession;
			// Host and port are copied for the thread. As a background thread, it does not keep
			// the process alive.
			new Thread(() => Run(mySession, host, port)) { IsBackground = true }.Start();
		}

		public void Shutdown()
		{
			// The session is cleared before the socket is closed, so the reader thread sees the
			// end rather than reconnecting.
			session = null;
			ready = false;
			wasReady = false;
			socketConnected = false;
			CloseSocket();
		}

		public bool Connected()
		{
			return socketConnected;
		}

		public bool Ready()
		{
			// socketConnected changes on the reader thread straight away. ready changes only when
			// Update sees the markers, so both must hold.
			return ready && socketConnected;
		}

		/// <summary>
		/// The connection was ready and is lost; it is being made again, and hits wait for it.
		/// </summary>
		public bool Lost()
		{
			return wasReady && !Ready();
		}

		/// <summary>
		/// Hits about the player wait until the server connection is ready and the player has an id.
		/// </summary>
		public bool CanHit()
		{
			return Ready() && !string.IsNullOrEmpty(GameManager.Instance.UserId);
		}

		public void SetSendHeartbeats(bool on, bool force = false)
		{
			sendHeartbeats = on;
			forceHeartbeats = force;
			// Restarts the timer, so the first heartbeat comes 20 seconds after this call.
			lastHeartbeat = Time.time;
		}

		/// <summary>
		/// Sends the command with its key and value pairs. It is held back until CanHit, or only until
		/// Ready when force is set.
		/// </summary>
		public void Hit(string cmd, bool force = false, params string[] keyValues)
		{
			XElement q = new XElement("q", new XAttribute("c", cmd), new XAttribute("v", (int)GameManagerStatics.hitVersion));
			// Arguments alternate key and value, and an unpaired last key is ignored; e.g.
			// "uid","7","name" yields only uid="7".
			for (int i = 0; i + 1 < keyValues.Length; i += 2)
			{
				// A null value is sent as an empty attribute.
				q.SetAttributeValue(keyValues[i], keyValues[i + 1] ?? string.Empty);
			}

			// Hits wait in call order, but each goes once its own condition holds, so a forced hit
			// can pass an earlier unforced one.
			heldHits.Add(new KeyValuePair<bool, string>(force, q.ToString(SaveOptions.DisableFormatting)));
			SendHeldHits();
		}

		public void WelcomeHit()
		{
			// Forced, so it needs only the socket to be ready, not a user id.
			Hit("welcome", true,
				"uid", GameManager.Instance.UserId,
				"version", CScriptableSingleton<VersionAssetMy>.Instance.GetFullVersion());
		}

		public void UpdateUserHit()
		{
			GameManager gm = GameManager.Instance;
			Hit("updateUser", true,
				"uid", gm.UserId,
				"name", gm.PlayerName,
				"version", CScriptableSingleton<VersionAssetMy>.Instance.GetFullVersion(),
				"gcmId", GameManagerStatics.gcmId);
		}

		public void UserInfoHit()
		{
			Hit("userInfo", false, "uid", GameManager.Instance.UserId);
		}

		/// <summary>
		/// The tutorial's tournament is played against local bots, so nothing is asked of the server.
		/// </summary>
		public void GetPositionHit()
		{
			if (GameManagerStatics.tutorialGame)
			{
				return;
			}

			Hit("getPosition", false,
				"uid", GameManager.Instance.UserId,
				"tournamentId", GameManagerStatics.tournamentId);
		}

		private void Update()
		{
			KeyValuePair<object, string> item;
			while (received.TryDequeue(out item))
			{
				// Leftovers from a session that was shut down or replaced are discarded here.
				if (item.Key != session)
				{
					continue;
				}

				switch (item.Value)
				{
					case connectedMark:
						ready = true;
						// The first connection only marks wasReady. After a drop, held hits are
						// sent at once and OnReconnected is raised.
						if (wasReady)
						{
							SendHeldHits();
							if (OnReconnected != null)
								OnReconnected();
						}
						wasReady = true;
						break;
					case droppedMark:
						ready = false;
						break;
					case errorMark:
						if (OnConnectError != null)
							OnConnectError();
						break;
					default:
						Dispatch(item.Value);
						break;
				}
			}

			SendHeldHits();

			// With heartbeats enabled at time 100, the first goes at 120 or later, once the same
			// readiness rule as its hit allows.
			if (sendHeartbeats && Time.time - lastHeartbeat >= heartbeatSeconds && (forceHeartbeats ? Ready() : CanHit()))
			{
				lastHeartbeat = Time.time;
				Hit("heartbeats", forceHeartbeats, "uid", GameManager.Instance.UserId);
			}
		}

		private void OnApplicationFocus(bool hasFocus)
		{
			AppHasFocus = hasFocus;
		}

		private void OnApplicationQuit()
		{
			Shutdown();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			Shutdown();
		}

		private void SendHeldHits()
		{
			int i = 0;
			while (i < heldHits.Count)
			{
				// A hit that cannot go yet keeps its place, and the loop moves past it.
				if (!(heldHits[i].Key ? Ready() : CanHit()))
				{
					i++;
					continue;
				}
				if (!Send(heldHits[i].Value))
				{
					// A failed write stops the flush, and this hit stays queued for the next try.
					return;
				}
				// The next item shifts into index i, so i is not advanced.
				heldHits.RemoveAt(i);
			}
		}

		private bool Send(string line)
		{
			lock (sendLock)
			{
				if (writer == null)
				{
					return false;
				}

				try
				{
					writer.WriteLine(line);
					return true;
				}
				catch (Exception)
				{
					// Closing the client makes the reader thread's read fail, and that thread then
					// clears the fields and queues the dropped marker.
					client.Close();
					return false;
				}
			}
		}

		private void CloseSocket()
		{
			lock (sendLock)
			{
				if (client != null)
				{
					client.Close();
				}
				client = null;
				writer = null;
			}
		}

		/// <summary>
		/// Connects, reads reply lines until the connection drops, then connects again, for as long as
		/// its session is the current one.
		/// </summary>
		private void Run(object mySession, string toHost, int toPort)
		{
			// Checked on every pass, so Shutdown or a newer Connect ends this loop after its
			// current step.
			while (session == mySession)
			{
				TcpClient c = new TcpClient();
				try
				{
					c.Connect(toHost, toPort);
				}
				catch (Exception)
				{
					c.Close();
					// Each failed attempt raises OnConnectError through Update and is retried
					// after one second.
					received.Enqueue(new KeyValuePair<object, string>(mySession, errorMark));
					Thread.Sleep(reconnectMilliseconds);
					continue;
				}

				lock (sendLock)
				{
					// This check and CloseSocket both run under the lock, so a client created
					// during Shutdown is closed either here or there.
					if (session != mySession)
					{
						c.Close();
						return;
					}
					client = c;
					// UTF-8 without a byte order mark, "\n" line ends, and AutoFlush, so each hit
					// leaves at once.
					writer = new StreamWriter(c.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
					socketConnected = true;
				}
				received.Enqueue(new KeyValuePair<object, string>(mySession, connectedMark));

				try
				{
					StreamReader reader = new StreamReader(c.GetStream(), new UTF8Encoding(false));
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						received.Enqueue(new KeyValuePair<object, string>(mySession, line));
					}
				}
				catch (Exception)
				{
				}

				lock (sendLock)
				{
					// The fields are cleared only if they still hold this client, so a newer
					// connection's fields are kept.
					if (client == c)
					{
						socketConnected = false;
						client = null;
						writer = null;
					}
				}
				c.Close();
				received.Enqueue(new KeyValuePair<object, string>(mySession, droppedMark));

				// There is no wait once the session has ended; the loop condition then exits.
				if (session == mySession)
				{
					Thread.Sleep(reconnectMilliseconds);
				}
			}
		}

		private void Dispatch(string line)
		{
			XElement xel;
			try
			{
				xel = XElement.Parse(line);
			}
			catch (Exception)
			{
				Debug.LogWarning("#### TCPConnection: unreadable reply: " + line);
				return;
			}

			// The reply's r element picks the event; a missing or unknown r is ignored.
			switch ((string)xel.Element("r"))
			{
				case "welcome":
					if (OnWelcome != null)
						OnWelcome(new XMLResultWelcome(xel));
					break;
				case "updateUser":
					XMLResultUpdateUser upd = new XMLResultUpdateUser(xel);
					// The server hands out the id of a player it registers.
					if (!string.IsNullOrEmpty(upd.UID))
						GameManager.Instance.UserId = upd.UID;
					if (OnUpdateUser != null)
						OnUpdateUser(upd);
					break;
				case "userInfo":
					if (OnUserInfo != null)
						OnUserInfo(new XMLResultUserInfo(xel));
					break;
				case "casinosList":
					if (OnCasinosList != null)
						OnCasinosList(new XMLResultCasinosList(xel));
					break;
				case "tournamentsList":
					if (OnTournamentsList != null)
						OnTournamentsList(new XMLResultTournamentsList(xel));
					break;
				case "getBonus":
					if (OnGetBonus != null)
						OnGetBonus(new XMLResultGetBonus(xel));
					break;
				case "serverTime":
					if (OnServerTime != null)
						OnServerTime(new XMLResultServerTime(xel));
					break;
				case "rankInfo":
					if (OnRankInfo != null)
						OnRankInfo(new XMLResultRankInfo(xel));
					break;
				case "purInfo":
					if (OnPurInfo != null)
						OnPurInfo(new XMLResultPurInfo(xel));
					break;
				case "getHistory":
					if (OnGetHistory != null)
						OnGetHistory(new XMLResultTournamentHistory(xel));
					break;
				case "getPosition":
					if (OnGetPosition != null)
						OnGetPosition(new XMLResultTournamentUserPosition(xel));
					break;
				case "updatePoints":
					if (OnUpdatePoints != null)
						OnUpdatePoints(new XMLResultTournamentUpdatePoints(xel));
					break;
				case "boostItem":
					if (OnBoostItem != null)
						OnBoostItem(new XMLResultTournamentBoostItem(xel));
					break;
				case "getAction":
					if (OnGetAction != null)
						OnGetAction(new XMLResultTournamentGetAction(xel));
					break;
				case "messages":
					if (OnMessages != null)
						OnMessages(new XMLResultMessages(xel));
					break;
			}
		}
	}
}
