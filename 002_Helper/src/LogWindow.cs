using System;
using UnityEngine;


/// <summary>
/// Окно "Журнал".
/// </summary>

public class LogWindow : UIWindow
{
	/// <summary>
	/// Список с записями журнала.
	/// </summary>
	public UIListView EntriesListView;

	/// <summary>
	/// Кнопка закрытия окна.
	/// </summary>
	public UICustomButton CloseButton;

	/// <summary>
	/// Заголовок.
	/// </summary>
	public UILabel HeaderLabel;
	/// <summary>
	/// Сообщение "Нет записей".
	/// </summary>
	public UILabel NoEntriesLabel;

	/// <summary>
	/// Список с записями журнала..
	/// </summary>
    private UIList<UILogItem, LogEntriesListConfigurator> entriesList;

	/// <summary>
	/// Область обработки событий.
	/// </summary>
	private BoxCollider2D BoxCollision;
	
	/// <summary>
	/// Вызывается при закрытии окна.
	/// </summary>
	public static Action OnClosed = null;
	/// <summary>
	/// Счетчик кадров анимации.
	/// </summary>
	static int animationTickCount = 0;

	/// <inheritdoc/>
	protected override void Awake()
	{
		base.Awake();

		entriesList = new UIList<UILogItem, LogEntriesListConfigurator>(EntriesListView);
		CloseButton.onClickAction = onCloseButtonClick;
		
		// The window rebuilds whenever the log changes. The handler is removed in OnDestroy, so
		// the player data does not keep a destroyed window.
		GameClient.player.PlayerData.OnLogChange += onLogChange;

		BoxCollision = GetComponent<BoxCollider2D>();

		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
	}

	/// <inheritdoc/>
	private void Start()
	{
		HeaderLabel.text = Locale.Instance.Get("UI/Log/Header");
		NoEntriesLabel.text = Locale.Instance.Get("UI/Log/NoEntries");

		fillEntriesList();
	}

	/// <inheritdoc/>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		GameClient.player.PlayerData.OnLogChange -= onLogChange;
	}

	/// <inheritdoc/>
	protected override void tickAnimation()
	{
		base.tickAnimation();

		// The counter is static, so the toggle below runs on the second animation tick and then
		// stops for the rest of the session.
		if (Useful.IsUIPanelsHackRequired())
		{
			switch(animationTickCount)
			{
			case 0:
				++animationTickCount;
				break;
				
			case 1:
				++animationTickCount;
				// Защита от "черные кнопки".
				EntriesListView.CachedGameObject.SetActive(false);
				EntriesListView.CachedGameObject.SetActive(true);

				for (int i = 0; i < entriesList.ControlsList.size; ++i) 
				{
					UILogItem config = entriesList.ControlsList.buffer[i];
					config.CachedGameObject.SetActive(false);
					config.CachedGameObject.SetActive(true);
				}
				break;
			}
		}
	}

	/// <inheritdoc/>
	protected override void onScreenResize()
	{
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		
		base.onScreenResize();
	}

	/// <summary>
	/// Вызывается при изменении состава записей журнала.
	/// </summary>
	/// <param name="bAddition">
	/// Это добавление или удаление записи.
	/// </param>
	private void onLogChange(bool bAddition)
	{
		// The list is rebuilt in full whether an entry was added or removed, so the flag is not
		// used.
		fillEntriesList();
	}
	
	/// <summary>
	/// Заполняет список записями журнала.
	/// </summary>
	private void fillEntriesList()
	{
		// The scroll position is saved before clearing and restored after refilling, so a log
		// update does not move the player's view.
		entriesList.SaveScrollingPosition();

        entriesList.IsLocked = true;

        // Entries are added in the order they are stored in the player's log.
        entriesList.Clear();
		for (int i = 0; i < GameClient.player.PlayerData.LogEntriesList.size; ++i) 
		{
			LogEntry entry = GameClient.player.PlayerData.LogEntriesList.buffer[i];
			addEntry(entry);
		}

		entriesList.RestoreScrollingPosition();

        entriesList.IsLocked = false;

		// The "no entries" label is shown only for an empty log.
		NoEntriesLabel.Visible = entriesList.ItemsCount == 0;
	}

	/// <summary>
	/// Добавляет запись в список записей журнала.
	/// </summary>
	/// <param name="entry">
	/// Запись.
	/// </param>
	private void addEntry(LogEntry entry)
	{
        LogEntriesListConfigurator config = new LogEntriesListConfigurator();
        config.UniqueID = entry;
        config.Entry = entry;
        
        entriesList.Add(config);
	}

	/// <summary>
	/// Срабатывает когда игрок нажимает кнопку закрытия окна.
	/// </summary>
	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.TOP);
	}

	/// <summary>
	/// Закрытие окна.
	/// </summary>
	public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null) 
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		
		base.Close(animationType);
	}
}
