using System.Collections.Generic;

/// <summary>
/// Lists the ingredients missing for an item (item ID to amount), with the recipe that needs them
/// and the recipe's workstation when it is missing or out of reach.
/// </summary>
public class IngredientsWindow : UIWindow
{
	public static Dictionary<int, int> RequirementsMap = new Dictionary<int, int>();
	public static int ItemID = -1;
	public static RecipeData Recipe;

	public UIControlsGroup ItemsGroup;
	public UnityEngine.GameObject ItemInfoPrefab;
	public UICustomButton CloseButton;

	public static void Show(Dictionary<int, int> requirementsMap, int itemID, RecipeData recipe)
	{
		RequirementsMap = requirementsMap ?? new Dictionary<int, int>();
		ItemID = itemID;
		Recipe = recipe;
		UIWindowsManager.OpenWindow<IngredientsWindow>(AnimationTypes.FADE_AND_SCALE);
	}

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
		foreach (KeyValuePair<int, int> requirement in RequirementsMap)
		{
			Item item = ShopsManager.S.GetAnyShopItem(requirement.Key) ?? ArtifactsDescriptions.S.GetItemByID(requirement.Key);
			UIRequiredIngredientInfo info = UI.AddUIObject<UIRequiredIngredientInfo>(ItemsGroup.CachedGameObject, ItemInfoPrefab);
			if (info == null)
				continue;
			info.DataID = requirement.Key;
			info.PostfixLabel.text = (item != null ? item.Title : requirement.Key.ToString()) + " x " + requirement.Value;
			if (item != null)
				UI.LoadDynamicTexture(info.DynamicTexture, "/Items/" + item.IconName);
			info.ActionButton.Visible = false;
			info.AdditionalLabel.Visible = false;
		}
		// A recipe's workstation that is not built or not at hand is named among the rows.
		if (Recipe != null && !(GameClient.player.HasPlayerBuiltRequiredConstruction(Recipe) && GameClient.player.IsPlayerNearRequiredConstruction(Recipe)))
		{
			UIRequiredIngredientInfo info = UI.AddUIObject<UIRequiredIngredientInfo>(ItemsGroup.CachedGameObject, ItemInfoPrefab);
			info.PostfixLabel.text = UI.GetConstructionTitle(Recipe.Type);
			info.ActionButton.Visible = false;
			info.AdditionalLabel.Visible = false;
		}
		ItemsGroup.Reposition(false);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
