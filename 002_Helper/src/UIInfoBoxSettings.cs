/// <summary>
/// Options read by UIInfoBox through its static settings field. The defaults give an OK box with no
/// auto-closure that closes on either action button. The four-argument constructor sets the message
/// type, message, button text and closure period and keeps every other default.
/// </summary>
public class UIInfoBoxSettings
{
	public UIInfoBox.BackgroundTypes BackgroundType;
	public Helper.MessageTypes MessageType;
	public bool AllowCloseButton;
	public System.Action OnButtonClick;
	public System.Action OnRightButtonClick;
	public System.Action OnCloseButtonClick;

	public UIMessageBox.Modes Mode = UIMessageBox.Modes.OK;
	public string Message = string.Empty;
	public string ButtonText = string.Empty;
	public string RightButtonText = string.Empty;
	public string CustomIconPostfix = string.Empty;
	/// <summary>
	/// Any negative value disables auto-closure; 0 closes the box on the first eligible update.
	/// </summary>
	public float AutoClosurePeriod = -1.0f;
	public bool CloseWindowOnActionButtonClick = true;
	public bool CloseWindowOnRightActionButtonClick = true;

	public UIInfoBoxSettings()
	{
	}

	public UIInfoBoxSettings(Helper.MessageTypes messageType,
							 string message,
							 string buttonText,
							 float autoClosurePeriod)
	{
		this.MessageType = messageType;
		this.Message = message;
		this.ButtonText = buttonText;
		this.AutoClosurePeriod = autoClosurePeriod;
	}
}
