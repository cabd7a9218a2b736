/*
 * Binds the three suitcase shop items to casino suitcase entries in reverse order and gives them
 * access to the shop windows. Awake and every OnEnable call SetItemIndexAndInit, so each item
 * reloads its entry and restarts its shine whenever the page is shown.
 */
using UnityEngine;
using Libs;

namespace TELRELOR
{
    public class SuitcasePage : MonoBehaviour
    {
        #region References

        [Space(10), SerializeField, Tooltip("Reference to ShopWindow")]
        ShopWindow shopWindow;
        [Space(10), SerializeField, Tooltip("Reference to Windows")]
        Windows windows;

        [Space(10), SerializeField, Tooltip("SuitcaseShopItem 1")]
        SuitcaseShopItem suitcaseItem1;
        [SerializeField, Tooltip("SuitcaseShopItem 1")]
        SuitcaseShopItem suitcaseItem2;
        [SerializeField, Tooltip("SuitcaseShopItem 1")]
        SuitcaseShopItem suitcaseItem3;

        #endregion

        // Use this for initialization
        void Awake()
        {
            Assert.IsAssigned(shopWindow);
            Assert.IsAssigned(windows);

            Assert.IsAssigned (suitcaseItem1);
            Assert.IsAssigned (suitcaseItem2);
            Assert.IsAssigned (suitcaseItem3);

            // Indexes run backwards: item 1 gets entry 2 and item 3 gets entry 0.
            suitcaseItem1.SetItemIndexAndInit (2);
            suitcaseItem2.SetItemIndexAndInit (1);
            suitcaseItem3.SetItemIndexAndInit (0);
        }

        void OnEnable()
        {
            // Repeated on every enable because the items stop their shine in their own OnDisable.
            suitcaseItem1.SetItemIndexAndInit (2);
            suitcaseItem2.SetItemIndexAndInit (1);
            suitcaseItem3.SetItemIndexAndInit (0);
        }

        public ShopWindow GetShopWindow()
        {
            return shopWindow;
        }

        public Windows GetWindows()
        {
            // SuitcaseShopItem uses this to open the info popup.
            return windows;
        }
    }
}
