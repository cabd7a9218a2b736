// Stand-in for the game's server (not rebuilt): the players, casinos and tournaments it keeps in memory,
// seeded from seed.xml beside it and kept in a file in the data folder. A plain stand-in that lets the project's code run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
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

	// How the stand-in keeps what it holds in seed.xml's shape: each public field of a plain value as an attribute named as
	// the field with a small first letter (a bool as 1 or 0), each list as a child element of that name holding its items
	// (strings as item elements, XML as it is, objects as elements named after their class, their fields the same way).
	public static class Fields
	{
		static string Key(System.Reflection.FieldInfo f)
		{
			return char.ToLowerInvariant(f.Name[0]) + f.Name.Substring(1);
		}

		public static XElement Write(object o, string name, params object[] content)
		{
			var x = new XElement(name);
			foreach (var f in o.GetType().GetFields())
			{
				object v = f.GetValue(o);
				if (v is bool)
					x.SetAttributeValue(Key(f), (bool)v ? 1 : 0);
				else if (v is IList)
					x.Add(new XElement(Key(f), ((IList)v).Cast<object>().Select(k => k is XElement ? new XElement((XElement)k)
						: k is string ? new XElement("item", k) : Write(k, k.GetType().Name.ToLowerInvariant()))));
				else if (v is IConvertible)
					x.SetAttributeValue(Key(f), Convert.ToString(v, CultureInfo.InvariantCulture));
			}
			x.Add(content);
			return x;
		}

		public static object Read(object o, XElement x)
		{
			foreach (var f in o.GetType().GetFields())
			{
				var a = x.Attribute(Key(f));
				var list = f.GetValue(o) as IList;
				if (a != null && typeof(IConvertible).IsAssignableFrom(f.FieldType))
					f.SetValue(o, f.FieldType == typeof(bool) ? a.Value == "1" : Convert.ChangeType(a.Value, f.FieldType, CultureInfo.InvariantCulture));
				else if (list != null && x.Element(Key(f)) != null)
				{
					Type t = f.FieldType.GetGenericArguments()[0];
					list.Clear();
					foreach (var e in x.Element(Key(f)).Elements())
						list.Add(t == typeof(XElement) ? new XElement(e) : t == typeof(string) ? e.Value : Read(Activator.CreateInstance(t), e));
				}
			}
			return o;
		}
	}
}
