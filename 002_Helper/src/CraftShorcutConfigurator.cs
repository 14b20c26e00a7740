/// <summary>
/// One entry of the interaction window's craft shortcuts: a recipe with the item it makes, or a
/// special action (build, cancel, puddle...) with its duration and the item it acts on.
/// </summary>
public class CraftShorcutConfigurator : UIListItemConfigurator<UICraftShortcutButton>
{
	public InteractionWindow Owner;
	public RecipeData Recipe;
	public Item CraftItem;
	public UICraftShortcutButton.SpecialTypes SpecialType = UICraftShortcutButton.SpecialTypes.NONE;
	public float CraftTime;

	public override void UpdateData(UICraftShortcutButton control, bool bForced)
	{
		base.UpdateData(control, bForced);

		if (SpecialType != UICraftShortcutButton.SpecialTypes.NONE)
			control.SetCustomData(SpecialType, CraftTime, CraftItem, null);
		else
			control.SetData(Recipe, CraftItem, 0.0f);
	}
}
