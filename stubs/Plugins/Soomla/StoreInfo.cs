// Replacement for the Soomla store's StoreInfo: the catalogue given to SoomlaStore.Initialize, looked up by item or product id.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	public class VirtualItemNotFoundException : Exception
	{
		public VirtualItemNotFoundException(string lookupBy, string id)
			: base("Virtual item was not found when searching with " + lookupBy + "=" + id)
		{
		}
	}

	public class StoreInfo
	{
		private static readonly Dictionary<string, VirtualItem> itemsById = new Dictionary<string, VirtualItem>();
		private static readonly Dictionary<string, PurchasableVirtualItem> itemsByProductId = new Dictionary<string, PurchasableVirtualItem>();
		private static readonly List<VirtualGood> goods = new List<VirtualGood>();
		private static readonly List<VirtualCategory> categories = new List<VirtualCategory>();

		public static List<VirtualGood> Goods { get { return goods; } }

		public static List<VirtualCategory> Categories { get { return categories; } }

		// Replaces the catalogue with the given assets.
		public static void SetStoreAssets(IStoreAssets assets)
		{
			// Setting the assets here only fills static tables in memory and saves nothing,
			// whereas Soomla's StoreInfo also writes the catalogue to its key-value storage.
			itemsById.Clear();
			itemsByProductId.Clear();
			goods.Clear();
			categories.Clear();
			if (assets == null)
				return;
			Register(assets.GetCurrencies());
			Register(assets.GetCurrencyPacks());
			Register(assets.GetGoods());
			VirtualGood[] assetGoods = assets.GetGoods();
			if (assetGoods != null)
				goods.AddRange(assetGoods);
			VirtualCategory[] assetCategories = assets.GetCategories();
			if (assetCategories != null)
				categories.AddRange(assetCategories);
		}

		private static void Register(VirtualItem[] items)
		{
			if (items == null)
				return;
			foreach (VirtualItem item in items)
			{
				if (item == null)
					continue;
				itemsById[item.ItemId] = item;
				PurchasableVirtualItem pvi = item as PurchasableVirtualItem;
				PurchaseWithMarket market = (pvi != null) ? pvi.PurchaseType as PurchaseWithMarket : null;
				if (market != null && market.MarketItem != null)
					itemsByProductId[market.MarketItem.ProductId] = pvi;
			}
		}

		public static VirtualItem GetItemByItemId(string itemId)
		{
			VirtualItem item;
			if (itemId == null || !itemsById.TryGetValue(itemId, out item))
				throw new VirtualItemNotFoundException("itemId", itemId);
			return item;
		}

		public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
		{
			PurchasableVirtualItem item;
			if (productId == null || !itemsByProductId.TryGetValue(productId, out item))
				throw new VirtualItemNotFoundException("productId", productId);
			return item;
		}
	}
}
