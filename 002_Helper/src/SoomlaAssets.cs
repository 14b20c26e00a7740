using System.Collections.Generic;

/// <summary>
/// This class defines our game's economy, which includes virtual goods, virtual currency,
/// currency packs, and virtual categories.
/// </summary>
public class SoomlaAssets : Soomla.Store.IStoreAssets
{
	/// <summary>
	/// Item ids are the keys the store uses for balances and for category lookup, so each must be
	/// unique. Product ids must match the products registered with the app store.
	/// </summary>
	public const string PREMIUM_WEAPONS_ITEM_ID = "PREMIUM_WEAPONS";
	public const string PREMIUM_WEAPONS_PRODUCT_ID = "weapons_set_free";

	public const string PREMIUM_PROTECTIVE_SET_ITEM_ID = "PREMIUM_PROTECTIVE_SET";
	public const string PREMIUM_PROTECTIVE_SET_PRODUCT_ID = "protective_set_free";

	public const string PREMIUM_MIXED_SET_ITEM_ID = "PREMIUM_MIXED_SET";
	public const string PREMIUM_MIXED_SET_PRODUCT_ID = "universal_set_free";

	public const string PREMIUM_WARRIOR_SET_ITEM_ID = "PREMIUM_WARRIOR_SET";
	public const string PREMIUM_WARRIOR_SET_PRODUCT_ID = "warrior_set_free";

	public const string PREMIUM_WARRIOR2_SET_ITEM_ID = "PREMIUM_WARRIOR2_SET";
	public const string PREMIUM_WARRIOR2_SET_PRODUCT_ID = "warrior2_set_free";

	public const string PREMIUM_SMALL_CRYSTALS_SET_ITEM_ID = "PREMIUM_SMALL_CRYSTALS_SET";
	public const string PREMIUM_SMALL_CRYSTALS_SET_PRODUCT_ID = "small_crystal_set";

	public const string PREMIUM_BIG_CRYSTALS_SET_ITEM_ID = "PREMIUM_BIG_CRYSTALS_SET";
	public const string PREMIUM_BIG_CRYSTALS_SET_PRODUCT_ID = "big_crystal_set";

	public const string PREMIUM_CRYSTALS_HEAP_ITEM_ID = "PREMIUM_CRYSTALS_HEAP";
	public const string PREMIUM_CRYSTALS_HEAP_PRODUCT_ID = "heap_rystal";

	public const string PREMIUM_CRYSTALS_PACK_ITEM_ID = "PREMIUM_CRYSTALS_PACK";
	public const string PREMIUM_CRYSTALS_PACK_PRODUCT_ID = "crystal_pack";

	public const string PREMIUM_CRYSTALS_CASE_ITEM_ID = "PREMIUM_CRYSTALS_CASE";
	public const string PREMIUM_CRYSTALS_CASE_PRODUCT_ID = "crystal_case";

	public const string STARTER_PACK_OFFER_ITEM_ID = "STARTER_PACK_OFFER";
	public const string STARTER_PACK_OFFER_PRODUCT_ID = "sp_offer";

	public const string ADVANCED_PACK_OFFER_ITEM_ID = "ADVANCED_PACK_OFFER";
	public const string ADVANCED_PACK_OFFER_PRODUCT_ID = "ap_offer";

	/// <summary>
	/// A SingleUseVG keeps a balance, and each completed market purchase adds one unit to it. The
	/// second market argument is the price in the app store's currency.
	/// </summary>
	public static Soomla.Store.VirtualGood PREMIUM_WEAPONS =
		new Soomla.Store.SingleUseVG(
			"Premium weapons set",												// name
			"Premium weapons set",												// description
			PREMIUM_WEAPONS_ITEM_ID,												// item id
			new Soomla.Store.PurchaseWithMarket(PREMIUM_WEAPONS_PRODUCT_ID, 1.0D)	// the way this virtual item is purchased
		);

	public static Soomla.Store.VirtualGood PREMIUM_PROTECTIVE_SET =
		new Soomla.Store.SingleUseVG(
			"Premium protective set",												// name
			"Premium protective set",												// description
			PREMIUM_PROTECTIVE_SET_ITEM_ID,												// item id
			new Soomla.Store.PurchaseWithMarket(PREMIUM_PROTECTIVE_SET_PRODUCT_ID, 1.0D)	// the way this virtual item is purchased
		);

	public static Soomla.Store.VirtualGood PREMIUM_MIXED_SET =
		new Soomla.Store.SingleUseVG(
			"Premium mixed set",												// name
			"Premium mixed set",												// description
			PREMIUM_MIXED_SET_ITEM_ID,												// item id
			new Soomla.Store.PurchaseWithMarket(PREMIUM_MIXED_SET_PRODUCT_ID, 1.0D)	// the way this virtual item is purchased
		);

	public static Soomla.Store.VirtualGood PREMIUM_WARRIOR_SET =
		new Soomla.Store.SingleUseVG(
			"Premium warrior set",												// name
			"Premium warrior set",												// description
			PREMIUM_WARRIOR_SET_ITEM_ID,												// item id
			new Soomla.Store.PurchaseWithMarket(PREMIUM_WARRIOR_SET_PRODUCT_ID, 1.0D)	// the way this virtual item is purchased
		);

	public static Soomla.Store.VirtualGood PREMIUM_WARRIOR2_SET =
		new Soomla.Store.SingleUseVG(
			"Premium warrior set 2",												// name
			"Premium warrior set 2",												// description
			PREMIUM_WARRIOR2_SET_ITEM_ID,												// item id
			new Soomla.Store.PurchaseWithMarket(PREMIUM_WARRIOR2_SET_PRODUCT_ID, 1.0D)	// the way this virtual item is purchased
		);

	/// <summary>
	/// The crystal goods all share the name "Crystals", so only the item id tells them apart. Their
	/// prices rise through 1, 2, 5, 10 and 30.
	/// </summary>
	public static Soomla.Store.VirtualGood PREMIUM_SMALL_CRYSTALS_SET =
		new Soomla.Store.SingleUseVG(
			"Crystals",												// name
			"Crystals",												// description
			PREMIUM_SMALL_CRYSTALS_SET_ITEM_ID,												// item id
			new Soomla.Store.PurchaseWithMarket(PREMIUM_SMALL_CRYSTALS_SET_PRODUCT_ID, 1.0D)	// the way this virtual item is purchased
		);
	public static Soomla.Store.VirtualGood PREMIUM_BIG_CRYSTALS_SET =
		new Soomla.Store.SingleUseVG(
			"Crystals",												// name
			"Crystals",												// description
			PREMIUM_BIG_CRYSTALS_SET_ITEM_ID,												// item id
			new Soomla.Store.PurchaseWithMarket(PREMIUM_BIG_CRYSTALS_SET_PRODUCT_ID, 2.0D)	// the way this virtual item is purchased
		);

	public static Soomla.Store.VirtualGood PREMIUM_CRYSTALS_HEAP =
		new Soomla.Store.SingleUseVG(
			"Crystals",												// name
			"Crystals",												// description
			PREMIUM_CRYSTALS_HEAP_ITEM_ID,												// item id
			new Soomla.Store.PurchaseWithMarket(PREMIUM_CRYSTALS_HEAP_PRODUCT_ID, 5.0D)	// the way this virtual item is purchased
		);

	public static Soomla.Store.VirtualGood PREMIUM_CRYSTALS_PACK =
		new Soomla.Store.SingleUseVG(
			"Crystals",												// name
			"Crystals",												// description
			PREMIUM_CRYSTALS_PACK_ITEM_ID,												// item id
			new Soomla.Store.PurchaseWithMarket(PREMIUM_CRYSTALS_PACK_PRODUCT_ID, 10.0D)	// the way this virtual item is purchased
		);

	public static Soomla.Store.VirtualGood PREMIUM_CRYSTALS_CASE =
		new Soomla.Store.SingleUseVG(
			"Virtual Good Name",										// name
			"Virtual Good Description",												// description
			PREMIUM_CRYSTALS_CASE_ITEM_ID,												// item id
			new Soomla.Store.PurchaseWithMarket(PREMIUM_CRYSTALS_CASE_PRODUCT_ID, 30.0D)	// the way this virtual item is purchased
		);
	public static Soomla.Store.VirtualGood STARTER_PACK_OFFER =
		new Soomla.Store.SingleUseVG(
			"Starter Pack Offer",                        // name
			"Starter Pack Offer",                        // description
			STARTER_PACK_OFFER_ITEM_ID,                // item id
			new Soomla.Store.PurchaseWithMarket(STARTER_PACK_OFFER_PRODUCT_ID, 1.0D)    // the way this virtual item is purchased
		);

	public static Soomla.Store.VirtualGood ADVANCED_PACK_OFFER =
		new Soomla.Store.SingleUseVG(
			"Advanced Pack Offer",                        // name
			"Advanced Pack Offer",                        // description
			ADVANCED_PACK_OFFER_ITEM_ID,                // item id
			new Soomla.Store.PurchaseWithMarket(ADVANCED_PACK_OFFER_PRODUCT_ID, 1.0D)    // the way this virtual item is purchased
		);

	/// <summary>
	/// The category lists goods by item id, so every id here must belong to a good returned by
	/// GetGoods. When a good is added or removed, change this list too.
	/// </summary>
	public static Soomla.Store.VirtualCategory GENERAL_CATEGORY = new Soomla.Store.VirtualCategory
	(
		"General", new List<string>()
				{ 
			PREMIUM_WEAPONS_ITEM_ID, 
			PREMIUM_PROTECTIVE_SET_ITEM_ID, 
			PREMIUM_MIXED_SET_ITEM_ID,
			PREMIUM_WARRIOR_SET_ITEM_ID,
			PREMIUM_WARRIOR2_SET_ITEM_ID,

			PREMIUM_SMALL_CRYSTALS_SET_ITEM_ID,
			PREMIUM_BIG_CRYSTALS_SET_ITEM_ID,
			PREMIUM_CRYSTALS_HEAP_ITEM_ID,
			PREMIUM_CRYSTALS_PACK_ITEM_ID,
			PREMIUM_CRYSTALS_CASE_ITEM_ID,
			
			STARTER_PACK_OFFER_ITEM_ID,
			ADVANCED_PACK_OFFER_ITEM_ID
				}
	);

    /// <summary>
    /// The store compares this number with the one it saved before. Raise it whenever goods, prices
    /// or ids change, so the saved catalogue is replaced; for example, go from 21 to 22.
    /// </summary>
    public int GetVersion() {
        return 21;
    }

	/// <summary>
	/// This catalogue has no virtual currencies, so an empty array is returned instead of null.
	/// </summary>
	public Soomla.Store.VirtualCurrency[] GetCurrencies() 
	{
		return new Soomla.Store.VirtualCurrency[]{};
	}

	/// <summary>
	/// With no currencies, there can be no currency packs.
	/// </summary>
	public Soomla.Store.VirtualCurrencyPack[] GetCurrencyPacks() 
	{
		return new Soomla.Store.VirtualCurrencyPack[] {};
	}

	/// <summary>
	/// Every good must be listed here to be known to the store. The order matches the category list
	/// only for readability; the category links goods by id.
	/// </summary>
	public Soomla.Store.VirtualGood[] GetGoods() 
	{
		return new Soomla.Store.VirtualGood[] 
				{ 
			PREMIUM_WEAPONS, 
			PREMIUM_PROTECTIVE_SET, 
			PREMIUM_MIXED_SET,
			PREMIUM_WARRIOR_SET,
			PREMIUM_WARRIOR2_SET,

			PREMIUM_SMALL_CRYSTALS_SET,
			PREMIUM_BIG_CRYSTALS_SET,
			PREMIUM_CRYSTALS_HEAP,
			PREMIUM_CRYSTALS_PACK,
			PREMIUM_CRYSTALS_CASE,

			STARTER_PACK_OFFER,
			ADVANCED_PACK_OFFER,
				};
	}

	/// <summary>
	/// One category holds every good, so each good belongs to exactly one category.
	/// </summary>
	public Soomla.Store.VirtualCategory[] GetCategories()
	{
		return new Soomla.Store.VirtualCategory[]
			{
				GENERAL_CATEGORY
			};
	}
}
