// Replacement for the Soomla store's SoomlaStore. There is no market here: a market purchase starts and is then
// cancelled, never paid. Only a test's own call (CompletePurchaseForTest) completes one.
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public class SoomlaStore
	{
		public static bool Initialized { get; private set; }

		// Whether the billing service was asked to keep running in the background (nothing runs here).
		public static bool IabServiceStarted { get; private set; }

		public static bool Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.SetStoreAssets(storeAssets);
			Initialized = true;
			Debug.Log("SOOMLA: store initialized (no market here: purchases are not paid)");
			return true;
		}

		public static void StartIabServiceInBg()
		{
			IabServiceStarted = true;
		}

		public static void StopIabServiceInBg()
		{
			IabServiceStarted = false;
		}

		// Asks the market to sell the product: the purchase starts and is cancelled, since no market can take payment here.
		public static void BuyMarketItem(string productId, string payload)
		{
			PurchasableVirtualItem pvi = StoreInfo.GetPurchasableItemWithProductId(productId);
			Debug.Log("SOOMLA: market purchase of " + productId + " started; no market here, so it is cancelled");
			StoreEvents.OnMarketPurchaseStarted(pvi);
			StoreEvents.OnMarketPurchaseCancelled(pvi);
		}

		// Test hook: completes a market purchase of the item as if the market had been paid, raising the purchase events
		// and giving the item (one unit).
		public static void CompletePurchaseForTest(string itemId, string payload = "")
		{
			PurchasableVirtualItem pvi = StoreInfo.GetItemByItemId(itemId) as PurchasableVirtualItem;
			if (pvi == null)
				throw new VirtualItemNotFoundException("itemId", itemId);
			StoreEvents.OnMarketPurchaseStarted(pvi);
			StoreEvents.OnMarketPurchase(pvi, payload, new Dictionary<string, string>());
			pvi.Give(1);
		}
	}
}
