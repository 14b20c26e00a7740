/*
 * Shows one task-list row for whichever of four sources was assigned last. Every setter first
 * calls Reset, which nulls all four fields and blanks both labels, so at most one source is held
 * at a time. Assigning null therefore leaves an empty row, and a non-null value fills the labels
 * through show, which turns null texts into empty strings.
 */
using UnityEngine;

/// <summary>
/// One row of the game menu's task list: a global task, a quest task, an adventure or an adventure
/// requirement (title and description), or an empty row.
/// </summary>
public class UIMenuTaskItem : UIControl
{
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;

	private GlobalTaskData currentGlobalTask;
	private QuestTaskData currentQuestTask;
	private MapDescription currentAdventure;
	private AdventureRequirement currentAdventureRequirement;

	public GlobalTaskData CurrentGlobalTask
	{
		get { return currentGlobalTask; }
		set
		{
			Reset();
			currentGlobalTask = value;
			if (value != null)
				show(value.Title, value.Description);
		}
	}

	public QuestTaskData CurrentQuestTask
	{
		get { return currentQuestTask; }
		set
		{
			Reset();
			currentQuestTask = value;
			if (value != null)
				show(value.Title, value.Description);
		}
	}

	public MapDescription CurrentAdventure
	{
		get { return currentAdventure; }
		set
		{
			Reset();
			currentAdventure = value;
			if (value != null)
			{
				// The locale keys are built from the map's identifier string: a value X gives
				// "Adventures/X/Title" and "Adventures/X/Description". Only the description has
				// its literal \n turned into line breaks.
				string adventureType = MapIdentifiers.S.GetValue(value.ID);
				show(Locale.Instance.Get("Adventures/" + adventureType + "/Title"),
					 Locale.Instance.Get("Adventures/" + adventureType + "/Description").Replace("\\n", "\n"));
			}
		}
	}

	public AdventureRequirement CurrentAdventureRequirement
	{
		get { return currentAdventureRequirement; }
		set
		{
			Reset();
			currentAdventureRequirement = value;
			// A requirement has only a title, so the description label stays empty.
			if (value != null)
				show(value.Title, string.Empty);
		}
	}

	/// <summary>
	/// Same effect as Reset: a blank row that holds no source.
	/// </summary>
	public void ShowFakeEmptyElement()
	{
		Reset();
	}

	public void Reset()
	{
		currentGlobalTask = null;
		currentQuestTask = null;
		currentAdventure = null;
		currentAdventureRequirement = null;
		TitleLabel.text = string.Empty;
		DescriptionLabel.text = string.Empty;
	}

	private void show(string title, string description)
	{
		TitleLabel.text = title ?? string.Empty;
		DescriptionLabel.text = description ?? string.Empty;
	}
}
