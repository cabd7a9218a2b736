/*
 * Supplies the Soomla store with the goods and version number given at construction, as built by
 * InAppAsset.Init. Goods and version are returned as passed in. Currencies, currency packs and
 * categories are always empty arrays, never null, so the store sees only the supplied goods.
 */
using UnityEngine;
using Soomla.Store;

namespace TELRELOR
{
    /// <summary>
    /// Assets to be used in the current inapp product
    /// </summary>
    public sealed class SoomlaStoreAssets : IStoreAssets
    {
        private VirtualGood[] _inAppItems;
        private int _version;

        //This constructor is used in dynamic adding of items.
        public SoomlaStoreAssets(int version, VirtualGood[] inAppItems )
        {
            // The array is stored by reference, so later changes the caller makes to it are
            // visible through GetGoods.
            _inAppItems = inAppItems;
            _version = version;
        }

        /// <summary>
        /// see parent.
        /// </summary>
        public VirtualGood[] GetGoods() { return _inAppItems; }

        /// <summary>
        /// see parent.
        /// </summary>
        public int GetVersion() { return _version; }

        /// <summary>
        /// see parent.
        /// </summary>
        public VirtualCurrency[] GetCurrencies() { return new VirtualCurrency[0]; }

        /// <summary>
        /// see parent.
        /// </summary>
        public VirtualCurrencyPack[] GetCurrencyPacks() { return new VirtualCurrencyPack[0]; }

        /// <summary>
        /// see parent.
        /// </summary>
        public VirtualCategory[] GetCategories() { return new VirtualCategory[0]; }
    }
}
