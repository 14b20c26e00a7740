using UnityEngine;

/// <summary>
/// A button of the HUD's quest list: shows a quest's title on a background that fits the title.
/// </summary>
public class UIQuestButton : UICustomButton
{
	/// <summary>
	/// Room left and right of the title on the background.
	/// </summary>
	public int TextPadding = 24;

	private QuestTaskData currentQuest;

	public QuestTaskData CurrentQuest
	{
		get
		{
			return currentQuest;
		}
		set
		{
			currentQuest = value;
			Text = currentQuest != null ? currentQuest.Title : string.Empty;
			UILabel label = GetLabel(0);
			if (label != null)
			{
				BackgroundWidth = Mathf.RoundToInt(label.printedSize.x) + TextPadding * 2;
			}
		}
	}

	/// <summary>
	/// The width of the background (and of the click area).
	/// </summary>
	public int BackgroundWidth
	{
		get
		{
			return GetSprite(0).width;
		}
		set
		{
			GetSprite(0).width = value;
			BoxCollision.size = new Vector2(value, BoxCollision.size.y);
		}
	}
}
