/*
 * Holds per-item settings for a bonus game with buckets, trees and stones: a zero count and a bet
 * coefficient for each, read from XML attributes in Load. Zero counts are returned as read. Each
 * coefficient is multiplied by the game manager's bonus win coefficient and rounded on every read,
 * so it follows any change to that coefficient. NumZeros and BetCoefficient pick the value by item
 * type.
 */
using UnityEngine;
using System.Xml.Linq;
using SolvoTix;

namespace TELRELOR
{
    public class BonusGameStoneInfo : BonusGameInfo
    {        
        /// <summary>
        /// Raw coefficients as read from XML; they stay 1 until Load runs and are exposed only in
        /// scaled form.
        /// </summary>
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt bbc = 1;
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt tbc = 1;
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt sbc = 1;
        public BonusGameStoneInfo(XElement node):base (node)
        {
        }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt bucketZeros
        {
            get;
            private set;
        }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt bucketBetCoeff
        {
            get
            {
                // A raw 5 with a win coefficient of 1.25 returns round(6.25) = 6.
                return Mathf.RoundToInt(bbc * CSingleton<GameManager>.Instance.GetBonusGameWinCoefficient());
            }
        }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt treeZeros
        {
            get;
            private set;
        }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt treeBetCoeff
        {
            get
            {
                return Mathf.RoundToInt(tbc * CSingleton<GameManager>.Instance.GetBonusGameWinCoefficient());
            }
        }
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt stoneZeros
        {
            get;
            private set;
        }

        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt stoneBetCoeff
        {
            get
            {
                return Mathf.RoundToInt(sbc * CSingleton<GameManager>.Instance.GetBonusGameWinCoefficient());
            }
        }

        public override void Load(XElement node)
        {
            base.Load(node);
            bucketZeros = Exts.IntAttribute(node, "bucketsNumZeros", 0);
            // Missing attributes fall back to 0, 1 and 2 zeros for buckets, trees and stones, and
            // to a coefficient of 5 for each.
            bbc = Exts.IntAttribute(node, "bucketsBetCoeff", 5);

            treeZeros = Exts.IntAttribute(node, "treesNumZeros", 1);
            tbc = Exts.IntAttribute(node, "treesBetCoeff", 5);

            stoneZeros = Exts.IntAttribute(node, "stonesNumZeros", 2);
            sbc = Exts.IntAttribute(node, "stonesBetCoeff", 5);
        }

        public int NumZeros(StoneAgeItemType tp)
        {
            int result = 0;
            // Any type outside these three cases returns 0.
            switch (tp)
            {
                case StoneAgeItemType.stone:
                    result = stoneZeros;
                    break;
                case StoneAgeItemType.tree:
                    result = treeZeros;
                    break;
                case StoneAgeItemType.bucket:
                    result = bucketZeros;
                    break;
            }
            return result;
        }


        public int BetCoefficient(StoneAgeItemType tp)
        {
            // As in NumZeros, any type other than stone, tree or bucket gives 0.
            int result = 0;
            switch (tp)
            {
                case StoneAgeItemType.stone:
                    result = stoneBetCoeff;
                    break;
                case StoneAgeItemType.tree:
                    result = treeBetCoeff;
                    break;
                case StoneAgeItemType.bucket:
                    result = bucketBetCoeff;
                    break;
            }
            return result;
        }
    }
}
