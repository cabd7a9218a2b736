/*
 * Shows one boost card offer and lets the player buy it with bricks. InitCards fills in the name,
 * price and sprite, finds the boost whose sprite matches the item's, and hooks up the buy button.
 * RefreshBuyButton enables that button only when the bricks cover the price and the boost is still
 * among gm.boosts.dailyBoosts. Buy activates the boost locally and sends getBonus. The getBonus
 * reply triggers a userInfo request, and that reply refreshes the button again. Server events and
 * the close button are wired between OnEnable and OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;
using SolvoTix;
using Libs;

namespace TELRELOR
{
    /// <summary>
    /// Card page for ShopInfoWindow: one of the day's boost cards, bought for bricks. The card is
    /// activated and gets one more card of progress, sent with the bricks through getBonus.
    /// </summary>
    public class ShopInfoCardPage : MonoBehaviourGM
    {
        #region References
        [SerializeField]
        ShopInfoWindow shopInfoWindow;
        [SerializeField, Space(10), Tooltip("Button to close the window")]
        ButtonClick closeButton;
        [Tooltip("Buy card button"), SerializeField]
        tk2d.tk2dUIItem buyCard;
        [SerializeField, Space(10), Tooltip("Price of the card text")]
        tk2d.tk2dTextMesh priceCard;
        [Tooltip("Name of the card"), SerializeField]
        tk2d.tk2dTextMesh nameCard;
        [SerializeField, Tooltip("Sprite of the boost"), Space(10)]
        tk2d.tk2dSprite spriteCard;
        [Tooltip("Card button sprite"), SerializeField]
        tk2d.tk2dSlicedSprite buyButtonCardSprite;
        #endregion

        TCPConnection tcp;

        MyCasino.CasinoItem casinoItem;

        BoostType boostType;

        /// <summary>
        /// Set only by RefreshBuyButton; it covers both the brick check and the daily-offer check.
        /// </summary>
        bool enoughCurrency = true;

        void Awake()
        {
            Assert.IsAssigned(shopInfoWindow);
            Assert.IsAssigned(closeButton);
            Assert.IsAssigned(buyCard);
            Assert.IsAssigned(priceCard);
            Assert.IsAssigned(nameCard);
            Assert.IsAssigned(spriteCard);
            Assert.IsAssigned(buyButtonCardSprite);

            // Fetched in Awake because OnEnable, which runs after it, subscribes to this
            // connection.
            tcp = CSingleton<TCPConnection>.Instance;
        }

        void OnEnable()
        {
            tcp.OnGetBonus += OnGetBonus;
            tcp.OnUserInfo += OnGetUserInfo;

            closeButton.UIItem.OnClick += OnClickClose;
        }

        void OnDisable()
        {
            tcp.OnGetBonus -= OnGetBonus;
            tcp.OnUserInfo -= OnGetUserInfo;

            closeButton.UIItem.OnClick -= OnClickClose;

            // InitCards adds this handler rather than OnEnable, but it is removed here together
            // with the rest.
            buyCard.OnClick -= Buy;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            casinoItem = null;
            tcp = null;
        }

        /// <summary>
        /// The item is a daily boost slot that CardShopItem has filled with its boost.
        /// </summary>
        public void InitCards(MyCasino.CasinoItem tci)
        {
            casinoItem = tci;
            gameObject.SetActive(true);

            nameCard.text = CSingleton<CTranslation>.Instance.GetText(tci.Key).ToUpper();
            nameCard.ScaleToSize(310);
            // The price is shown and charged as an int, so any fraction of Price is dropped.
            priceCard.text = Utils.GetNumberWithSign((int)tci.Price);
            spriteCard.SetSprite("L_" + tci.Sprite);

            // The type is found by sprite name; if no boost shares the sprite, it stays none and
            // Buy does nothing.
            boostType = BoostType.none;
            foreach (KeyValuePair<BoostType, Boost> item in gm.boosts.items)
            {
                if (item.Value.Sprite == tci.Sprite)
                {
                    boostType = item.Key;
                    break;
                }
            }

            buyCard.OnClick += Buy;

            RefreshBuyButton();
        }

        void Buy()
        {
            // The checks are rerun at click time, so a click on a button that is out of date is
            // rejected.
            RefreshBuyButton();
            if (!enoughCurrency || boostType == BoostType.none)
                return;

            Boost boost = gm.boosts.items[boostType];
            boost.Activate();
            // Progress is raised before GetBoostsValues is read, so the values sent include the
            // new card.
            boost.ActualLevelProgress += 1;

            // Bricks are sent as the negative price; e.g. a Price of 150 is sent as "-150".
            tcp.Hit("getBonus", false, "uid", gm.UserId, "bricks", (-1 * (int)casinoItem.Price).ToString(), "boosts2", gm.boosts.GetBoostsValues());
            CSingleton<UserActions>.Instance.LogBrickBuyAction(UserActions.BrickBuy.items, (int)casinoItem.Price, (int)boostType);

            // The button stays off until a userInfo reply runs RefreshBuyButton again.
            WannaDeactivate();
        }

        void RefreshBuyButton()
        {
            if (casinoItem == null)
            {
                WannaDeactivate();
                return;
            }

            // A card bought today has left the day's offers that userInfo brings, so it stays refused.
            enoughCurrency = gm.ActualBricks >= (int)casinoItem.Price && gm.boosts.dailyBoosts.ContainsKey((int)boostType);
            if (!enoughCurrency)
                WannaDeactivate();
            else
                WannaActivate();
        }

        void OnGetBonus(XMLResultGetBonus gb)
        {
            if (gb == null)
                return;
            // A getBonus reply is answered by requesting user info; OnGetUserInfo then rechecks
            // bricks and offers.
            tcp.UserInfoHit();
        }

        void OnGetUserInfo(XMLResultUserInfo ui)
        {
            if (ui == null)
                return;

            RefreshBuyButton();
        }

        void WannaDeactivate()
        {
            // The enabled flag also records the button state, so the sprite is set only when the
            // state really changes.
            if (!buyCard.enabled)
                return;

            buyCard.enabled = false;
            buyButtonCardSprite.SetSprite("Btn_D_L");
        }

        void WannaActivate()
        {
            if (buyCard.enabled)
                return;

            buyCard.enabled = true;
            buyButtonCardSprite.SetSprite("Btn_G_L");
        }

        public void OnClickClose()
        {
            shopInfoWindow.OnClickClose();
        }
    }
}
