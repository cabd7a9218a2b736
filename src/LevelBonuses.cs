/*
 * Loads per-level bonus lists from a "levelBonuses" XML element and answers which bonuses a level
 * grants. Each "lvl" child maps its number to the BonusInfo items it holds. Levels above the last
 * one read get a single "bricks" bonus sized by the "after" attribute. AreThereBonusesForLevel
 * also counts casino and boost unlocks from the GameManager singleton.
 */
namespace TELRELOR
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;
    using SolvoTix;
    using System.Xml.Linq;
    using CodeStage.AntiCheat.ObscuredTypes;

    public class LevelBonuses : IXmlInfo
    {
        public Dictionary<ObscuredInt, List<BonusInfo>> bonuses;

        ObscuredInt afterLevel = 60;  // За каждый уровень после этого будет дополнительный бонус
        BonusInfo afterBonusInfo;


        //--------------------
        public LevelBonuses(XElement gameNode)
        {
            bonuses = new Dictionary<ObscuredInt, List<BonusInfo>>();

            Load(gameNode); 
        }


        // --------------------
        public void Load(XElement xel)
        {
            // On a null node or a missing "levelBonuses" child, the dictionary stays empty,
            // afterLevel keeps 60 and afterBonusInfo is never set.
            if (xel == null)
            {
                return;
            }

            var levelBonusesNode = xel.Element ("levelBonuses");

            if (levelBonusesNode == null)
            {
                return;
            }

            var lvlNodes = levelBonusesNode.Elements("lvl");
            foreach (var xlvl in lvlNodes)
            {
                // A lvl without "num" is stored under level 0.
                var num = xlvl.IntAttribute ("num", 0);

                List<LevelBonuses.BonusInfo> bonusesInfo = new List<LevelBonuses.BonusInfo> ();

                var bonusNodes = xlvl.Elements("item");
                foreach (var xb in bonusNodes)
                {
                    var bonusInfo = new BonusInfo (xb);
                    bonusesInfo.Add (bonusInfo);
                }

                // Dictionary.Add throws on a repeated level number, so each "num" may appear only
                // once.
                bonuses.Add (num, bonusesInfo);


                // The threshold is the last lvl in document order, not the largest. For example,
                // with lvls 5, 10 and 7, afterLevel becomes 7.
                afterLevel = num;
            }


            // Without an "after" attribute the fallback bonus grants 0 bricks.
            var after = levelBonusesNode.IntAttribute ("after", 0);
            afterBonusInfo = new BonusInfo(after);
        }


        // --------------------
        public List<BonusInfo> GetBonusInfo(int lvl)
        {
            // An explicit entry wins over the threshold rule. A level at or below afterLevel with
            // no entry yields null.
            if (bonuses.ContainsKey (lvl))
            {
                return bonuses [lvl];
            }
            else if (lvl > afterLevel)
            {
                // Each call builds a new list, but every list shares the same afterBonusInfo
                // instance.
                List<BonusInfo> infos = new List<BonusInfo> ();
                infos.Add (afterBonusInfo);
                return infos;
            }



            return null;
        }


        // --------------------
        public bool AreThereBonusesForLevel(int lvl)
        {
            var gm = CSingleton<GameManager>.Instance;

            var count = 0;

            var casinoIndex = gm.casinos.GetCasinoByLevel(lvl);
            if (casinoIndex != -1)
            {
                count += 1;
            }

            var boostType = gm.boosts.GetUnlockedBoost(lvl);
            if (boostType != BoostType.none)
            {
                count += 1;
            }

            var bonuses = gm.levelBonuses.GetBonusInfo(lvl);
            if (bonuses != null)
            {
                count += bonuses.Count;
            }

            // хоть что нибудь всегда выдаем
            count += 1;


            // The unconditional increment leaves count at least 1, so this returns true for any
            // level that reaches this line.
            return count > 0;
        }


        //=========================================== а class BounsInfo
        public class BonusInfo : IXmlInfo
        {
            public ObscuredString   Type { get; private set; }
            public ObscuredInt      HowMany { get; private set; }
            public ObscuredInt      Value { get; private set; }


            // ---------------------
            public BonusInfo(XElement xel)
            {
                Load (xel);
            }

            /// <summary>
            /// Only Type and HowMany are set here, so Value keeps its default.
            /// </summary>
            public BonusInfo(int numBricks)
            {
                Type = "bricks";
                HowMany = numBricks;
            }


            // ---------------------
            public void Load(XElement xel)
            {
                // A missing "tp" leaves Type null.
                Type = xel.StringAttribute ("tp", null);
                HowMany = xel.IntAttribute ("hm", 0);
                Value = xel.IntAttribute ("val", 0);
            }
        }
    }
}
