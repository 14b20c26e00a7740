// Replacement for the Soomla store's events.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	public class StoreEvents
	{
		public static Action<PurchasableVirtualItem> OnMarketPurchaseStarted = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketRefund = delegate { };
		public static Action<bool> OnRestoreTransactionsFinished = delegate { };
		public static Action<int> OnUnexpectedStoreError = delegate { };
		// The good, its new balance and the amount added (negative when taken).
		public static Action<VirtualGood, int, int> OnGoodBalanceChanged = delegate { };
	}
}
