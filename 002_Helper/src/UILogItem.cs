/*
 * Fills one log row from a LogEntry. The three quest entry types take their text from UI helpers
 * or from a quest task generated for the current player, and every other type takes its text from
 * the locale by key. The row's icon is loaded by message type, and OnDestroy releases that texture
 * through UITexturesManager.
 */
using UnityEngine;

/// <summary>
/// One row of the log: the entry's text and the icon of its message type.
/// </summary>
public class UILogItem : UIControl
{
	public UILabel TextLabel;
	public UITexture DynamicTexture;

	public void SetData(LogEntry entry)
	{
		// A null entry only blanks the text; whatever icon an earlier SetData loaded stays on
		// DynamicTexture.
		if (entry == null)
		{
			TextLabel.text = string.Empty;
			return;
		}
		string text;
		switch (entry.EntryType)
		{
			case LogEntry.EntryTypes.QUEST_TASK_CONCLUSION:
				text = UI.GetQuestCompletionMessage(entry.ID);
				break;
			case LogEntry.EntryTypes.QUEST_TASK_DESCRIPTION:
				text = QuestTasksSettings.S.GetQuestDescriptor(entry.ID).GenerateTask(GameClient.player, false).Description;
				break;
			case LogEntry.EntryTypes.QUEST_TASK_DELIVERY_MESSAGE:
				text = UI.GetQuestDeliveryMessage(entry.ID);
				break;
			default:
				text = Locale.Instance.Get(entry.MessageLocalizationKey);
				break;
		}
		// Stored texts mark line breaks with a literal backslash followed by n, and these become
		// real newlines here; a null lookup shows as an empty label.
		TextLabel.text = (text ?? string.Empty).Replace("\\n", "\n");
		UI.LoadInfoTexture(DynamicTexture, entry.MessageType);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}
}
