/*
 * Shows the contents of a bundle taken from either a DayShopData or an IAPContainer, which the
 * static Show method keeps in static fields until OnDestroy clears them. Awake sets the header,
 * tinting it for IAP sets, and adds one info row per set entry into ItemsGroup. Each row's Info
 * button selects an optimal recipe for its item and opens the item information window. The OK
 * button just closes the window.
 */
using UnityEngine;

public	class	SetInfoWindow
	:
    UIWindow
{
	/// <summary>
	/// When PurgatorySet is non-null it is used for both the header and the rows, even if IAPSet is
	/// also set.
	/// </summary>
	private	static	DayShopData PurgatorySet = null;
	private	static	IAPContainer IAPSet = null;

	public	UICustomButton ActionButton;
	public	UIControlsGroup ItemsGroup;
	public	UISprite Hilight;
	public	UISprite TableHeader;
	public	UISprite TableBackground;
	public	UILabel HeaderLabel;
	public	GameObject ItemInfoPrefab;

	private	BoxCollider2D BoxCollision;

	private	BetterList<RecipeData> recipesList = new BetterList<RecipeData>();

	public	static	void	Show(DayShopData purgatorySet, IAPContainer iapSet)
	{
		PurgatorySet = purgatorySet;
		IAPSet = iapSet;

		UIWindowsManager.OpenWindow<SetInfoWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
	}

	protected override void Awake()
	{
		base.Awake();

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();

		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		HeaderLabel.text = (PurgatorySet != null) ? PurgatorySet.Title : IAPSet.Title;

		if (IAPSet != null)
		{
			HeaderLabel.color = UIColors.Instance.PremiumItemColor;
		}

		ActionButton.onClickAction = onActionButtonClick;

		fillSetItems();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		PurgatorySet = null;
		IAPSet = null;
	}

	private	void	Start()
	{
		ActionButton.Text = Locale.Instance.Get("UI/Global/Ok");
	}

	private	void	fillSetItems()
	{
		if (PurgatorySet != null)
		{
			for (int i = 0; i < PurgatorySet.SetItems.Count; i++)
			{
				DayShopData	item = PurgatorySet.SetItems[i];

				addRequiredIngredient(item.EntityID, item.Amount);
			}
		}
		else if (IAPSet != null)
		{
			for (int i = 0; i < IAPSet.SetItems.Count; i++)
			{
				IAPContainer item = IAPSet.SetItems[i];

				addRequiredIngredient(item.EntityID, item.Amount);
			}
		}

		// Rows are laid out once, after all of them have been added.
		ItemsGroup.Reposition(true);
	}

	private	void	addRequiredIngredient(int itemID, int amount)
	{
		// Lookup tries shop items first and then artifact descriptions; the click handler repeats
		// the same order.
		Item	item = ShopsManager.S.GetAnyShopItem(itemID);
		if (item == null)
		{
			item = ArtifactsDescriptions.S.GetItemByID(itemID);
		}

		UIRequiredIngredientInfo ingredientInfo = UI.AddUIObject<UIRequiredIngredientInfo>(ItemsGroup.CachedGameObject, ItemInfoPrefab);

		UI.LoadDynamicTexture(ingredientInfo.DynamicTexture, "/Items/" + item.IconName);

		ingredientInfo.DataID = itemID;
		ingredientInfo.PostfixLabel.text = item.Title + " x " + amount;
		ingredientInfo.PostfixLabel.color = item.IsPremium ? UIColors.Instance.PremiumItemColor : Color.white;
		ingredientInfo.ActionButton.Visible = true;
		ingredientInfo.AdditionalLabel.Visible = false;
		ingredientInfo.ActionButton.Text = Locale.Instance.Get("UI/Inventory/Info");
		ingredientInfo.ActionButton.onClickAction = onItemInfoActionButtonClick;
		// The row is stored as the button's UserData, so the click handler recovers the item ID
		// from its DataID.
		ingredientInfo.ActionButton.UserData = ingredientInfo;
	}

	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		base.onScreenResize();
	}

	private	void	onItemInfoActionButtonClick(UICustomButton button)
	{
		UIRequiredIngredientInfo ingredientInfo = (UIRequiredIngredientInfo)button.UserData;

		if (ingredientInfo == null)
		{
			return;
		}

		Item item = ShopsManager.S.GetAnyShopItem(ingredientInfo.DataID);
		if (item == null)
		{
			item = ArtifactsDescriptions.S.GetItemByID(ingredientInfo.DataID);
		}
		// The list is reused across clicks and cleared so recipes from a previous item do not mix
		// in; the chosen recipe is placed in ItemInfoWindow's static field before the window
		// opens.
		recipesList.Clear();
		RecipesManager.S.FindRecipes(item.ID, null, ref recipesList);
		ItemInfoWindow.CurrentItemRecipe = RecipesManager.S.SelectOptimalRecipe(ref recipesList);

		UI.ShowItemInformationWindow(item);
	}

	private	void	onActionButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
