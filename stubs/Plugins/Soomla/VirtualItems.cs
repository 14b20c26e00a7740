// Replacement for the Soomla store's item model: virtual items, goods (single-use and lifetime), currencies, packs, categories.
using System.Collections.Generic;

namespace Soomla.Store
{
	public abstract class VirtualItem
	{
		public string Name;
		public string Description;

		protected VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}

		public string ItemId { get; private set; }

		public override string ToString()
		{
			return GetType().Name + " " + ItemId;
		}
	}

	// An item bought in one way (given by its PurchaseType).
	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId)
		{
			PurchaseType = purchaseType;
			if (purchaseType != null)
				purchaseType.AssociatedItem = this;
		}

		// Starts buying the item; what follows depends on the purchase type (for the market: see SoomlaStore).
		public void Buy(string payload)
		{
			PurchaseType.Buy(payload);
		}

		// Hands the items over once paid for.
		public abstract int Give(int amount);
	}

	// A good whose balance the store keeps (VirtualGoodsStorage).
	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}

		public int GetBalance()
		{
			return VirtualGoodsStorage.GetBalance(this);
		}

		public override int Give(int amount)
		{
			return VirtualGoodsStorage.Add(this, amount);
		}

		public int Take(int amount)
		{
			return VirtualGoodsStorage.Remove(this, amount);
		}
	}

	// A good that can be bought again and again; each purchase adds to its balance.
	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	// A good bought once for good: its balance is 0 or 1.
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}

		public override int Give(int amount)
		{
			int balance = GetBalance();
			return (balance < 1 && amount > 0) ? VirtualGoodsStorage.SetBalance(this, 1) : balance;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId)
			: base(name, description, itemId)
		{
		}
	}

	// A bundle of a virtual currency, itself bought (usually on the market).
	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}

		// Adds the pack's currency to the currency's balance (balances of every item are kept in one storage here).
		public override int Give(int amount)
		{
			return VirtualGoodsStorage.Add(StoreInfo.GetItemByItemId(CurrencyItemId), CurrencyAmount * amount);
		}
	}

	// A named group of goods, given by item id.
	public class VirtualCategory
	{
		public string Name;
		public List<string> GoodItemIds;

		public VirtualCategory(string name, List<string> goodItemIds)
		{
			Name = name;
			GoodItemIds = goodItemIds;
		}
	}
}
