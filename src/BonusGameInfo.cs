using System.Xml.Linq;
using SolvoTix;
using CodeStage.AntiCheat.ObscuredTypes;

namespace TELRELOR
{
    /// <summary>
    /// Settings of one bonus game, read from its element in the bonusGames file. The bet
    /// coefficients are scaled by the bonus-game win coefficient on every read.
    /// </summary>
    public class BonusGameInfo : IXmlInfo
    {
        private ObscuredFloat bc = 1f;
        private ObscuredFloat bcMax = 1f;

        public BonusGameInfo(XElement node)
        {
            Load(node);
        }

        public ObscuredInt numCoeffs { get; private set; }
        public ObscuredInt numberOfAttempts { get; private set; }
        public ObscuredInt hearts { get; private set; }

        public ObscuredFloat betCoefficient
        {
            get
            {
                return bc * CSingleton<GameManager>.Instance.GetBonusGameWinCoefficient();
            }
        }

        public ObscuredFloat betCoefficientMax
        {
            get
            {
                return bcMax * CSingleton<GameManager>.Instance.GetBonusGameWinCoefficient();
            }
        }

        public virtual void Load(XElement node)
        {
            numCoeffs = node.IntAttribute("numCoeffs", 0);
            numberOfAttempts = node.IntAttribute("numberOfAttempts", 1);
            hearts = node.IntAttribute("hearts", 0);
            bc = node.FloatAttribute("betCoefficient", 1f);
            // Without a max the game's range is a single value.
            bcMax = node.FloatAttribute("betCoefficientMax", (float)bc);
        }
    }
}
