using System.Collections.Generic;
using UnityEngine;
using Libs;

namespace TELRELOR
{
    /// <summary>
    /// Shop page of the day's boost cards: one CardShopItem for each daily offer the server sent,
    /// in the order it sent them; cards without an offer are hidden.
    /// </summary>
    public class CardsPage : MonoBehaviourGM
    {
        [Space(10), SerializeField, Tooltip("Reference to Windows")]
        Windows windows;

        [Space(10), SerializeField, Tooltip("Cards of the daily offers")]
        List<CardShopItem> cards = new List<CardShopItem>();

        void Awake()
        {
            Assert.IsAssigned(windows);
        }

        void OnEnable()
        {
            int i = 0;
            foreach (KeyValuePair<int, int> offer in gm.boosts.dailyBoosts)
            {
                if (i >= cards.Count || i >= gm.myCasino.dailyBoostItems.Count)
                {
                    break;
                }
                cards[i].SetBoostTypeAndInit((BoostType)offer.Key, i, offer.Value);
                i++;
            }

            for (; i < cards.Count; i++)
            {
                cards[i].gameObject.Deactivate();
            }
        }

        public Windows GetWindows()
        {
            return windows;
        }
    }
}
