/*
 * Binds one entry of the tasks window list to a UIGlobalTaskItem. A global task takes precedence
 * over a quest task, and when neither is set the control shows its empty placeholder.
 */
using UnityEngine;

public class GlobalTaskItemsListConfigurator : UIListItemConfigurator<UIGlobalTaskItem>
{
    public GlobalTasksWindow Owner;
    public GlobalTaskData CurrentGlobalTask;
    public QuestTaskData CurrentQuestTask;

    public override void UpdateData(UIGlobalTaskItem control, bool bForced)
    {
        base.UpdateData(control, bForced);

        control.Owner = Owner;

        if (CurrentGlobalTask != null)
        {
            control.CurrentGlobalTask = CurrentGlobalTask;
        }
        else if (CurrentQuestTask != null)
        {
            control.CurrentQuestTask = CurrentQuestTask;
        }
        else
        {
            control.ShowFakeEmptyElement();
        }
    }

    /// <summary>
    /// Does nothing until the configurator has a cached control, so entries that were never bound
    /// are skipped.
    /// </summary>
    public void Refresh()
    {
        if (CachedControl != null)
        {
            CachedControl.Refresh();
        }
    }
}
