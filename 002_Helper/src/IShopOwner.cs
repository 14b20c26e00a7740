/// <summary>
/// Purchases an item and returns a bool. The last three arguments default to null.
/// </summary>
public interface IShopOwner
{
  bool PurchaseItem(
    ShopData shop,
    Item item,
    RecipeData recipe,
    BlueprintData blueprint = null,
    IAPContainer container = null,
    Soomla.Store.VirtualGood IAPProductData = null);
}
