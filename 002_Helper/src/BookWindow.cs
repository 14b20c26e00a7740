using System;

/// <summary>
/// The window of a book item: its title and text. OnClosed runs once the window has closed.
/// </summary>
public class BookWindow : UIWindow
{
	public static Item CurrentItem;
	public static Action OnClosed;

	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel RecipesLabel;
	public UILabel SkillPointsLabel;
	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
		TitleLabel.text = CurrentItem != null ? CurrentItem.Title : string.Empty;
		DescriptionLabel.text = CurrentItem != null ? CurrentItem.Information : string.Empty;
		BookItem book = CurrentItem as BookItem;
		// What reading the book teaches: the items of its recipes, one a line, and its skill points.
		string recipes = string.Empty;
		if (book != null && book.LinkedRecipeIDs.Count > 0)
		{
			recipes = Locale.Instance.Get("UI/Book/Recipes");
			for (int i = 0; i < book.LinkedRecipeIDs.Count; i++)
			{
				RecipeData recipe = RecipesManager.S[book.LinkedRecipeIDs[i]];
				Item result = recipe != null ? ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID) : null;
				if (result != null)
				{
					recipes += "\n" + result.Title;
				}
			}
		}
		RecipesLabel.text = recipes;
		SkillPointsLabel.text = book != null && book.SkillPoints > 0 ? Locale.Instance.Get("UI/Book/SkillPoints").Replace("{x}", book.SkillPoints.ToString()) : string.Empty;
	}

	public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		base.Close(animationType);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
