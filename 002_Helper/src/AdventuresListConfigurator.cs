/// <summary>
/// Carries a MapDescription for each adventure button; updating just defers to the base
/// configurator.
/// </summary>
public class AdventuresListConfigurator : UIListItemConfigurator<UIAdventureButton>
{
	public MapDescription Adventure;

	public override void UpdateData(UIAdventureButton control, bool bForced)
	{
		base.UpdateData(control, bForced);
	}
}
