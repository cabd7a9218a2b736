/*
 * Hosts the three shop info pages and shows the one that matches the clicked item's runtime type.
 * InitShopInfoWindow hands the item to the dollar, suitcase or card page, and that page's own init
 * activates it. When hiding ends, all pages are deactivated, so their OnDisable handlers
 * unsubscribe and stop their effects. If the suitcase page reports a purchase, the flag is cleared
 * and the main camera's UI raycast mask is set to the "window" layer.
 */
using UnityEngine;
using Libs;

namespace TELRELOR
{
    /// <summary>
    /// Complete window opened upon every clicked package in shop
    /// </summary>
    public class ShopInfoWindow : Window
    {
        #region Pages
        [Header("Pages for ShopInfoWindow"), SerializeField]
        ShopInfoDollarPage shopInfoDollarPage;
        [SerializeField]
        ShopInfoCardPage shopInfoCardPage;
        [SerializeField]
        ShopInfoSuitcasePage shopInfoSuitcasePage;
        #endregion

        public override void Awake()
        {
            base.Awake();
            Assert.IsAssigned(shopInfoDollarPage);
            Assert.IsAssigned(shopInfoCardPage);
            Assert.IsAssigned(shopInfoSuitcasePage);
        }

        /// <summary>
        /// Called when window clicked
        /// </summary>
        /// <param name="item"></param>
        /// <param name="suitcaseType"></param>
        public void InitShopInfoWindow(MyCasino.CasinoItem item, Suitcase.Type suitcaseType = Suitcase.Type.none)
        {
            MyCasino.CasinoItem casinoItem = item;
            // A null item is ignored, and an item of none of the three types activates no page.
            if (casinoItem == null)
                return;

            if (casinoItem is MyCasino.CasinoDollarItem)
                shopInfoDollarPage.InitDollars(casinoItem);
            if (casinoItem is MyCasino.CasinoSuitcaseItem)
                shopInfoSuitcasePage.InitSuitcases(casinoItem, suitcaseType);
            if (casinoItem is MyCasino.CasinoDailyBoostItem)
                shopInfoCardPage.InitCards(casinoItem);
        }

        #region WindowOverride
        public override void OnHideWindowEnd()
        {
            // Every page is switched off, whichever one was shown, before the base window handling
            // runs.
            DisableInfoHolders();
            base.OnHideWindowEnd();

            if (shopInfoSuitcasePage.GetBoughtSuitcase())
            {
                // The flag is cleared first, so the layer change happens once per purchase.
                shopInfoSuitcasePage.DisableBoughtSuitcaseCheck();
                SetLayerToWindow();
            }
        }
        #endregion

        public void OnClickClose()
        {
            // Both info pages call this from their close buttons and after a suitcase opens.
            HideWindow();
        }

        //Turn off everything
        void DisableInfoHolders()
        {
            shopInfoDollarPage.gameObject.SetActive(false);
            shopInfoSuitcasePage.gameObject.SetActive(false);
            shopInfoCardPage.gameObject.SetActive(false);
        }

        void SetLayerToWindow()
        {
            //HACK POUZIŤ CAMERA.MAIN
            tk2d.tk2dUICamera camera = Camera.main.GetComponent<tk2d.tk2dUICamera>();
            int layer = LayerMask.NameToLayer("window");
            //set to window, because of some focus problems...
            camera.AssignRaycastLayerMask(1 << layer);
        }
    }
}
