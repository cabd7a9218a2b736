/*
 * Keeps the game's boost catalogue and per-player boost state, and converts it to and from compact
 * delimited strings exchanged with a server. Boosts builds its table from the "boosts" config XML,
 * merging each per-type element with shared default values. Server strings then fill in card
 * levels, daily offer prices, and casino price coefficients with timestamps; matching Get methods
 * write those strings back out. Casinos mirrors a casino list into persistent Storage keys so that
 * levels can be read back by casino ID.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Text;
using SolvoTix;
using MoreLinq;
using CodeStage.AntiCheat.ObscuredTypes;

namespace TELRELOR
{
	/// <summary>
	/// Holds every configured boost by type, plus the subset flagged as attack boosts. dailyBoosts
	/// maps a numeric boost type to its daily price, and values stores casino coefficient and time
	/// per type.
	/// </summary>
	public class Boosts : IXmlInfo
    {
        public Dictionary<BoostType, TELRELOR.Boost> items = new Dictionary<BoostType, TELRELOR.Boost>();
        public HashSet<BoostType> attackBoosts = new HashSet<BoostType>();
        public Dictionary<int, int> dailyBoosts = new Dictionary<int, int>();
        private int casinoDataVersion = 1;
        private Dictionary<BoostType, CasinoDataValues> values = new Dictionary<BoostType, CasinoDataValues>(); 

        public Boosts (XElement xel) 
        {
            Load(xel);
        }
    
        public ObscuredFloat BackCoefficient { get; private set; }
        public ObscuredString BackBoosts { get; private set; }
        public ObscuredInt BackBricks { get; private set; }
        public ObscuredString DailyBoostsTimestamp { get; private set; }
    	
    	/// <summary>
    	/// Reads the config through Utils.LoadConfigXML rather than from the element passed in.
    	/// Only enum members that have a matching child element are added. Because items is never
    	/// cleared here, calling Load again after the constructor throws on the first duplicate
    	/// key.
    	/// </summary>
    	public void Load (XElement xel) 
        {
            XDocument xdoc = Utils.LoadConfigXML("boosts");
            
            XElement xRoot = xdoc.Root;
            if (xRoot == null) {
                return;
            }
            
            #region --- DefaultValues ---
            // The defaults element is handed to every Boost so each type can fall back on the
            // shared values.
            XElement xDefaultValues = xRoot.Element("defaultValues");
            DefaultBoost defaultBoost = new DefaultBoost(xDefaultValues);
            #endregion
            
            foreach (var boostTypeValue in System.Enum.GetValues(typeof(BoostType))) {
                string boostTypeName = boostTypeValue.ToString();
                XElement xBoost = xRoot.Element(boostTypeName);
                
                if (xBoost == null) {
                    continue;
                }

                var boost = new TELRELOR.Boost(boostTypeName, defaultBoost, xBoost);
                items.Add ((BoostType) boostTypeValue, boost);
                if (boost.Attack) {
                    attackBoosts.Add ((BoostType) boostTypeValue);
                }
            }
        }

        public BoostType GetRandomFromCategory(BoostCategory rarity)
        {
            List<BoostType> raritiesList  = GetBoostTypesOfCategory(rarity);
            if (raritiesList.Count == 0)
            {
                return BoostType.none;
            }
            return raritiesList.RandomItem();
        }

		/// <summary>
		/// An exceptThis of 0 means nothing is excluded, so the boost type with value 0 can never
		/// be excluded. Otherwise the Exists check guarantees at least one other candidate, which
		/// lets the retry loop end.
		/// </summary>
		public BoostType GetRandomOwnedFromCategory (BoostCategory rarity, int exceptThis = 0)
		{
            List<BoostType> raritiesList  = GetOwnedBoostTypesOfCategory(rarity);
	        if (exceptThis == 0) {
			    if (raritiesList.Count == 0) {
					return BoostType.none;
				}
				return raritiesList.RandomItem();
			} else  {
				if (!raritiesList.Exists(x => x != (BoostType) exceptThis)) {
					return BoostType.none;
				}
				BoostType value;
				do {
					value = raritiesList.RandomItem();
				} while (value == (BoostType) exceptThis);
				return value;
			}
		}
		
		public List<BoostType> GetBoostTypesOfCategory(BoostCategory rarity) 
        {
            List<BoostType> result = new List<BoostType>();
			foreach(KeyValuePair<BoostType, TELRELOR.Boost> item in items)
            {
				if(item.Value.Category == rarity)
                {
					result.Add(item.Key);
				}
			}
			return result;
		}

        /// <summary>
        /// Same as the category filter above, but also drops boosts whose StartLevel is above
        /// playerLevel, e.g. StartLevel 5 is dropped for level 4.
        /// </summary>
        public List<BoostType> GetBoostTypesOfCategory(BoostCategory rarity, int playerLevel) 
        {
            List<BoostType> result = new List<BoostType>();
            foreach(KeyValuePair<BoostType, TELRELOR.Boost> item in items) {
                if(item.Value.Category == rarity && item.Value.StartLevel <= playerLevel) {
                    result.Add(item.Key);
                }
            }
            return result;
        }
		
		public List<BoostType> GetOwnedBoostTypesOfCategory(BoostCategory rarity)
        {
            List<BoostType> result = new List<BoostType>();
			foreach(KeyValuePair<BoostType, TELRELOR.Boost> item in items)
            {
	            if (item.Value.Category == rarity && item.Value.ActivatedCard == true)
	            {
		            result.Add(item.Key);
	            }
			}
			return result;
		}

        /// <summary>
        /// Writes "1;" and then id:level:progress for each activated card, separated by commas. The
        /// final Substring removes the trailing comma. When no card is activated it removes the
        /// semicolon instead, leaving "1".
        /// </summary>
        public string GetBoostsValues() 
        {
            StringBuilder sb = new StringBuilder(100);
            sb.Append("1;");
            foreach (var item in items) 
            {
                if ((bool) item.Value.ActivatedCard) {
                    sb.Append(item.Value.Id + ":");
                    sb.Append(item.Value.ActualLevel + ":");
                    sb.Append(item.Value.ActualLevelProgress + ",");
                }
            }
            string result = sb.ToString();
            return result.Substring(0, result.Length - 1);
        }

        /// <summary>
        /// Counts activated boosts below their max level whose progress reaches the next level's
        /// levelSize and whose card price the player's dollars cover. Example: level 3 of max 5,
        /// progress 10, level 4 needs size 10 and price 500, dollars 600, so it counts.
        /// </summary>
        public int GetNumberOfUpgradableBoosts() 
        {
            int result = 0;
            foreach (var item in items) 
            {
                if ((bool) item.Value.ActivatedCard) {
                    if (item.Value.ActualLevel < item.Value.MaxUpgradeLevel) {
                        TELRELOR.Boost.BoostInfoValues boostInfo = item.Value.GetBoostInfo(item.Value.ActualLevel + 1);
                        if (item.Value.ActualLevelProgress >= boostInfo.levelSize && GameManager.Instance.ActualDollars >= boostInfo.cardPrice) {
                            result++;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Produces "1;timestamp;id:price,...", dropping the final character. With an empty table
        /// that character is the semicolon after the timestamp.
        /// </summary>
        public string GetDailyBoosts()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("1;");
            sb.Append((string) DailyBoostsTimestamp + ";");
            foreach (KeyValuePair<int, int> dailyKvp in dailyBoosts)
            {    
                sb.Append(dailyKvp.Key + ":");
                sb.Append(dailyKvp.Value + ",");
            }

            return sb.ToString().Substring(0, sb.Length - 1);
        }
        
        /// <summary>
        /// Only updates types that are already on the daily list; unknown types are ignored rather
        /// than added.
        /// </summary>
        public void SetPriceForDailyBoost(BoostType boostType, int price)
        {
            if (dailyBoosts.ContainsKey((int) boostType))
            {
                dailyBoosts[(int) boostType] = price;
            }
        }

        /// <summary>
        /// The table is cleared before the format is checked, so a non-empty string with the wrong
        /// shape still leaves dailyBoosts empty. The expected layout has exactly three ';' parts: a
        /// non-empty header, a timestamp and the id:price list.
        /// </summary>
        public void ParseDailyBoosts(string dailyBoostsFromServer)
        {
            if (string.IsNullOrEmpty(dailyBoostsFromServer))
            {
                return;
            }
            dailyBoosts.Clear();
            
            string[] dailyValues = dailyBoostsFromServer.Split(';');
            if (dailyValues.Length == 3)
            {
                if (string.IsNullOrEmpty(dailyValues[0]))
                {
                    return;
                }

                if (string.IsNullOrEmpty(dailyValues[1]))
                {
                    return;
                }
                DailyBoostsTimestamp = (ObscuredString) dailyValues[1];
                
                if (string.IsNullOrEmpty(dailyValues[2]))
                {
                    return;
                }
                string[] boostValues = dailyValues[2].Split(',');
                foreach (string boostString in boostValues)
                {
                    // An entry without ':' throws on index 1, and a repeated id throws on Add.
                    // Unparseable numbers become 0.
                    string[] typeAndPrice = boostString.Split(':');
                    var typeId = 0;
                    var price = 0;
                    int.TryParse(typeAndPrice[0], out typeId);
                    int.TryParse(typeAndPrice[1], out price);
                    dailyBoosts.Add(typeId, price);
                }
            }
        }

        /// <summary>
        /// Expects "header;id:level:progress,...", the same layout GetBoostsValues writes.
        /// int.Parse throws on malformed numbers, and a type missing from items throws on lookup.
        /// </summary>
        public void ParseBoosts2(string boosts2FromServer)
        {
            if (string.IsNullOrEmpty(boosts2FromServer))
            {
                return;
            }
            string[] value = boosts2FromServer.Split(';');
            if (value.Length == 2) {
                if (string.IsNullOrEmpty(value[1])) {
                    return;
                }
                string[] boosts = value[1].Split(',');
                foreach (string boostString in boosts) {
                    string[] boostValues = boostString.Split(':');
                    BoostType boostType = (BoostType) int.Parse(boostValues[0]);
                    items[boostType].SetAndActivate(int.Parse(boostValues[1]), int.Parse(boostValues[2]));
                }
            }
        }

		/// <summary>
		/// Entries that are not exactly two integers joined by ':' are skipped. A repeated type
		/// still throws on Add, and a null input throws on Split.
		/// </summary>
		public Dictionary<BoostType, ObscuredInt> ParseBoostsToDict(string boostsFromServer)
		{
            Dictionary<BoostType, ObscuredInt> result = new Dictionary<BoostType, ObscuredInt>();
            string[] boosts = boostsFromServer.Split(',');
            foreach(string boostString in boosts) {
                string[] boostValues = boostString.Split(':');
                if (boostValues.Length != 2) {
                    continue;
                }
                int typeId = 0;
                if (!int.TryParse(boostValues[0], out typeId)) {
                    continue;
                }
                int value = 0;
                if (!int.TryParse(boostValues[1], out value)) {
                    continue;
                }
                result.Add((BoostType)typeId, value);
            }
            return result;
		}
        
        public TELRELOR.Boost this[BoostType index] 
        {
            get {
                return items[index];
            }
        }
        
        /// <summary>
        /// Returns the first type, in dictionary enumeration order, whose StartLevel equals lvl, or
        /// none if there is no match.
        /// </summary>
        public BoostType GetUnlockedBoost (int lvl) 
        {
            BoostType result = BoostType.none;
            foreach (var item in items) {
                if (item.Value.StartLevel == lvl) {
                    result = item.Key;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// coeff is a price multiplier stored as a percentage integer, e.g. 120 for 1.2. time only
        /// ever moves forward through the setters and the parser.
        /// </summary>
        private class CasinoDataValues {
            public int coeff;
            public long time;
        }

        /// <summary>
        /// Parses "version|type|coeff|time|type|coeff|time..." in a single pass. mode cycles 0 to 2
        /// to decide which field the current token fills. Example: "1|5|120|300" sets version 1,
        /// creates an entry for type 5, stores coeff 120 and raises time to 300.
        /// </summary>
        public void ParseCasinoData(string data) {
            if (string.IsNullOrEmpty(data)) {
                return;
            }
            int versionDelimiter = data.IndexOf('|');
            if (versionDelimiter == -1) {
                return;
            }
            string ver = data.Substring(0, versionDelimiter);
            int.TryParse(ver, out casinoDataVersion);
            int st = versionDelimiter + 1;
            int mode = 0;
            BoostType bt = BoostType.none;
            for (int i = versionDelimiter + 1, len = data.Length; i < len; i++) {
                // The last character also closes a token, so the final field needs no trailing
                // '|'; Substring(st) then includes that character.
                if (data[i] == '|' || i == (len - 1)) {
                    string p = i != (len - 1) ? data.Substring(st, i - st) : data.Substring(st);
					st = i + 1;
                    switch (mode) {
                        case 0:
                            int iType = 0;
							int.TryParse(p, out iType);
							bt = (BoostType) iType;
                            if (!values.ContainsKey(bt)) {
                                CasinoDataValues cdv = new CasinoDataValues();
                                values.Add(bt, cdv);
                            }
                            mode++;
                            break;
                        case 1:
                            // A failed TryParse sets its out value to 0, so an unparseable
                            // coefficient becomes 0, not the initial 1.
                            int coeff = 1;
                            int.TryParse(p, out coeff);
                            values[bt].coeff = coeff;
                            mode++;
                            break;
                        case 2:
							long time = 0;
							long.TryParse(p, out time);
							// Merging keeps the later of the stored and incoming times, so older
							// server data cannot move a timestamp backwards.
							if(time > values[bt].time) {
                            	values[bt].time = time;
							}
							mode = 0;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the version and then each entry's type, coefficient and time, all ending in '|'.
        /// The trailing '|' is cut off, giving a string ParseCasinoData can read. With no entries
        /// the result is just the version.
        /// </summary>
        public string GetCasinoData() {
            StringBuilder sb = new StringBuilder();
            sb.Append(casinoDataVersion + "|");
            values.ForEach(x => {
                sb.AppendFormat("{0}|{1}|{2}|", (int) x.Key, x.Value.coeff, x.Value.time);
            });
            return sb.ToString(0, sb.Length - 1);
        }

        /// <summary>
        /// Converts the stored percentage back to a multiplier, e.g. 120 to 1.2. Types without an
        /// entry fall back to the current casino's ItemsCoefficient.
        /// </summary>
        public float GetPriceCoefficient(BoostType bt) {
            if (values.ContainsKey(bt)) {
                return (values[bt].coeff / 100f);
            }
            return ((float) GameManager.Instance.myCasino.ItemsCoefficient);
        }

        /// <summary>
        /// Rounds to a whole percentage, so 1.234 is stored as 123 and read back as 1.23.
        /// </summary>
        public void SetPriceCoefficient(BoostType bt, float cf) {
            int coeff = Mathf.RoundToInt(cf * 100);
            if (values.ContainsKey(bt)) {
                values[bt].coeff = coeff;
            } else {
                CasinoDataValues cdv = new CasinoDataValues { coeff = coeff };
                values.Add(bt, cdv);
            }
        }

        public long GetTime(BoostType bt) {
            if (values.ContainsKey(bt)) {
                return values[bt].time;
            }
            return 0;
        }

        /// <summary>
        /// A new entry starts with coefficient 0, which GetPriceCoefficient then returns as 0
        /// rather than the casino default.
        /// </summary>
        public void SetTime(BoostType bt, long tm) {
            if (values.ContainsKey(bt)) {
                if (tm > values[bt].time) {
                    values[bt].time = tm;
                }
            } else {
                CasinoDataValues cdv = new CasinoDataValues { time = tm };
                values.Add(bt, cdv);
            }
        }
    }


    public class Casinos
    {
        public struct Casino
        {
            public string name;
            public int id;
            public int level;

            public Casino(string nm, int cid, int lvl)
            {
                name = nm;
                id = cid;
                level = lvl;
            }
        }
        
        private Dictionary<int, Casino> casinos = new Dictionary<int, Casino>();

        public Casinos ()
        {
        }

        /// <summary>
        /// True once Load has stored a casino count; the -1 default means no list has been saved
        /// yet.
        /// </summary>
        public bool Loaded 
        {
            get 
            {
                int savedLevels = Storage.GetInt("casino_saved_levels", -1);
                return savedLevels == -1 ? false : true;
            }
        }

        /// <summary>
        /// Rebuilds the in-memory table and writes each casino's minimum level under a key built
        /// from its ID, then the count. A repeated ID throws on Add after earlier keys were already
        /// written.
        /// </summary>
        public void Load (XMLResultCasinosList rcl) 
        {
            casinos.Clear();
            foreach (var item in rcl.casinos) 
            {
                casinos.Add(item.Value.ID, new Casino(item.Value.Name, item.Value.ID, item.Value.MinLevel));
                Storage.SetInt("casino_" + item.Value.ID + "_level", item.Value.MinLevel);
            }
            Storage.SetInt("casino_saved_levels", casinos.Count);
        }


        /// <summary>
        /// Throws KeyNotFoundException for an ID that Load did not add.
        /// </summary>
        public Casino this[int index]
        {
            get {
                return casinos[index];
            }
        }

        public int GetCasinoSavedLevel (int casinoID)
        {
            return Storage.GetInt("casino_" + casinoID + "_level", 0);
        }

        /// <summary>
        /// Looks up keys by loop index i, so it matches what Load wrote only when casino IDs run
        /// from 0 to count-1. Returns the first such ID whose level equals lvl, or -1 if none
        /// matches or nothing is saved.
        /// </summary>
        public int GetCasinoByLevel (int lvl)
        {
            int savedCount = Storage.GetInt("casino_saved_levels", -1);
            if (savedCount == -1) {
                return -1;
            }
            int result = -1;
            for (int i = 0; i < savedCount; i++) {
                int level = Storage.GetInt("casino_" + i + "_level", -1);
                if (level == lvl) {
                    result = i;
                    break;
                }
            }
            return result;
        }
    }
}
