using System.Reflection;

/// <summary>
/// The hot keys settings window of the PC version (also embedded in other screens): a row for each
/// key binding of the player, its action and its key.
/// </summary>
public class HotKeysWindow : UIWindow
{
	public UICustomButton CloseButton;
	public UILabel HeaderLabel;
	public UIControlsGroup KeysGroup;
	public UnityEngine.GameObject KeyPrefab;

	protected virtual void Start()
	{
		CloseButton.onClickAction = onCloseButtonClick;
		// An embedded copy is closed by its host, not by its own button.
		CloseButton.Visible = !IsEmbedded();
		HeaderLabel.text = Locale.Instance.Get("UI/HotKeys/Header");
		HotKeySettingsData keys = GlobalPlayerData.S.HotKeySettings;
		foreach (FieldInfo field in typeof(HotKeySettingsData).GetFields())
		{
			UICharacteristic row = UI.AddUIObject<UICharacteristic>(KeysGroup.CachedGameObject, KeyPrefab);
			row.NameLabel.text = Locale.Instance.Get("UI/HotKeys/" + field.Name);
			row.ValueLabel.text = UI.LocalizeHotKey(((HotKeySettingsData.HotKey)field.GetValue(keys)).Code);
		}
		KeysGroup.Reposition(false);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
