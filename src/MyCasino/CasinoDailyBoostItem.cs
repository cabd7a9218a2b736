using System.Xml.Linq;
using TELRELOR;
using CodeStage.AntiCheat.ObscuredTypes;

namespace MyCasino
{
    /// <summary>
    /// A slot for one of the day's boost cards. The card of the day and its price come from the
    /// server, so the shop fills the slot when it shows it.
    /// </summary>
    public class CasinoDailyBoostItem : CasinoItem
    {
        private string key2;
        private int boostType;

        public CasinoDailyBoostItem(XElement xel) : base(xel)
        {
        }

        public void SetKey(string key)
        {
            Key = key;
        }

        public void SetKey2(string key)
        {
            key2 = key;
        }

        public void SetPrice(ObscuredInt price)
        {
            Price = price;
        }

        public void SetSprite(string sprite)
        {
            Sprite = sprite;
        }

        public void SetBoostType(int type)
        {
            boostType = type;
        }
    }
}
