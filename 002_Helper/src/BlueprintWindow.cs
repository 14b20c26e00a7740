/*
 * Fills a blueprint window from the static Blueprint, which must be set before Awake runs. For a
 * recipe blueprint the result item is found through the recipe's ResultingItemID; otherwise it is
 * found by EntityID. Each required component is then listed with its title, the amount carried and
 * the amount needed.
 */
using System.Collections.Generic;

/// <summary>
/// The window of a blueprint the player has found: its title and icon, what it assembles into,
/// and each component with the amount carried and needed.
/// </summary>
public class BlueprintWindow : UIWindow
{
	public static BlueprintData Blueprint;

	public UILabel TitleLabel;
	public UILabel ResultLabel;
	public UILabel ComponentsLabel;
	public UITexture DynamicTexture;
	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
		TitleLabel.text = Blueprint.Title;
		UI.LoadDynamicTexture(DynamicTexture, "/Items/" + Blueprint.IconName);
		// Only recipe blueprints go through RecipesManager; any other kind names the item
		// directly.
		RecipeData recipe = Blueprint.EntityType == BlueprintData.EntityTypes.RECIPE ? RecipesManager.S[Blueprint.EntityID] : null;
		Item result = ShopsManager.S.GetAnyShopItem(recipe != null ? recipe.ResultingItemID : Blueprint.EntityID);
		// The "{x}" in the localized text is replaced with the item's title; if no item is found
		// the label is left empty.
		ResultLabel.text = result != null ? Locale.Instance.Get(recipe != null ? "UI/BlueprintWindow/Recipe" : "UI/BlueprintWindow/Item").Replace("{x}", result.Title) : string.Empty;
		string components = string.Empty;
		foreach (KeyValuePair<int, int> component in Blueprint.RequiredComponentsMap)
		{
			Item item = ShopsManager.S.GetAnyShopItem(component.Key);
			// Lines are joined with newlines, and an unknown item shows its id instead of a title;
			// "Rope 1/3" means one carried and three needed.
			components += (components.Length > 0 ? "\n" : string.Empty) + (item != null ? item.Title : component.Key.ToString()) + " " + GameClient.player.Inventory.GetTotalAmount(component.Key) + "/" + component.Value;
		}
		ComponentsLabel.text = components;
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
