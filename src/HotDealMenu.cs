/*
 * Hot deal panel placed over the buy-bricks window. On enable it fills in the bricks, price and
 * spins from Store.hotItem and starts a countdown, once per second, to StartHotDealTime plus
 * HotTime minutes; its buttons stay off until OnShowWindowEnd. Buying goes through
 * ShopEvents.BuyItem, and when a completed purchase of the hot item is reported to
 * OnPuchaseDoneEvent, NextHotDealTime is moved HotLimit hours ahead and the panel hides. Hide
 * shrinks the panel to zero, then restores the normal menu and deactivates the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

using SolvoTix;

namespace TELRELOR
{
    public partial class HotDealMenu : MonoBehaviourGM
    {
        [Space(10f)]
        public BuyBricksWindow buyBricksWindow;

        [Space(10f)]
        public tk2dTextMesh timerText;
        public tk2dTextMesh bricksText;
        public tk2dTextMesh spinsText;

        [Space(10f)]
        public tk2dUIItem closeButton;
        public tk2dUIItem buyButton;

        private Store store;

        void Awake()
        {
            Libs.Assert.IsAssigned(buyBricksWindow);
            Libs.Assert.IsAssigned(timerText);
            Libs.Assert.IsAssigned(bricksText);
            Libs.Assert.IsAssigned(spinsText);
            Libs.Assert.IsAssigned(closeButton);
            Libs.Assert.IsAssigned(buyButton);
            
            // Cached in Awake, which runs before OnEnable reads the hot item.
            store = CSingleton<Store>.Instance;
        }

        void OnEnable()
        {
            buyButton.OnClick += Buy;
            closeButton.OnClick += Hide;

            // The buttons stay off while the panel shows and come back only when OnShowWindowEnd
            // is called.
            EnableButtons(false);

            int bricks = store.hotItem.GetValue();
            bricksText.text = CTranslation.Instance.GetText("BuyMenu.HotDealOffer", new object[] { Utils.GetNumber(bricks), store.hotItem.priceText });
            bricksText.ScaleToSize(420f);

            spinsText.text = Utils.GetNumber(store.hotItem.GetSpins()) + "x";
            
            StartCoroutine(RefreshHotDealTime());
        }

        /// <summary>
        /// Only handlers are removed here; the countdown coroutine ends because deactivating the
        /// object stops its coroutines.
        /// </summary>
        private void OnDisable()
        {
            buyButton.OnClick -= Buy;
            closeButton.OnClick -= Hide;
        }

        private void EnableButtons(bool en)
        {
            buyButton.enabled = en;
            closeButton.enabled = en;
        }

        public void OnShowWindowEnd()
        {
            EnableButtons(true);
        }

        public void OnPuchaseDoneEvent(string itemId, int status)
        {
            // Events for other items, or with any status but DONE, are ignored; the id is compared
            // as an ObscuredString.
            if ((ObscuredString) itemId != store.hotItem.itemId || (StoreItemValues)status != StoreItemValues.DONE)
            {
                return;
            }
            
            // With a HotLimit of 24, the next deal time is set one day from now.
            gm.NextHotDealTime = Utils.Now().AddHours(store.HotLimit);
            Hide();
        }

        private IEnumerator RefreshHotDealTime()
        {
            while (true)
            {
                DateTime now = Utils.Now();
                DateTime start = gm.StartHotDealTime;
                DateTime end = start.AddMinutes(store.HotTime);

                var ts = end.Subtract(now);
                // Only minutes and seconds are shown, so 4 min 7 s appears as "04:07".
                timerText.text = string.Format("{0,2:00}:{1,2:00}", ts.Minutes, ts.Seconds);

                // The text is written before the check, so the last value stays on screen when the
                // loop ends.
                if (ts.TotalSeconds <= 0)
                {
                    break;
                }

                yield return new WaitForSeconds(1f);
            }
        }

        private void MenuHidden()
        {
            buyBricksWindow.ShowNormalMenu();
            // Runs when the shrink tween completes.
            gameObject.Deactivate();
        }

        private void Buy()
        {
            if (CScriptableSingleton<ConfigDebug>.Instance.debugMode)
            {
                Debug.Log("#### HOT deal wanna buy: " + (string) store.hotItem.itemId);
            }
            
            CSingleton<ShopEvents>.Instance.BuyItem((string) store.hotItem.itemId);
        }
        
        private void OnBuyItemDone()
        {
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            store = null;
        }

        public void Hide()
        {
            EnableButtons(false);
            StopAllCoroutines();

            // Shrinks away, then MenuHidden brings back the normal menu.
            LeanTween.scale(gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInQuad).setOnComplete(MenuHidden);
        }
    }
}
