using System;

/// <summary>
/// What a UIMessageBox shows and what its buttons do. The left button is the first (OK / No) button,
/// the right one the second (Yes) button of the two-button modes.
/// </summary>
public class UIMessageBoxSettings
{
	public UIMessageBox.Modes Mode = UIMessageBox.Modes.OK;
	public UIMessageBox.BackgroundTypes BackgroundType = UIMessageBox.BackgroundTypes.DEFAULT;
	public UIMessageBox.ShadowTypes ShadowType = UIMessageBox.ShadowTypes.DEFAULT;

	public string HeaderText = string.Empty;
	public string Message = string.Empty;
	public string LeftButtonText = string.Empty;
	public string RightButtonText = string.Empty;

	public Action OnLeftButtonClick;
	public Action OnRightButtonClick;

	/// <summary>
	/// When false, the left button runs its callback and the box stays open.
	/// </summary>
	public bool CloseWindowOnLeftButtonClick = true;

	/// <summary>
	/// A button that has no callback cannot be clicked.
	/// </summary>
	public bool MakeButtonWithNoCallbackUnclickable;

	/// <summary>
	/// The left button shows an icon (LeftTextureButtonIconPath/LeftTextureButtonIconName under the UI
	/// textures) beside its text, or centred when CenterLeftTexture is set.
	/// </summary>
	public bool UseLeftTextureButton;
	public bool CenterLeftTexture;
	public string LeftTextureButtonIconPath = "Items";
	public string LeftTextureButtonIconName = string.Empty;

	/// <summary>
	/// A check box under the message ("do not show again"); its state is read through
	/// UIMessageBox.WasCheckBoxChecked.
	/// </summary>
	public bool ShowCheckBox;
	public string CheckBoxText = string.Empty;

	/// <summary>
	/// A negative value means no auto-closure; otherwise the box closes after this many seconds of
	/// real time, as its left button would.
	/// </summary>
	public float AutoClosurePeriod = -1.0f;

	/// <summary>
	/// A tap on the box outside its buttons closes it as its left button would.
	/// </summary>
	public bool AllowClosureViaScreenTap;
}
