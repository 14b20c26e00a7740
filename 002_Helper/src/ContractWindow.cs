/// <summary>
/// The window of a contract (a quest task): offered, active, to confirm, completed or checked.
/// </summary>
public class ContractWindow : UIWindow
{
	public enum Modes
	{
		NEW = 0,
		ACTIVE,
		CONFIRMATION,
		COMPLETION,
		STATUS_CHECK
	}

	public static QuestTaskData Contract;
	public static Modes Mode;

	public UILabel HeaderLabel;
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UICustomButton ActionButton;
	public UICustomButton CloseButton;

	private Modes mode;

	protected override void Awake()
	{
		base.Awake();
		mode = Mode;
		CloseButton.onClickAction = onCloseButtonClick;
		HeaderLabel.text = Locale.Instance.Get("UI/Contract/" + mode);
		TitleLabel.text = Contract != null ? Contract.Title : string.Empty;
		DescriptionLabel.text = Contract != null ? Contract.Description : string.Empty;
		// A contract offered for confirmation is taken with the action button, a finished one is
		// completed with it or the close button; the other modes only inform, and their action
		// button closes the window.
		ActionButton.Text = Locale.Instance.Get(mode == Modes.CONFIRMATION ? "UI/Contract/Take" : "UI/Global/Ok");
		ActionButton.onClickAction = onActionButtonClick;
	}

	private void onActionButtonClick(UICustomButton button)
	{
		if (mode == Modes.CONFIRMATION && Contract != null)
		{
			Player player = GameClient.player;
			QuestTaskDescriptor descriptor = QuestTasksSettings.S.GetQuestDescriptor(Contract.ID);
			player.tasksManager.RegisterQuestTask(descriptor, Contract);
			player.tasksManager.ProcessCustomQuestTaking(descriptor);
			if (HUD.Instance != null)
			{
				HUD.Instance.OnTakeOptionalQuest(Contract);
			}
		}
		else if (mode == Modes.COMPLETION && Contract != null)
		{
			GameClient.player.tasksManager.CompleteQuestTask(Contract);
		}
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		if (mode == Modes.COMPLETION)
		{
			onActionButtonClick(button);
			return;
		}
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
