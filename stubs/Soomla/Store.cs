// Stand-in for the Soomla Store plug-in: billing answers unpaid, so BuyItem raises no purchase,
// unless a test first called SoomlaStore.TestMarkPaid(itemId) for that item. No real market.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class PurchaseType
	{
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public string ProductId { get; private set; }
		public double Price { get; private set; }

		public PurchaseWithMarket(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}

	public abstract class VirtualItem
	{
		public string Name { get; private set; }
		public string Description { get; private set; }
		public string ItemId { get; private set; }

		protected VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType { get; private set; }

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId)
		{
			PurchaseType = purchaseType;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	public class VirtualCurrency
	{
	}

	public class VirtualCurrencyPack
	{
	}

	public class VirtualCategory
	{
	}

	public static class StoreEvents
	{
		public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static event Action<PurchasableVirtualItem> OnMarketRefund;
		public static event Action<bool> OnRestoreTransactionsFinished;
		public static event Action<int> OnUnexpectedStoreError;

		internal static void RaiseMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extras)
		{
			if (OnMarketPurchase != null)
			{
				OnMarketPurchase(item, payload, extras);
			}
		}
	}

	public static class SoomlaStore
	{
		private static IStoreAssets assets;
		private static readonly HashSet<string> paid = new HashSet<string>();

		public static bool Initialized
		{
			get { return assets != null; }
		}

		public static void Initialize(IStoreAssets storeAssets)
		{
			assets = storeAssets;
			Debug.Log("[Soomla] initialized, version " + storeAssets.GetVersion() + ", " + storeAssets.GetGoods().Length + " goods");
		}

		/// For tests only: the next BuyItem of this item is paid and raises OnMarketPurchase.
		public static void TestMarkPaid(string itemId)
		{
			paid.Add(itemId);
		}

		internal static PurchasableVirtualItem GetItem(string itemId)
		{
			if (assets == null)
			{
				throw new InvalidOperationException("SoomlaStore is not initialized");
			}
			foreach (VirtualGood good in assets.GetGoods())
			{
				if (good.ItemId == itemId)
				{
					return good;
				}
			}
			// An unknown id throws KeyNotFoundException here; Soomla throws its own
			// VirtualItemNotFoundException.
			throw new KeyNotFoundException("no store item " + itemId);
		}

		internal static bool TakePaid(string itemId)
		{
			return paid.Remove(itemId);
		}
	}

	public static class StoreInventory
	{
		/// Unpaid unless marked by SoomlaStore.TestMarkPaid; a paid purchase gets an order id and a token made here.
		public static void BuyItem(string itemId)
		{
			PurchasableVirtualItem item = SoomlaStore.GetItem(itemId);
			if (!SoomlaStore.TakePaid(itemId))
			{
				Debug.Log("[Soomla] buy " + itemId + ": unpaid");
				return;
			}
			Dictionary<string, string> extras = new Dictionary<string, string>
			{
				{ "orderId", "order." + Guid.NewGuid().ToString("N") },
				{ "token", Guid.NewGuid().ToString("N") }
			};
			Debug.Log("[Soomla] buy " + itemId + ": paid, order " + extras["orderId"]);
			// The event comes at once, inside BuyItem, and no balance is kept; with Soomla it
			// comes after the market replies, and the item is given to the user.
			StoreEvents.RaiseMarketPurchase(item, string.Empty, extras);
		}
	}
}
