using UnityEngine;


/// <summary>
/// Окно внутриигровых настроек для десктопа.
/// </summary>
public class MenuSettingsWindowWrapper_PC : UIWindow
{	
	// Юджишные объекты.
	/// <summary>
	/// Шапка окна.
	/// </summary>
	public UISprite Header;
	/// <summary>
	/// Подсветка окна.
	/// </summary>
	public UISprite Hilight;
	/// <summary>
	/// Лэйбл шапки окна.
	/// </summary>
	public UILabel HeaderLabel;
	/// <summary>
	/// Кнопка закрытия окна.
	/// </summary>
	public UICustomButton CloseButton;

	/// <summary>
	/// Плейсхолдер для встраиваемого окна настроек.
	/// </summary>
	public GameObject SettingsWindowPlaceholder;

	/// <summary>
	/// Область обработки событий.
	/// </summary>
	private BoxCollider2D BoxCollision;

	/// <summary>
	/// Встраиваемый экземпляр окна внутриигровых настроек PC.
	/// </summary>
	private MenuSettingsWindow_PC embeddedWindowInstance;
	
	/// <inheritdoc/>
	protected override void Awake()
	{
		base.Awake();

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		HeaderLabel.text = Locale.Instance.Get("UI/Settings/Header");

		CloseButton.onClickAction = onCloseButtonClick;

		// The prefab path is built from the type name, so the prefab has to be named after the
		// class.
		string prefabAddress = "UI/Windows/" + typeof(MenuSettingsWindow_PC).ToString();
		GameObject windowPrefab = Resources.Load<GameObject>(prefabAddress);

		Transform spTransform = SettingsWindowPlaceholder.transform;
        // The placeholder is moved to zero so the child is created without an offset. The saved
        // position is applied to the child at the end.
        Vector3 savedPos = spTransform.localPosition;
        spTransform.localPosition = Vector3.zero;
        embeddedWindowInstance = UI.AddUIObject<MenuSettingsWindow_PC>(SettingsWindowPlaceholder, windowPrefab);
		
		UIAnchor anchor = embeddedWindowInstance.GetComponentInChildren<UIAnchor>();
		// The anchor is started now so its layout is in place before the child is moved.
		anchor.ForceStart();
		// The build version label is hidden in the embedded copy.
		embeddedWindowInstance.BuildVersionLabel.Visible = false;

        // The sliders are given the negated placeholder offset, so dragging stays lined up with
        // the pointer after the shift.
        embeddedWindowInstance.AmbientSoundsVolumeSlider.SetAdditionalDragDelta(-savedPos.x);
        embeddedWindowInstance.MusicVolumeSlider.SetAdditionalDragDelta(-savedPos.x);
        // The mouse sensitivity slider may be absent, so it is the only one checked for null.
        if (embeddedWindowInstance.MouseSensitivitySlider != null)
        {
            embeddedWindowInstance.MouseSensitivitySlider.SetAdditionalDragDelta(-savedPos.x);
        }
        embeddedWindowInstance.VisibilityDistanceSlider.SetAdditionalDragDelta(-savedPos.x);
        embeddedWindowInstance.GrassVisibilityDistanceSlider.SetAdditionalDragDelta(-savedPos.x);

        // The embedded window is moved to the position the placeholder had.
        Useful.RepositionXY(embeddedWindowInstance.CachedTransform, savedPos.x, savedPos.y, true);
   }
	
	/// <inheritdoc/>
	protected override void onScreenResize()
	{
		// Hilight is checked first because resize can arrive when it is missing.
		if (Hilight != null)
		{
			Hilight.width = UIRoot.Root.activeWidth;
			Hilight.height = UIRoot.Root.activeHeight;
			UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		}
		
		base.onScreenResize();
	}
	
	/// <summary>
	/// Срабатывает когда игрок нажимает кнопку закрытия окна.
	/// </summary>
	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	/// <summary>
	/// Закрытие окна.
	/// </summary>
	public override void Close(AnimationTypes animationType)
	{
		// When a setting needs a restart, the message and the save are run only after the close
		// animation ends.
		if (embeddedWindowInstance.IsRestartNeeded())
		{
			UIWindowsManager.OnAnimationsEnd = delegate{
				UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Settings/RestartNeededMessage"));

				// Сохраняем данные.
				GlobalPlayerData.S.SaveData();
			};
		}

		base.Close(animationType);
	}
}
