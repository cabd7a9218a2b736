/*
 * Shows a dollar package from the shop in the info window and lets the player buy it with bricks.
 * InitDollars stores the item, activates the page, fills the texts and hooks up the buy button,
 * and that activation starts a looping shine on the package through OnEnable. Buying sends a
 * getBonus request and turns the button off. The server reply triggers a user-info request, and
 * that reply re-checks the brick balance to decide whether the button is usable again. OnDisable
 * removes every subscription and stops the shine, so the page can be reused for the next package.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SolvoTix;
using Lean;
using Libs;
/// <summary>
/// Dollar page for ShopInfoWindow
/// </summary>
namespace TELRELOR
{
    public class ShopInfoDollarPage : MonoBehaviourGM
    {
        #region References
        [SerializeField]
        ShopInfoWindow shopInfoWindow;
        [SerializeField, Space(10), Tooltip("Button potrebny k uzavretiu okna")]
        ButtonClick closeButton;
        [Tooltip("Buy dollars button"), SerializeField]
        tk2d.tk2dUIItem buyDollars;
        [SerializeField, Space(10), Tooltip("Price of purchased dollars text")]
        tk2d.tk2dTextMesh priceDollars;
        [Tooltip("Amount of purchases dollars text"), SerializeField]
        tk2d.tk2dTextMesh amountDollars;
        [Tooltip("Amount of purchases shadow of text"), SerializeField]
        tk2d.tk2dTextMesh amountDollarsShadow;
        [Tooltip("Name of dollars package"), SerializeField]
        tk2d.tk2dTextMesh nameDollars;
        [SerializeField, Tooltip("Sprite of dollars package"), Space(10)]
        tk2d.tk2dSprite spriteDollars;
        [Tooltip("Dollars button sprite"), SerializeField]
        tk2d.tk2dSlicedSprite buyButtonDollarsSprite;

        //materials + mesh renderer
        [SerializeField, Space(10), Tooltip("Renderer of dollars package")]
        MeshRenderer rendererDollars;
        [SerializeField, Tooltip("Material - reflect - (DollarsShopInfoReflect)")]
        Material reflectMaterialDollars;
        #endregion

        /// <summary>
        /// Dollar amount after level scaling, computed once in InitDollars. Both the displayed text
        /// and the getBonus request use this value, so the request carries exactly the amount that
        /// was shown.
        /// </summary>
        long amountDollarsValue;

        TCPConnection tcp;

        MyCasino.CasinoItem casinoItem;

        /// <summary>
        /// Result of the last RefreshBuyButton check, which Buy reads straight after refreshing. It
        /// starts true and only changes for items whose Type is "bricks".
        /// </summary>
        bool enoughCurrency = true;

        /// <summary>
        /// For optimization pursposes
        /// </summary>
        static Dictionary<string, int> currencyTypeIndexes;

        void Awake()
        {
            Assert.IsAssigned(shopInfoWindow);
            Assert.IsAssigned(closeButton);
            Assert.IsAssigned(buyDollars);

            Assert.IsAssigned(priceDollars);
            Assert.IsAssigned(amountDollars);
            Assert.IsAssigned(amountDollarsShadow);
            Assert.IsAssigned(nameDollars);
            Assert.IsAssigned(spriteDollars);
            Assert.IsAssigned(buyButtonDollarsSprite);

            Assert.IsAssigned(rendererDollars);
            Assert.IsAssigned(reflectMaterialDollars);

            // Cached here because OnEnable and OnDisable subscribe through it. Unity runs
            // OnDisable before OnDestroy, so clearing it in OnDestroy comes after unsubscription.
            tcp = CSingleton<TCPConnection>.Instance;
        }

        void OnEnable()
        {
            tcp.OnGetBonus += OnGetBonus;
            tcp.OnUserInfo += OnGetUserInfo;

            closeButton.UIItem.OnClick += OnClickClose;

            // casinoItem is null on the very first enable, and InitEffects then does nothing.
            // InitDollars assigns the item before SetActive(true), so an enable caused by that
            // call starts the shine for the new package.
            InitEffects(casinoItem);
        }

        void OnDisable()
        {
            tcp.OnGetBonus -= OnGetBonus;
            tcp.OnUserInfo -= OnGetUserInfo;

            closeButton.UIItem.OnClick -= OnClickClose;

            // Buy is attached in InitDollars rather than in OnEnable, so it is detached here and
            // every InitDollars call attaches it again.
            buyDollars.OnClick -= Buy;

            DisableReflectTween();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            tcp = null;
        }

        /// <summary>
        /// Initialize dollars page
        /// </summary>
        /// <param name="tci"></param>
        public void InitDollars(MyCasino.CasinoItem tci)
        {
            casinoItem = tci;
            gameObject.SetActive(true);
            // The close button is moved to this page's position on every init, because the
            // suitcase page places its close button elsewhere.
            closeButton.gameObject.transform.localPosition = new Vector3(345, 120, -0.4f);

            //these values are from XML
            nameDollars.text = CSingleton<CTranslation>.Instance.GetText(tci.Key);
            priceDollars.text = Utils.GetNumberWithSign((int)tci.Price);

            // Hard cast: a non-dollar item throws here. ShopInfoWindow.InitShopInfoWindow only
            // routes CasinoDollarItem instances to this method.
            MyCasino.CasinoDollarItem cdi = (MyCasino.CasinoDollarItem)tci;
            // The amount is multiplied by the level coefficient and rounded to the nearest
            // integer. For example, Amount 1000 with a coefficient of 1.25 gives 1250.
            amountDollarsValue = Mathf.RoundToInt((int)cdi.Amount * gm.GetLevelCoefficient(gm.ActualLevel));

            amountDollars.text = Utils.GetNumberWithSign(amountDollarsValue);
            amountDollarsShadow.text = Utils.GetNumberWithSign(amountDollarsValue);
            // Text and shadow get the same text and the same 310 argument, so the shadow keeps
            // matching the text.
            amountDollars.ScaleToSize(310);
            amountDollarsShadow.ScaleToSize(310);
            spriteDollars.SetSprite(cdi.Sprite);
            buyDollars.OnClick += Buy;

            // Sets the button's starting state from the current brick balance.
            RefreshBuyButton();
        }

        void Buy()
        {
            // The balance is checked again at click time because it may have changed since the
            // page opened.
            RefreshBuyButton();
            if (!enoughCurrency)
                return;

            if (casinoItem is MyCasino.CasinoDollarItem)
            {
                MyCasino.CasinoDollarItem cdi = (MyCasino.CasinoDollarItem)casinoItem;
                //this functionality was taken from ShopWindow and from Casino/Button for tcp strings!
                CSingleton<TCPConnection>.Instance.Hit("getBonus", false, "uid", gm.UserId, "bricks", (-1 * (int)cdi.Price).ToString(), "dollars", amountDollarsValue.ToString());
                CSingleton<UserActions>.Instance.LogBrickBuyAction(UserActions.BrickBuy.dollars, (int)cdi.Price, (int)amountDollarsValue);
            }

            // The button stays off until OnGetUserInfo refreshes it after the server answers,
            // which blocks repeated clicks while the request is pending.
            WannaDeactivate();
        }

        /// <summary>
        /// Since Casino items are not QuestsBain.Puzzle yet, we are using type + currencyTypeIndexes dictionary
        /// </summary>
        void RefreshBuyButton()
        {
            // With no item assigned there is nothing to buy, so the button is switched off.
            if (casinoItem == null)
            {
                WannaDeactivate();
                return;
            }
            int currencyTypeIndex;
            // Only items of Type "bricks" are evaluated, and any other Type leaves enoughCurrency
            // and the button unchanged. The lookup dictionary is built lazily once and shared by
            // all instances. For example, 40 bricks against Price 50 gives false and disables the
            // button, while 50 against 50 enables it because the test is >=.
            switch ((string)casinoItem.Type)
            {
                case "bricks":
                    if (currencyTypeIndexes == null)
                        currencyTypeIndexes = new Dictionary<string, int>(1) { { "bricks", 0 }, };
                    if (currencyTypeIndexes.TryGetValue((string)casinoItem.Type, out currencyTypeIndex))
                        switch (currencyTypeIndex)
                        {
                            case 0:
                                enoughCurrency = gm.ActualBricks >= (int)casinoItem.Price;
                                if (!enoughCurrency)
                                    WannaDeactivate();
                                else
                                    WannaActivate();
                                break;
                        }
                    break;
            }
        }

        void OnGetBonus(XMLResultGetBonus gb)
        {
            if (gb == null)
                return;
            // Requests fresh user data so that OnGetUserInfo can re-evaluate the balance after the
            // purchase.
            tcp.UserInfoHit();
        }

        /// <summary>
        /// Called when we got response from TCP function
        /// </summary>
        /// <param name="ui"></param>
        void OnGetUserInfo(XMLResultUserInfo ui)
        {
            if (ui == null)
                return;

            RefreshBuyButton();
        }

        void WannaDeactivate()
        {
            // The guard makes the call idempotent: the sprite is swapped only when the enabled
            // state actually changes.
            if (!buyDollars.enabled)
                return;

            buyDollars.enabled = false;
            buyButtonDollarsSprite.SetSprite("Btn_D_L");
        }

        void WannaActivate()
        {
            // Same guard as in WannaDeactivate, for the opposite direction.
            if (buyDollars.enabled)
                return;

            buyDollars.enabled = true;
            buyButtonDollarsSprite.SetSprite("Btn_G_L");
        }

        public void OnClickClose()
        {
            shopInfoWindow.OnClickClose();
        }

        #region Effects
        void InitEffects(MyCasino.CasinoItem tci)
        {
            if (tci is MyCasino.CasinoDollarItem)
            {
                // The renderer is switched to the reflect material so the tween's _Distortion
                // changes show on the package.
                rendererDollars.material = reflectMaterialDollars;

                // Cancelling first stops repeated enables from stacking tweens on the same object.
                // The value ping-pongs from 0 to 1 over 4 seconds with sine easing.
                LeanTween.cancel(rendererDollars.gameObject);
                LeanTween.value(rendererDollars.gameObject, SetReflectMaterialValue, 0, 1, 4.0f)
                    .setEase(LeanTweenType.easeInOutSine)
                    .setLoopPingPong();
            }
        }

        void SetReflectMaterialValue(float value)
        {
            reflectMaterialDollars.SetFloat("_Distortion", value);
        }

        void DisableReflectTween()
        {
            LeanTween.cancel(rendererDollars.gameObject);
            // Resets _Distortion to 0 so the serialized material is not left at a mid-animation
            // value.
            SetReflectMaterialValue(0);
        }
        #endregion
    }
}
