/*
 * A shop tile for one dollar package: each enable reads the package at xmlIndex from myCasino's
 * dollar entries and fills amount, price and sprite, and the info button opens the shop info
 * pop-up for that same package. Handlers are attached only while enabled.
 */
using UnityEngine;

namespace TELRELOR
{
    public class DollarShopItem : MonoBehaviourGM
    {
        #region References
        [SerializeField, Tooltip("Reference to info button"), Space(10)]
        tk2d.tk2dUIItem infoButton;
        [SerializeField, Tooltip("Reference to Windows")]
        Windows windows;
        [SerializeField, Tooltip("Amount of dollars text")]
        tk2d.tk2dTextMesh amountDollars;
        [SerializeField, Tooltip("Price of dollars text")]
        tk2d.tk2dTextMesh priceDollars;
        [SerializeField, Tooltip("Sprite of dollars package")]
        tk2d.tk2dSprite spriteDollars;

        /// <summary>
        /// Set by SetItemValues on enable, so the info pop-up always gets the package last shown.
        /// </summary>
        MyCasino.CasinoItem casinoItem;
        /// <summary>
        /// Index of the package in myCasino's dollars entries
        /// </summary>
        [SerializeField]
        int xmlIndex;
        #endregion

        void Awake()
        {
            Libs.Assert.IsAssigned(infoButton);
            Libs.Assert.IsAssigned(windows);
            Libs.Assert.IsAssigned(amountDollars);
            Libs.Assert.IsAssigned(priceDollars);
            Libs.Assert.IsAssigned(spriteDollars);
        }

        void OnEnable()
        {
            infoButton.OnClick += ShowDollarsInfo;
            // Values are read on every enable, so a level change between openings shows in the
            // amount.
            SetItemValues(xmlIndex);
        }

        void OnDisable()
        {
            infoButton.OnClick -= ShowDollarsInfo;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            casinoItem = null;
        }

        /// <summary>
        /// The amount is shown scaled by the player's level, as the info page sells it.
        /// </summary>
        void SetItemValues(int index)
        {
            casinoItem = gm.myCasino.dollarItems[index];
            // Every dollarItems entry must be a CasinoDollarItem; another kind makes this cast
            // throw InvalidCastException.
            MyCasino.CasinoDollarItem cdi = (MyCasino.CasinoDollarItem)casinoItem;
            // An amount of 2000 at level coefficient 1.2 shows as 2400; the price below is shown
            // as stored, without scaling.
            amountDollars.text = Utils.GetNumberWithSign(gm.GetValueByLevelCoeffient((int)cdi.Amount));
            priceDollars.text = Utils.GetNumberWithSign((int)cdi.Price);
            spriteDollars.SetSprite(cdi.Sprite);
        }

        void ShowDollarsInfo()
        {
            windows.ShowPopUpShopInfo(casinoItem);
        }
    }
}
