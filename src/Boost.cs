/*
 * Holds one boost's XML settings, its four per-level tables (refresh time, level size, value, card
 * price) and its upgrade state. The three-argument constructor takes the scalars and tables of a
 * default boost, and Load then lets the boost's own XML element override any attribute or replace
 * any table it names. The level properties look up each table at ActualLevel, which Load sets to 1
 * and Activate or SetAndActivate later change.
 */
using UnityEngine;
using System.Xml.Linq;
using P31RestKit;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

namespace TELRELOR
{
	public class Boost : IXmlInfo
	{
		#region instance methods

		public Boost ()
		{
		}

		/// <summary>
		/// defaultBoost must not be null. DecriptionKey is set to null so that a boost without its
		/// own descKey does not inherit one, and Id comes only from xel. If xel is null, Load
		/// returns at once and Sprite stays unset.
		/// </summary>
		public Boost (string boostName, Boost defaultBoost, XElement xel)
		{
			Name = boostName;
			StartLevel = defaultBoost.StartLevel;
			MaxUpgradeLevel = defaultBoost.MaxUpgradeLevel;
			Category = defaultBoost.Category;
			Weight = defaultBoost.Weight;
			Attack = defaultBoost.Attack;
			DecriptionKey = null;
			// The entries go into this instance's own dictionaries, so the Clear calls in Load
			// never empty the default boost's tables.
			refreshTimes.AddRange (defaultBoost.refreshTimes);
			levelSizes.AddRange (defaultBoost.levelSizes);
			values.AddRange (defaultBoost.values);
			cardPrices.AddRange (defaultBoost.cardPrices);
			ShopInitialPrice = defaultBoost.ShopInitialPrice;
			ShopPriceIncrease = defaultBoost.ShopPriceIncrease;
			Load (xel);
		}

		#endregion


		#region properties

		public string Name{ get; protected set; }

		public ObscuredInt Id{ get; protected set; }

		public ObscuredInt StartLevel{ get; protected set; }

		public ObscuredInt MaxUpgradeLevel{ get; protected set; }

		public BoostCategory Category{ get;protected set; }

		public ObscuredInt Weight{ get; protected set; }

		public ObscuredBool Attack{ get; protected set; }

		public ObscuredInt ShopInitialPrice{ get; protected set; }

		public ObscuredFloat ShopPriceIncrease{ get; protected set; }

		public ObscuredBool ActivatedCard{ get; protected set; }

		public string DecriptionKey{ get; protected set; }

		public BoostItemMode Mode{ get; protected set; }

		public string Sprite{ get; protected set; }

		/// <summary>
		/// This is the key into all four level tables, so any level missing from a table makes the
		/// matching property below throw KeyNotFoundException.
		/// </summary>
		public ObscuredInt ActualLevel{ get; set; }

		public ObscuredInt ActualLevelProgress{ get; set; }

		public ObscuredInt RefreshTime {
			get {
				return refreshTimes [ActualLevel];
			}
		}

		public ObscuredFloat FloatValue { 
			get {
				return values [ActualLevel];
			}
		}

		public ObscuredInt IntValue {
			get {
				// The cast truncates toward zero, so a stored 2.7 gives 2 and -2.7 gives -2.
				return (int)(float)values [ActualLevel];
			}
		}

		public ObscuredInt LevelSize {
			get {
				return levelSizes [ActualLevel];
			}
		}

		public ObscuredInt CardPrices {
			get {
				return cardPrices [ActualLevel];
			}
		}

		#endregion


		#region public methods

		/// <summary>
		/// Reads all five figures for any level without changing ActualLevel, and level must be a
		/// key in every table.
		/// </summary>
		public BoostInfoValues GetBoostInfo (int level)
		{
			return new BoostInfoValues { 
				cardPrice = cardPrices[level], 
				floatValue = values[level], 
				intValue = (int)(float)values [level], 
				levelSize = levelSizes [level], 
				refreshTime = refreshTimes [level] 
			};
		}

		#endregion

		public enum BoostItemMode
		{
			none,
			time,
			count,
			items,
			booster}

		;

		public struct BoostInfoValues
		{
			public  ObscuredInt refreshTime;
			public  ObscuredFloat floatValue;
			public  ObscuredInt intValue;
			public  ObscuredInt levelSize;
			public  ObscuredInt cardPrice;
		}

		protected Dictionary<ObscuredInt, ObscuredInt>  refreshTimes = new Dictionary<ObscuredInt, ObscuredInt>();
		protected Dictionary<ObscuredInt, ObscuredInt>  levelSizes = new Dictionary<ObscuredInt, ObscuredInt>();
		protected Dictionary<ObscuredInt, ObscuredFloat>  values = new Dictionary<ObscuredInt, ObscuredFloat>();
		protected Dictionary<ObscuredInt, ObscuredInt>  cardPrices = new Dictionary<ObscuredInt, ObscuredInt>();



		public virtual void Load (XElement xel)
		{
			if (xel == null)
				return;

			// Each attribute falls back to the value already on the instance, so attributes absent
			// from xel keep what the constructor took from the default. Id falls back to 0, and
			// Sprite falls back to Name.
			Id = xel.IntAttribute ("id", 0);
			StartLevel = xel.IntAttribute ("startLevel", (int)StartLevel);
			MaxUpgradeLevel = xel.IntAttribute ("maxUpgradeLevel", (int)MaxUpgradeLevel);
			Category = (BoostCategory)xel.IntAttribute ("category", (int)Category);
			Weight = xel.IntAttribute ("weight", (int)Weight);
			Attack = xel.BoolAttribute ("attack", (bool)Attack);
			DecriptionKey = xel.StringAttribute ("descKey", DecriptionKey);
			Sprite = xel.StringAttribute ("sprite", Name);
			ShopInitialPrice = xel.IntAttribute ("shopInitialPrice", (int)ShopInitialPrice);
			ShopPriceIncrease = xel.FloatAttribute ("shopPriceIncrease", (float)ShopPriceIncrease);

			var timeDictNode = xel.Element ("refreshTimes");
			// A table is replaced only when its element is present, and it is cleared first, so
			// default levels that are not listed again are dropped. A duplicate level makes
			// Dictionary.Add throw, and a missing lvl counts as 1.
			if (timeDictNode != null) {
				refreshTimes.Clear ();
				var times = timeDictNode.Elements ("time");
				foreach (var time in times) {
					int lvl = time.IntAttribute ("lvl", 1);
					int val = time.IntAttribute ("val", 0);
					refreshTimes.Add (lvl, val);
				}
			}

			var sizesDictNode = xel.Element ("levelSizes");
			if (sizesDictNode != null) {
				levelSizes.Clear ();
				var sizes = sizesDictNode.Elements ("lvl");
				foreach (var size in sizes) {
					int lvl = size.IntAttribute ("num", 1);
					int val = size.IntAttribute ("val", 0);
					levelSizes.Add (lvl, val);
				}
			}


			var valuesDictNode = xel.Element ("values");
			if (valuesDictNode != null) {
				values.Clear ();
				var valList = valuesDictNode.Elements ("value");
				foreach (var val in valList) {
					int lvl = val.IntAttribute ("lvl", 1);
					float theval = val.FloatAttribute ("val", 0f);
					values.Add (lvl, theval);
				}
			}

			var cardPricesDictNode = xel.Element ("cardPrices");
			if (cardPricesDictNode != null) {
				cardPrices.Clear ();
				var sizes = cardPricesDictNode.Elements ("lvl");
				foreach (var size in sizes) {
					int lvl = size.IntAttribute ("num", 1);
					int val = size.IntAttribute ("val", 0);
					cardPrices.Add (lvl, val);
				}
			}

			// Any load that passes the null check discards the current level, progress and
			// activation.
			ActualLevel = 1;
			ActualLevelProgress = 0;
			ActivatedCard = false;

			var mode = xel.StringAttribute ("mode", null);
			// Matching is case-sensitive, so a missing or unrecognised mode, such as "Time",
			// becomes none.
			switch (mode) {
			case "time":
				Mode = BoostItemMode.time;
				break;
			case "count":
				Mode = BoostItemMode.count;
				break;
			case "items":
				Mode = BoostItemMode.items;
				break;
			case "booster":
				Mode = BoostItemMode.booster;
				break;
			default:
				Mode = BoostItemMode.none;
				break;
			}
		}

		/// <summary>
		/// Once the card is active this does nothing, so it never lowers an existing level.
		/// </summary>
		public void Activate ()
		{
			if (!ActivatedCard) {
				SetAndActivate (1, 0);
			}
		}

		/// <summary>
		/// Stores lvl and numberOfCards as given; a level absent from the tables only fails later,
		/// when a level property is read.
		/// </summary>
		public void SetAndActivate (int lvl,int numberOfCards)
		{
			ActualLevel = lvl;
			ActualLevelProgress = numberOfCards;
			ActivatedCard = true;
		}


	}
}
