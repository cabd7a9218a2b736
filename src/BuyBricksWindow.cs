using System;
using UnityEngine;
using SolvoTix;
using tk2d;

namespace TELRELOR
{
    /// <summary>
    /// The window of brick packs for real money (each a BuyBricksItem). While a hot deal runs and
    /// has not been bought, the HotDealMenu is offered first; hiding it shows the normal menu.
    /// </summary>
    public class BuyBricksWindow : Window
    {
        [Space(10)]
        public GameObject normalMenu;
        public HotDealMenu hotDealMenu;
        public tk2dUIItem closeButton;

        private Store store;
        private ShopEvents shopEvents;

        public override void Awake()
        {
            base.Awake();

            Libs.Assert.IsAssigned(normalMenu);
            Libs.Assert.IsAssigned(hotDealMenu);
            Libs.Assert.IsAssigned(closeButton);

            store = CSingleton<Store>.Instance;
            shopEvents = CSingleton<ShopEvents>.Instance;
        }

        public override void OnEnable()
        {
            base.OnEnable();

            closeButton.OnClick += HideWindow;

            if (HotDealRunning())
            {
                normalMenu.Deactivate();
                hotDealMenu.transform.localScale = Vector3.one;
                hotDealMenu.gameObject.Activate();
                shopEvents.OnPuchaseDoneEvent += hotDealMenu.OnPuchaseDoneEvent;
            }
            else
            {
                hotDealMenu.gameObject.Deactivate();
                ShowNormalMenu();
            }
        }

        public override void OnDisable()
        {
            base.OnDisable();

            closeButton.OnClick -= HideWindow;
            shopEvents.OnPuchaseDoneEvent -= hotDealMenu.OnPuchaseDoneEvent;
        }

        /// <summary>
        /// A bought deal moves NextHotDealTime past the one set when the deal started.
        /// </summary>
        private bool HotDealRunning()
        {
            DateTime start = gm.StartHotDealTime;
            return Utils.Now() < start.AddMinutes(store.HotTime) && gm.NextHotDealTime <= start.AddHours(store.HotLimit);
        }

        public override void OnShowWindowEnd()
        {
            base.OnShowWindowEnd();

            if (hotDealMenu.gameObject.activeSelf)
            {
                hotDealMenu.OnShowWindowEnd();
            }
        }

        public void ShowNormalMenu()
        {
            shopEvents.OnPuchaseDoneEvent -= hotDealMenu.OnPuchaseDoneEvent;
            normalMenu.Activate();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            store = null;
            shopEvents = null;
        }
    }
}
