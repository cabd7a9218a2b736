/*
 * Registers the in-app products listed in this asset with the Soomla store. Init turns each
 * product id into a single-use good, wraps the goods with the configured version in
 * SoomlaStoreAssets, and initializes SoomlaStore, so it must run before any store call. An empty
 * list registers no goods.
 */
using SolvoTix;
using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;
using Beebyte.Obfuscator;

namespace TELRELOR
{
    [CAssetPath("InAppAsset")]
    [SkipRename]
    public class InAppAsset : CScriptableSingleton<InAppAsset> 
    {
        [SerializeField]
        private List<string> inAppProducts;

        [SerializeField]
        private int inAppProductsVersion = 15;
        
        public void Init()
        {
            // Adding items.
            SingleUseVG[] items = new SingleUseVG[inAppProducts.Count];
            for (int i = 0; i < items.Length; i++)
            {
                // Each id serves as the good's name, description and item id, and also as the
                // market product id, with a price value of 1.
                items[i] = new SingleUseVG(inAppProducts[i], inAppProducts[i], inAppProducts[i], 
                    new PurchaseWithMarket(inAppProducts[i], 1));
            }
            SoomlaStoreAssets storeAssets = new SoomlaStoreAssets(inAppProductsVersion, items);
            // Start db and service.
            SoomlaStore.Initialize(storeAssets);
        }
    }
}
