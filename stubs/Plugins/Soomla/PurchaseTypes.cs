// Replacement for the Soomla store's purchase types: how an item is bought (here only on the market, for real money).
namespace Soomla.Store
{
	public abstract class PurchaseType
	{
		public PurchasableVirtualItem AssociatedItem;

		public abstract void Buy(string payload);
	}

	// The market's product: its id and the price given in the catalogue (the market's own price text is unknown here).
	public class MarketItem
	{
		public string ProductId;
		public double Price;
		public string MarketPriceAndCurrency = string.Empty;
		public string MarketCurrencyCode = string.Empty;

		public MarketItem(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;

		public PurchaseWithMarket(string productId, double price)
		{
			MarketItem = new MarketItem(productId, price);
		}

		public override void Buy(string payload)
		{
			SoomlaStore.BuyMarketItem(MarketItem.ProductId, payload);
		}
	}
}
