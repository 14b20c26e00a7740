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

	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
		TitleLabel.text = Contract != null ? Contract.Title : string.Empty;
		DescriptionLabel.text = Contract != null ? Contract.Description : string.Empty;
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
