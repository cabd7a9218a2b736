/*
 * Shows a suitcase from the shop in the info window, with its price, content ranges and a shining
 * picture, and buys it with bricks. InitSuitcases fills the page from the item and from the
 * Suitcase.Info for the chosen type, then attaches Buy. The getBonus reply opens the stored
 * suitcase type, closes the window and sets boughtSuitcase, which ShopInfoWindow reads when hiding
 * ends. The same reply requests user info, and that answer re-checks the brick balance for the buy
 * button. Event subscriptions exist only between OnEnable and OnDisable, except Buy, which
 * InitSuitcases attaches.
 */
using UnityEngine;
using System.Collections.Generic;
using SolvoTix;
using Lean;
using Libs;

namespace TELRELOR
{
    public class ShopInfoSuitcasePage : MonoBehaviourGM
    {
        #region References
        [SerializeField]
        ShopInfoWindow shopInfoWindow;
        [Tooltip("Suitcase opening"), SerializeField]
        SuitcaseOpening suitcaseOpening;
        [SerializeField, Space(10), Tooltip("Button potrebny k uzavretiu okna")]
        ButtonClick closeButton;
        [Tooltip("Buy suitcases button"), SerializeField]
        tk2d.tk2dUIItem buySuitcase;
        [SerializeField, Space(10), Tooltip("Price of purchased suitcase text")]
        tk2d.tk2dTextMesh priceSuitcase;
        [SerializeField, Tooltip("Name of suitcase")]
        tk2d.tk2dTextMesh nameSuitcase;
        [SerializeField, Tooltip("Dollars in suitcase")]
        tk2d.tk2dTextMesh dollarsSuitcase;
        [SerializeField, Tooltip("Dollars in suitcase shadow of text")]
        tk2d.tk2dTextMesh dollarsSuitcaseShadow;
        [SerializeField, Tooltip("Bricks in suitcase")]
        tk2d.tk2dTextMesh bricksSuitcase;
        [Tooltip("Normal boosts in suitcase"), SerializeField]
        tk2d.tk2dTextMesh normalsInSuitcase;
        [Tooltip("Rare boosts in suitcase"), SerializeField]
        tk2d.tk2dTextMesh raresInSuitcase;
        [SerializeField, Tooltip("Legendary boosts in suitcase")]
        tk2d.tk2dTextMesh legendariesInSuitcase;
        [Tooltip("Suitcase button sprite"), SerializeField, Space(10)]
        tk2d.tk2dSlicedSprite buyButtonSuitcasesSprite;
        [SerializeField, Tooltip("Sprite of suitcase")]
        tk2d.tk2dSprite spriteSuitcase;
        [Tooltip("Sprite of suitcase cover"), SerializeField]
        tk2d.tk2dSprite spriteSuitcaseCover;

        //materials + mesh renderer
        [SerializeField, Space(10), Tooltip("Renderer of suitcase")]
        MeshRenderer rendererSuitcase;
        [Tooltip("Renderer of suitcase"), SerializeField]
        MeshRenderer rendererSuitcaseCover;
        [Tooltip("Material - reflect - (SuitcasesShopInfoReflect)"), SerializeField]
        Material reflectMaterialSuitcases;
        #endregion

        /// <summary>
        /// The last non-none type passed to InitSuitcases. OnGetBonus opens this type.
        /// </summary>
        Suitcase.Type suitcaseType;
        /// <summary>
        /// Set when a getBonus reply opened a suitcase. ShopInfoWindow.OnHideWindowEnd reads it
        /// through GetBoughtSuitcase and clears it with DisableBoughtSuitcaseCheck.
        /// </summary>
        bool boughtSuitcase = false;//Used for focus problems with UICamera

        MyCasino.CasinoItem casinoItem;

        TCPConnection tcp;

        /// <summary>
        /// Result of the last RefreshBuyButton check, which Buy reads straight after refreshing. It
        /// only changes for items of Type "bricks".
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
            Assert.IsAssigned(buySuitcase);

            Assert.IsAssigned(priceSuitcase);
            Assert.IsAssigned(nameSuitcase);
            Assert.IsAssigned(dollarsSuitcase);
            Assert.IsAssigned(dollarsSuitcaseShadow);
            Assert.IsAssigned(bricksSuitcase);
            Assert.IsAssigned(normalsInSuitcase);
            Assert.IsAssigned(raresInSuitcase);
            Assert.IsAssigned(legendariesInSuitcase);
            Assert.IsAssigned(suitcaseOpening);
            Assert.IsAssigned(buyButtonSuitcasesSprite);
            Assert.IsAssigned(spriteSuitcase);
            Assert.IsAssigned(spriteSuitcaseCover);

            Assert.IsAssigned(rendererSuitcase);
            Assert.IsAssigned(rendererSuitcaseCover);
            Assert.IsAssigned(reflectMaterialSuitcases);

            // Cached for OnEnable and OnDisable. Unity runs OnDisable before OnDestroy, so
            // clearing it in OnDestroy comes after unsubscription.
            tcp = CSingleton<TCPConnection>.Instance;
        }

        void OnEnable()
        {
            tcp.OnGetBonus += OnGetBonus;
            tcp.OnUserInfo += OnGetUserInfo;

            closeButton.UIItem.OnClick += OnClickClose;

            // casinoItem is null on the first enable, and InitEffects then does nothing.
            // InitSuitcases assigns the item before SetActive(true), so an enable caused by that
            // call starts the shine for the new suitcase.
            InitEffects(casinoItem);
        }

        void OnDisable()
        {
            tcp.OnGetBonus -= OnGetBonus;
            tcp.OnUserInfo -= OnGetUserInfo;

            closeButton.UIItem.OnClick -= OnClickClose;

            // Buy is attached in InitSuitcases, not in OnEnable, so every InitSuitcases call must
            // attach it again after this.
            buySuitcase.OnClick -= Buy;

            DisableReflectTween();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            casinoItem = null;
            tcp = null;
        }

        /// <summary>
        /// Called when shop info window appears
        /// </summary>
        /// <param name="tci"></param>
        public void InitSuitcases(MyCasino.CasinoItem tci, Suitcase.Type suitcaseType)
        {
            casinoItem = tci;
            gameObject.SetActive(true);
            // The close button is moved to this page's position on every init, since the dollar
            // page uses a different position.
            closeButton.gameObject.transform.localPosition = new Vector3(455, 220, -0.4f);

            //these values are from XML
            nameSuitcase.text = CSingleton<CTranslation>.Instance.GetText(tci.Key);
            // Reads casinoItem, which is the same object as tci assigned just above.
            priceSuitcase.text = Utils.GetNumberWithSign((int)casinoItem.Price);

            // Hard cast: a non-suitcase item throws here. ShopInfoWindow only routes
            // CasinoSuitcaseItem instances to this method.
            MyCasino.CasinoSuitcaseItem csi = (MyCasino.CasinoSuitcaseItem)tci;

            // When suitcaseType is none, the sprites, range texts and stored suitcaseType keep
            // whatever they held before.
            if (suitcaseType != Suitcase.Type.none)
            {
                this.suitcaseType = suitcaseType;
                Suitcase.Info info = gm.suitcaseInfos.GetInfo(suitcaseType);

                spriteSuitcase.SetSprite(csi.Sprite);
                // The cover sprite name is the package sprite name with "_Cover" appended. Its
                // position comes from the type's info.CoverPosition().
                spriteSuitcaseCover.SetSprite(csi.Sprite + "_Cover");
                spriteSuitcaseCover.transform.localPosition = info.CoverPosition();
                // Both dollar bounds are scaled with GetValueByLevelCoeffient and shown as "min -
                // max". The brick and boost ranges below are shown unscaled. The shadow gets
                // identical text and the same size argument.
                dollarsSuitcase.text = Utils.GetNumberWithSign(gm.GetValueByLevelCoeffient(info.DollarsMin)) + " - " + Utils.GetNumberWithSign(gm.GetValueByLevelCoeffient(info.DollarsMax));
                dollarsSuitcaseShadow.text = Utils.GetNumberWithSign(gm.GetValueByLevelCoeffient(info.DollarsMin)) + " - " + Utils.GetNumberWithSign(gm.GetValueByLevelCoeffient(info.DollarsMax));
                dollarsSuitcase.ScaleToSize(350);
                dollarsSuitcaseShadow.ScaleToSize(350);
                bricksSuitcase.text = info.BricksMin + " - " + info.BricksMax;
                normalsInSuitcase.text = info.NormalBoostsMin + " - " + info.NormalBoostsMax;
                raresInSuitcase.text = info.RareBoostsMin + " - " + info.RareBoostsMax;
                legendariesInSuitcase.text = info.LegendaryBoostsMin + " - " + info.LegendaryBoostsMax;
            }
            // Attached on every init and detached in OnDisable.
            buySuitcase.OnClick += Buy;

            // Sets the button's starting state from the current brick balance.
            RefreshBuyButton();
        }

        /// <summary>
        /// Polled by ShopInfoWindow.OnHideWindowEnd.
        /// </summary>
        public bool GetBoughtSuitcase()
        {
            return boughtSuitcase;
        }

        public void DisableBoughtSuitcaseCheck()
        {
            boughtSuitcase = false;
        }

        void Buy()
        {
            // The balance is checked again at click time because it may have changed since the
            // page opened.
            RefreshBuyButton();
            if (!enoughCurrency)
                return;

            if (casinoItem is MyCasino.CasinoSuitcaseItem)
            {
                MyCasino.CasinoSuitcaseItem csi = (MyCasino.CasinoSuitcaseItem)casinoItem;
                //this functionality was taken from ShopWindow and from Casino/Button for tcp strings!
                CSingleton<TCPConnection>.Instance.Hit("getBonus", false, "uid", gm.UserId, "bricks", (-1 * (int)csi.Price).ToString());
                CSingleton<UserActions>.Instance.LogBrickBuyAction(UserActions.BrickBuy.suitcases, (int)csi.Price, 1);
            }

            // Keeps the button off until the user-info reply refreshes it, which blocks repeat
            // clicks while the request is pending.
            WannaDeactivate();
        }

        /// <summary>
        /// Since Casino items are not QuestsBain.Puzzle yet, we are using type + currencyTypeIndexes dictionary
        /// </summary>
        void RefreshBuyButton()
        {
            // With no item assigned nothing can be bought, so the button is switched off.
            if (casinoItem == null)
            {
                WannaDeactivate();
                return;
            }
            int currencyTypeIndex;
            // Only Type "bricks" is evaluated, and other types leave enoughCurrency and the button
            // unchanged. The dictionary is created lazily and shared by all instances of this
            // class. For example, 100 bricks against Price 120 gives false and disables the
            // button.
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

        void WannaDeactivate()
        {
            // The guard swaps the sprite only when the enabled state really changes.
            if (!buySuitcase.enabled)
                return;

            buySuitcase.enabled = false;
            buyButtonSuitcasesSprite.SetSprite("Btn_D_L");
        }

        void WannaActivate()
        {
            // Same guard as in WannaDeactivate, for the opposite direction.
            if (buySuitcase.enabled)
                return;
            buySuitcase.enabled = true;
            buyButtonSuitcasesSprite.SetSprite("Btn_G_L");
        }

        public void OnClickClose()
        {
            shopInfoWindow.OnClickClose();
        }

        /// <summary>
        /// Reacts to any non-null getBonus reply received while this page is enabled, not only to
        /// one started by its own Buy.
        /// </summary>
        void OnGetBonus(XMLResultGetBonus gb)
        {
            if (gb == null)
                return;
            if (casinoItem is MyCasino.CasinoSuitcaseItem)
            {
                // Opens the stored suitcaseType, closes the window and only then sets
                // boughtSuitcase for ShopInfoWindow to pick up.
                suitcaseOpening.OpenSuitcase(suitcaseType);
                OnClickClose();
                boughtSuitcase = true;
            }

            // Requested for every item so that OnGetUserInfo re-evaluates the balance.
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

            // Re-checks the buy button against the balance that has just been updated.
            RefreshBuyButton();
        }

        #region Effects
        void InitEffects(MyCasino.CasinoItem tci)
        {
            if (tci is MyCasino.CasinoSuitcaseItem)
            {
                // Body and cover share one material, so a single tween on that material animates
                // both. The tween is keyed to rendererSuitcase's object, which DisableReflectTween
                // cancels.
                rendererSuitcase.material = reflectMaterialSuitcases;
                rendererSuitcaseCover.material = reflectMaterialSuitcases;

                LeanTween.cancel(rendererSuitcase.gameObject);
                // Cancelling first stops tweens from stacking. The value ping-pongs from 0 to 1
                // over 4 seconds with sine easing.
                LeanTween.value(rendererSuitcase.gameObject, SetReflectMaterialValue, 0, 1, 4.0f)
                    .setEase(LeanTweenType.easeInOutSine)
                    .setLoopPingPong();
            }
        }

        void SetReflectMaterialValue(float value)
        {
            reflectMaterialSuitcases.SetFloat("_Distortion", value);
        }

        void DisableReflectTween()
        {
            LeanTween.cancel(rendererSuitcase.gameObject);
            // Resets _Distortion to 0 so the serialized material is not left at a mid-animation
            // value.
            SetReflectMaterialValue(0);
        }
        #endregion
    }
}
