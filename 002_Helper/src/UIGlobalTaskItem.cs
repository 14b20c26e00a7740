using UnityEngine;

/// <summary>
/// One row of the tasks window: the title and description of a global or quest task, or an empty row.
/// A taken optional quest's row has a button that abandons it.
/// </summary>
public class UIGlobalTaskItem : UIControl
{
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UICustomButton AbandonButton;

	[System.NonSerialized]
	public GlobalTasksWindow Owner;

	private GlobalTaskData currentGlobalTask;
	private QuestTaskData currentQuestTask;

	public GlobalTaskData CurrentGlobalTask
	{
		get
		{
			return currentGlobalTask;
		}
		set
		{
			Reset();
			currentGlobalTask = value;
			if (value != null)
				showTask(value);
		}
	}

	public QuestTaskData CurrentQuestTask
	{
		get
		{
			return currentQuestTask;
		}
		set
		{
			Reset();
			currentQuestTask = value;
			if (value != null)
				showTask(value);
		}
	}

	/// <summary>
	/// A row with no task (shown when a list has nothing to show).
	/// </summary>
	public void ShowFakeEmptyElement()
	{
		Reset();
	}

	/// <summary>
	/// Shows the task's texts again (they change as the task runs).
	/// </summary>
	public void Refresh()
	{
		if (currentGlobalTask != null)
			showTask(currentGlobalTask);
		else if (currentQuestTask != null)
			showTask(currentQuestTask);
	}

	/// <summary>
	/// Forgets the task and blanks the row.
	/// </summary>
	public void Reset()
	{
		currentGlobalTask = null;
		currentQuestTask = null;
		TitleLabel.text = string.Empty;
		DescriptionLabel.text = string.Empty;
		AbandonButton.Visible = false;
	}

	private void showTask(BaseTaskData task)
	{
		TitleLabel.text = task.Title;
		DescriptionLabel.text = task.Description;
		AbandonButton.Visible = currentQuestTask != null && !currentQuestTask.IsPrimaryQuest && currentQuestTask.State != BaseTaskData.States.COMPLETED;
		AbandonButton.Text = Locale.Instance.Get("UI/Tasks/Abandon");
		AbandonButton.onClickAction = onAbandonButtonClick;
	}

	private void onAbandonButtonClick(UICustomButton button)
	{
		Owner.AbandonOptionalQuest(currentQuestTask);
	}
}
