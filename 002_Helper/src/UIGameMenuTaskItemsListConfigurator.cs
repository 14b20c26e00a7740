/// <summary>
/// Gives one task list item exactly one data source, tried in the order global task, quest task,
/// adventure, adventure requirement. The first non-null field wins and the rest are ignored.
/// </summary>
public class UIGameMenuTaskItemsListConfigurator : UIListItemConfigurator<UIMenuTaskItem>
{
	public GlobalTaskData CurrentGlobalTask;
	public QuestTaskData CurrentQuestTask;
	public MapDescription CurrentAdventure;
	public AdventureRequirement CurrentAdventureRequirement;

	#region Public methods
	//
	public override void UpdateData(UIMenuTaskItem control, bool bForced)
	{
		base.UpdateData(control, bForced);

		if (CurrentGlobalTask != null)
		{
			control.CurrentGlobalTask = CurrentGlobalTask;
			return;
		}

		if (CurrentQuestTask != null)
		{
			control.CurrentQuestTask = CurrentQuestTask;
			return;
		}

		if (CurrentAdventure != null )
		{
			control.CurrentAdventure = CurrentAdventure;
			return;
		}

		if (CurrentAdventureRequirement != null )
		{
			control.CurrentAdventureRequirement = CurrentAdventureRequirement;
			return;
		}

		// All four fields are null, so the item shows a placeholder instead.
		control.ShowFakeEmptyElement();
	}
	#endregion
}
