/*
 * Connects in-app store purchases to the game server and to analytics. Init subscribes to the
 * Soomla store events. A successful purchase goes through OnItemPurchased, which updates stats,
 * adds hot-item spins and logs analytics. It also queues the purchase token in purchases, which is
 * pending, and savedPurchases, which is stored under "prch". CorCheckPurchases sends each queued
 * token as a purInfo hit once the TCP link is up. The server's OnPurInfo reply raises
 * OnPuchaseDoneEvent and drops the token from storage, so unconfirmed tokens are loaded again and
 * resent on the next OnEnable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using SolvoTix;
using Libs;

namespace TELRELOR
{
    [CSingleton(true)]
    [Beebyte.Obfuscator.SkipRename]
    public class ShopEvents : CSingleton<ShopEvents>
    {
        private TCPConnection tcp;

        /// <summary>
        /// Static lock shared by the coroutine, the server callback and the purchase handler around
        /// both dictionaries.
        /// </summary>
        private static object _lockObj = new object();

        /// <summary>
        /// purchases maps a token to "itemId|priceText|orderId", or only to itemId when loaded from
        /// storage; savedPurchases maps a token to itemId.
        /// </summary>
        private Dictionary<string, string>
            purchases = new Dictionary<string, string>(),
            savedPurchases = new Dictionary<string, string>();

        public event Action<string, int> OnPuchaseDoneEvent;

        protected override void Init()
        {
            Soomla.Store.StoreEvents.OnMarketPurchase += OnMarketPurchase;
            Soomla.Store.StoreEvents.OnMarketRefund += OnPurchaseRefund;
            Soomla.Store.StoreEvents.OnRestoreTransactionsFinished += OnRestoreTransactionsFinished;
            Soomla.Store.StoreEvents.OnUnexpectedStoreError += OnUnexpectedErrorInStore;

            CScriptableSingleton<InAppAsset>.Instance.Init();
        }

        #region Unity methods
        private void Start()
        {
            CheckStartDate();

            StartCoroutine(CorTimeHit());
        }

        private void OnEnable()
        {
            // Subscribes to the server replies before loading saved tokens, so a reply to any
            // resend is handled.
            tcp = CSingleton<TCPConnection>.Instance;
            tcp.OnGetBonus += OnGetBonus;
            tcp.OnPurInfo += OnPurInfo;

            LoadSavedPurchases();

            StartCoroutine(CorCheckPurchases());
        }

        private void OnDisable()
        {
            tcp.OnGetBonus -= OnGetBonus;
            tcp.OnPurInfo -= OnPurInfo;
        }
        #endregion Unity methods

        public void InitShopEvents()
        {
        }

        #region TimeHit

        /// <summary>
        /// Sends one analytics event at once and then one every 60 seconds.
        /// </summary>
        IEnumerator CorTimeHit()
        {
            while (true)
            {
                Utils.GoogleAnalyticsEvent("Helpers", "TimeHit", string.Empty, 1);
                yield return new WaitForSeconds(60);
            }
        }

        IEnumerator CorCheckPurchases()
        {
            while (true)
            {
                while (!tcp.Connected()) yield return new WaitForSeconds(0.1f);

                lock (_lockObj)
                {
                    // Waits while the loading screen is visible.
                    if (!LoadingController.LoadingVisible && purchases.Count > 0)
                    {
                        GameManager gm = CSingleton<GameManager>.Instance;

                        // Loops over a copy of the keys, because removing entries from the
                        // dictionary while enumerating it directly would throw.
                        foreach (var token in purchases.Keys.ToList())
                        {
                            var infos = purchases[token].Split('|');
                            // The server takes the product id without its "bricks_pack_" prefix,
                            // and OnPurInfo adds it back.
                            string pid = infos[0].Replace("bricks_pack_", string.Empty);

                            string info = string.Empty;
                            // Entries loaded from storage hold only the itemId, so Split gives one
                            // part and info stays empty.
                            if (infos.Length >= 3)
                            {
                                info = string.Format("level: {0}\ndollars: {1}\nbricks: {2}\nprice: {3}\n\norderId: {4}\napp: {5}", gm.ActualLevel, gm.ActualDollarsOrChipsValue, gm.ActualBricks, infos[1], infos[2], CScriptableSingleton<VersionAssetMy>.Instance.GetFullVersion());
                            }

                            tcp.Hit(
                                "purInfo", false,
                                "uid", gm.UserId,
                                "productId", pid,
                                "token", token,
                                "info", info
                            );

                            // Dropped from the pending queue as soon as it is sent; savedPurchases
                            // keeps it until the server confirms it.
                            purchases.Remove(token);

                            yield return new WaitForFixedUpdate();
                        }

                        gm = null;
                    }

                    yield return new WaitForFixedUpdate();
                }
            }
        }
        #endregion TimeHit

        /// <summary>
        /// Returns "itemId; price" when the store knows the item, and the bare itemId otherwise.
        /// </summary>
        private string GetPurchaseId(string itemId)
        {
            string purchaseId = itemId;
            StoreItemInfo item = CSingleton<Store>.Instance.GetItemByID(itemId);
            if (item != null)
            {
                purchaseId += "; " + item.price;
                item = null;
            }

            return purchaseId;
        }

        private void StartPurchase(string itemId)
        {
        }

        private void DonePurchase(string itemId, int add)
        {
        }

        /// <summary>
        /// Success is reported later through OnMarketPurchase; an exception from the store call is
        /// only logged.
        /// </summary>
        public void BuyItem(string itemId)
        {
            StartPurchase(itemId);

            try
            {
                Soomla.Store.StoreInventory.BuyItem(itemId);
            }
            catch (System.Exception ex)
            {
                DebugUtils.LogError("exception in BuyItem: " + ex.Message);
            }
        }

        private void OnGetBonus(XMLResultGetBonus gb)
        {
            if (gb == null)
            {
                return;
            }
        }

        /// <summary>
        /// Replies that are null or have no token are ignored.
        /// </summary>
        private void OnPurInfo(XMLResultPurInfo pi)
        {
            if (pi == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(pi.token))
            {
                return;
            }

            lock (_lockObj)
            {
                if (purchases != null)
                {
                    if (OnPuchaseDoneEvent != null)
                    {
                        OnPuchaseDoneEvent("bricks_pack_" + pi.productId, pi.status);
                    }

                    // Removing and saving means this token will not be resent after a restart.
                    if (savedPurchases.ContainsKey(pi.token))
                    {
                        savedPurchases.Remove(pi.token);
                        SavePurchases();
                    }
                }
            }
        }

        #region Save&Load

        /// <summary>
        /// The stored string holds token and itemId on alternating lines, read in pairs. An odd
        /// line count throws at i+1, and a token already in either dictionary makes Add throw.
        /// </summary>
        private void LoadSavedPurchases()
        {
            savedPurchases.Clear();

            string purchasesStr = Storage.GetString("prch", string.Empty);

            if (!string.IsNullOrEmpty(purchasesStr))
            {
                lock (_lockObj)
                {
                    // This local shadows the field, which is why the field is written as
                    // this.purchases.
                    string[] purchases = purchasesStr.Split('\n');

                    for (int i = 0; i < purchases.Length; i += 2)
                    {
                        savedPurchases.Add(purchases[i], purchases[i + 1]);
                        this.purchases.Add(purchases[i], purchases[i + 1]);
                    }

                    purchases = null;
                }
            }
        }

        private void ClearSavedPurchases()
        {
            savedPurchases.Clear();
            SavePurchases();
        }

        /// <summary>
        /// Writes each entry as key, newline, value, newline, so two entries give
        /// "tokA\nitemA\ntokB\nitemB" after the trim. An empty dictionary stores an empty string,
        /// which the loader skips. Keys and values must not contain newlines.
        /// </summary>
        private void SavePurchases()
        {
            StringBuilder sbPurchase = new StringBuilder();

            foreach (KeyValuePair<string, string> savedPurchase in savedPurchases)
            {
                sbPurchase.Append(savedPurchase.Key).Append("\n").Append(savedPurchase.Value).Append("\n");
            }

            string saveStr = sbPurchase.ToString();
            saveStr = saveStr.TrimEnd('\n');

            Storage.SetString("prch", saveStr);

            sbPurchase = null;
        }
        #endregion Save&Load

        #region Soomla
        public void OnItemPurchased(string itemId, Dictionary<string, string> extras)
        {
            GameManager gm = CSingleton<GameManager>.Instance;
            Store store = CSingleton<Store>.Instance;
            StoreItemInfo item = store.GetItemByID(itemId);
            string orderId = string.Empty, token = string.Empty;

            if (extras != null)
            {
                if (extras.ContainsKey("orderId"))
                {
                    orderId = extras["orderId"];
                }
                if (extras.ContainsKey("token"))
                {
                    token = extras["token"];
                }
            }

            // item must not be null here, because the store lookup result is used with no check.
            int bricksValue = item.Total(1f);

            gm.globalStats.CREDITS_BUY_MONEY += item.price;
            gm.globalStats.CREDITS_BUY_MONEY_NORMAL += item.price;

            DonePurchase(itemId, bricksValue);

            // Hot items also add suitcase spins, and they report the bricks above the base amount
            // to the server with the new spin total.
            if (item is StoreHotItemInfo)
            {
                gm.ActualSuitcaseSpins += store.hotItem.GetSpins();

                int bonus = item.GetValue() - item.GetBricks(1f);
                tcp.Hit("getBonus", false,
                    "uid", gm.UserId,
                    "bricks", bonus.ToString(),
                    "sBonus", gm.ActualSuitcaseSpins.ToString());
            }

            // Rounds to whole cents, so 4.99 gives 499.
            int cents = Mathf.RoundToInt(item.price * 100);

            Windows win = Utils.GetComponentByObjectTag<Windows>("windows");
            string loc = win.GetSceneMode();
            win = null;

            gm.GameAnalyticsDNA(
                "userTransaction",
                "productID", itemId,
                "boughtVirtualCurrency", bricksValue,
                "realCurrencyAmount", cents,
                "UILocation", loc
                );
            GoogleAnalyticsV3.instance.LogTransaction(orderId, "InApp", item.price, 0, 0);

            ItemHitBuilder itemHit = new ItemHitBuilder()
                .SetTransactionID(orderId)
                .SetName(itemId)
                .SetSKU(itemId)
                .SetPrice(item.price)
                .SetQuantity(1);
            GoogleAnalyticsV3.instance.LogItem(itemHit);

            Utils.GoogleAnalyticsEvent("BuyItem", itemId, string.Empty, Mathf.RoundToInt(item.price));

            // Only purchases with a token are queued, and each token only once; it is saved at
            // once so it survives a restart before the server confirms it.
            if (!string.IsNullOrEmpty(token))
            {
                lock (_lockObj)
                {
                    if (!purchases.ContainsKey(token))
                    {
                        string pur = string.Format("{0}|{1}|{2}", itemId, item.priceText, orderId);

                        purchases.Add(token, pur);

                        savedPurchases.Add(token, itemId);
                        SavePurchases();
                    }
                }
            }

            item = null;
            gm = null;
            store = null;
        }

        /// <summary>
        /// when purchases is successfull
        /// </summary>
        public void OnMarketPurchase(Soomla.Store.PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extras)
        {
            if (CScriptableSingleton<ConfigDebug>.Instance.debugMode)
            {
                Debug.Log("#### OnPurchase " + pvi.ItemId);
            }
            // Forwards the item id and the store extras, where OnItemPurchased looks for orderId
            // and token.
            OnItemPurchased(pvi.ItemId, extras);
        }
        /// <summary>
        /// when purchases is refunded
        /// </summary>
        public void OnPurchaseRefund(Soomla.Store.PurchasableVirtualItem pvi)
        {
            if (CScriptableSingleton<ConfigDebug>.Instance.debugMode)
            {
                Debug.Log("#### OnPurchaseRefund " + pvi.ItemId);
            }
        }
        /// <summary>
        /// when get information about successfull transactions
        /// </summary>
        public void OnRestoreTransactionsFinished(bool finished)
        {
            if (CScriptableSingleton<ConfigDebug>.Instance.debugMode)
            {
                Debug.Log("#### OnPurchaseRefund " + finished);
            }
        }

        public void OnUnexpectedErrorInStore(int error)
        {
            if (CScriptableSingleton<ConfigDebug>.Instance.debugMode)
            {
                Debug.Log("#### OnUnexpectedErrorInStore " + error);
            }
        }

        #endregion Soomla

        #region Other Methods

        /// <summary>
        /// On level 1 with no start date, today's date is stored as yyyyMMdd and saved. Any stored
        /// date is then sent as custom dimension 1.
        /// </summary>
        private void CheckStartDate()
        {
            GameManager gm = CSingleton<GameManager>.Instance;

            if (gm.ActualLevel == 1 && string.IsNullOrEmpty(gm.StartDate))
            {
                string startDate = System.DateTime.Now.ToString("yyyyMMdd");
                gm.StartDate = startDate;
                Storage.Save();
            }

            if (!string.IsNullOrEmpty(gm.StartDate))
            {
                var hit = new EventHitBuilder()
                    .SetEventCategory("Category_Analytics")
                    .SetEventAction("Action_StartDate")
                    .SetCustomDimension(1, gm.StartDate);
                GoogleAnalyticsV3.instance.LogEvent(hit);
            }

            gm = null;
        }

        /// <summary>
        /// Runs the start date check again each time the app resumes.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                CheckStartDate();
            }
        }

        public static void ClearEvents()
        {
        }

        /// <summary>
        /// Clears subscribers and references after the base singleton teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            ClearEvents();

            OnPuchaseDoneEvent = null;

            purchases = null;

            tcp = null;
        }
        #endregion Other methods
    }
}
