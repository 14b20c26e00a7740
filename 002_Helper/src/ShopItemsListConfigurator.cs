using Soomla.Store;

/// <summary>
/// One entry of a shop list: an item (with its shop and recipe), a blueprint, or an IAP container
/// with its store product. UpdateData hands it to the UIShopItem showing it.
/// </summary>
public class ShopItemsListConfigurator : UIListItemConfigurator<UIShopItem>
{
	public IShopOwner Owner;
	public ShopData Shop;
	public RecipeData Recipe;
	public Item CurrentItem;
	public BlueprintData CurrentBlueprint;
	public IAPContainer CurrentIAPContainer;
	public VirtualGood IAPProductData;

	public override void UpdateData(UIShopItem control, bool bForced)
	{
		base.UpdateData(control, bForced);

		control.Owner = Owner;
		control.Shop = Shop;
		control.Recipe = Recipe;
		control.IAPProductData = IAPProductData;
		control.ForcedUpdate = bForced;
		if (CurrentIAPContainer != null)
			control.CurrentIAPContainer = CurrentIAPContainer;
		else if (CurrentBlueprint != null)
			control.CurrentBlueprint = CurrentBlueprint;
		else
			control.CurrentItem = CurrentItem;
	}
}
