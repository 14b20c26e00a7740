/// <summary>
/// The information window of an item. Its content is given through the statics before it opens.
/// </summary>
public class ItemInfoWindow : UIWindow
{
	public static Item CurrentItem;

	/// <summary>
	/// The recipe shown with the item (null: the item's own recipe, when there is one).
	/// </summary>
	public static RecipeData CurrentItemRecipe;

	/// <summary>
	/// Show CurrentItemRecipe as it is, even when it is null.
	/// </summary>
	public static bool ForceRecipe;

	public static bool IsRecipeUnavailable;

	/// <summary>
	/// The item is an artifact the player has just picked up and equipped.
	/// </summary>
	public static bool PickedArtifactMode;

	public UILabel HeaderLabel;
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel RecipeLabel;
	public UITexture DynamicTexture;
	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
		HeaderLabel.text = Locale.Instance.Get(PickedArtifactMode ? "UI/ItemInfo/PickedArtifact" : "UI/ItemInfo/Header");
		RecipeLabel.text = string.Empty;
		if (CurrentItem != null)
		{
			TitleLabel.text = CurrentItem.Title;
			// The item's characteristics (its description among them), one "title : value" a line, as the debuffs' pop-ups show theirs.
			BetterList<ItemCharacteristic> characteristics = new BetterList<ItemCharacteristic>();
			CurrentItem.GetCharacteristics(ref characteristics);
			string description = string.Empty;
			for (int i = 0; i < characteristics.size && i < UI.ItemCharacteristicsLimit; i++)
			{
				description += (i > 0 ? "\n" : string.Empty) + characteristics[i].Title + " : " + characteristics[i].Value;
			}
			DescriptionLabel.text = description;
			UI.LoadDynamicTexture(DynamicTexture, "/Items/" + CurrentItem.IconName);
			RecipeData recipe = ForceRecipe || CurrentItemRecipe != null ? CurrentItemRecipe : RecipesManager.S.FindRecipe(CurrentItem.ID);
			if (recipe != null)
			{
				// The ingredients, one "title xN" a line, under the recipe's header.
				string text = Locale.Instance.Get(IsRecipeUnavailable ? "UI/ItemInfo/RecipeUnavailable" : "UI/ItemInfo/Recipe");
				foreach (System.Collections.Generic.KeyValuePair<int, int> ingredient in recipe.RequiredIngredientsMap)
				{
					Item ingredientItem = ShopsManager.S.GetAnyShopItem(ingredient.Key);
					text += "\n" + (ingredientItem != null ? ingredientItem.Title : ingredient.Key.ToString()) + " x" + ingredient.Value;
				}
				RecipeLabel.text = text;
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}

	public override void Close(AnimationTypes animationType)
	{
		// The request statics serve one opening.
		ForceRecipe = false;
		IsRecipeUnavailable = false;
		PickedArtifactMode = false;
		CurrentItemRecipe = null;
		base.Close(animationType);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
