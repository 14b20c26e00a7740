using System;
using System.Collections.Generic;

/// <summary>
/// The code lock of a container: the player types digits with the digit buttons; when the code
/// entered matches Code, the window closes and OnEnteredCorrectCode runs. Digits in
/// DigitsWithScuffMark show as worn on the keypad; a player who knows the code sees it.
/// </summary>
public class CodeLockWindow : UIWindow
{
	public static string Code = string.Empty;
	public static List<int> DigitsWithScuffMark = new List<int>();
	public static bool DoesPlayerKnowCode;
	public static Action OnEnteredCorrectCode;

	public UILabel CodeLabel;
	public UILabel HintLabel;
	public UICustomButton CloseButton;

	/// <summary>
	/// The ten digit buttons, 0 to 9.
	/// </summary>
	public UICustomButton[] DigitButtons = new UICustomButton[0];

	private string enteredCode = string.Empty;

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
		for (int i = 0; i < DigitButtons.Length; i++)
		{
			DigitButtons[i].Text = i.ToString();
			DigitButtons[i].UserData = i;
			DigitButtons[i].Phase = DigitsWithScuffMark.Contains(i) ? 1 : 0;
			DigitButtons[i].onClickAction = onDigitButtonClick;
		}
		HintLabel.text = DoesPlayerKnowCode ? Code : string.Empty;
		CodeLabel.text = string.Empty;
	}

	private void onDigitButtonClick(UICustomButton button)
	{
		enteredCode += ((int)button.UserData).ToString();
		CodeLabel.text = enteredCode;
		if (enteredCode == Code)
		{
			if (OnEnteredCorrectCode != null)
			{
				UIWindowsManager.OnAnimationsEnd = OnEnteredCorrectCode;
				OnEnteredCorrectCode = null;
			}
			Close(AnimationTypes.FADE_AND_SCALE);
		}
		else if (enteredCode.Length >= Code.Length)
		{
			// A wrong code is cleared for the next try.
			enteredCode = string.Empty;
		}
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		OnEnteredCorrectCode = null;
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
