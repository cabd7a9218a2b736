// Stand-in for the game's server (not rebuilt): the players, casinos and tournaments it keeps in memory,
// seeded from seed.xml beside it. A plain stand-in that lets the project's code run.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public class Player
	{
		public string Uid, Name, Version, GcmId;
		public long Wins, Dollars, Bricks;
		public int HBonus, SBonus, LBonus = 1;
		public string Boosts = "", Boosts2 = "", DailyBoosts = "", CasinoData = "";
		public int Gold, Silver, Bronze;
		public List<XElement> Messages = new List<XElement>();
		public List<XElement> History = new List<XElement>();
		public List<string> Actions = new List<string>();

		// Level 1 needs levelSize wins, level 2 twice that, and so on; the rest is the progress in the level.
		public void Level(int levelSize, out int level, out long actWin, out long actSize)
		{
			level = 1;
			actWin = Wins;
			while (actWin >= (long)levelSize * level)
			{
				actWin -= (long)levelSize * level;
				level++;
			}
			actSize = (long)levelSize * level;
		}
	}

	public class Casino
	{
		public int Id, MinLevel, MaxBet;
		public string Name;
	}

	public class Entry
	{
		public string Uid, Boost = "", Bl = "";
		public int Points;
		// Attacks on this player not yet sent to it: "id,fromUid,value,guid".
		public List<string> NotApplied = new List<string>();
	}

	public class Tournament
	{
		public string Id;
		public int Serial, CasinoId, AutomatId, BuyIn, MaxBet, Seconds;
		public bool ForBeginner;
		public string Boosts;
		public double Start, Finish;
		public List<Entry> Seeded = new List<Entry>();
		public List<Entry> Entries = new List<Entry>();

		public void Open(double now)
		{
			Serial++;
			Id = CasinoId + "-" + AutomatId + "-" + Serial;
			Start = now;
			Finish = now + Seconds;
			Entries = Seeded.Select(e => new Entry { Uid = e.Uid, Points = e.Points }).ToList();
		}

		// Highest points first; equal points keep the order of joining.
		public List<Entry> Ranked()
		{
			return Entries.OrderByDescending(e => e.Points).ToList();
		}
	}

	public class Prize
	{
		public int Position, Dollars, Wins;
	}

	public class Card
	{
		public int Id, Level, Price;
	}
}
