using System;

/// <summary>
/// Asks for an amount between MinAmount and MaxAmount (starting at Amount) with minus and plus
/// buttons. OK keeps the amount chosen, cancel sets it to 0; OnClosed runs once the window has closed.
/// When ShowConfirmation is set, OK first asks with the ConfirmationLocalizationKey message.
/// </summary>
public class AmountSelectorWindow : UIWindow
{
	public static int Amount;
	public static int MinAmount;
	public static int MaxAmount;
	public static int ItemWeight;
	public static int FreeStorageSpace;
	public static float ThermalPower;
	public static BetterList<Item> ItemsList;
	public static bool ShowConfirmation;
	public static string ConfirmationLocalizationKey = string.Empty;
	public static GlobalPlayerData.Tips ConfirmationType;
	public static Action OnClosed;

	public UILabel AmountLabel;
	public UICustomButton MinusButton;
	public UICustomButton PlusButton;
	public UICustomButton OkButton;
	public UICustomButton CancelButton;

	protected override void Awake()
	{
		base.Awake();
		MinusButton.onClickAction = onMinusButtonClick;
		PlusButton.onClickAction = onPlusButtonClick;
		OkButton.onClickAction = onOkButtonClick;
		CancelButton.onClickAction = onCancelButtonClick;
		setAmount(Amount);
	}

	public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		base.Close(animationType);
	}

	private void setAmount(int amount)
	{
		Amount = UnityEngine.Mathf.Clamp(amount, MinAmount, UnityEngine.Mathf.Max(MinAmount, MaxAmount));
		AmountLabel.text = Amount.ToString();
		MinusButton.IsDisabled = Amount <= MinAmount;
		PlusButton.IsDisabled = Amount >= MaxAmount;
	}

	private void onMinusButtonClick(UICustomButton button)
	{
		setAmount(Amount - 1);
	}

	private void onPlusButtonClick(UICustomButton button)
	{
		setAmount(Amount + 1);
	}

	private void onOkButtonClick(UICustomButton button)
	{
		if (ShowConfirmation)
		{
			// The confirmation box opens over this window; Yes closes this one with the amount.
			UI.ShowConfirmationMessageBox(Locale.Instance.Get(ConfirmationLocalizationKey), () => Close(AnimationTypes.FADE_AND_SCALE));
			return;
		}
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onCancelButtonClick(UICustomButton button)
	{
		Amount = 0;
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
