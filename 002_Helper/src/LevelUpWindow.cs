using System;
using UnityEngine;


/// <summary>
/// Окно выдачи наград за получение нового уровня.
/// </summary>

public class LevelUpWindow : UIWindow
{
	/// <summary>
	/// Список с доступными товарами.
	/// </summary>
	public UIListView AvailableGoodsListView;
	/// <summary>
	/// Список с доступными умениями.
	/// </summary>
	public UIListView AvailableSkillsListView;
	/// <summary>
	/// Список с наградами.
	/// </summary>
	public UIListView RewardsListView;
	/// <summary>
	/// Кнопка закрытия окна.
	/// </summary>
	public UICustomButton CloseButton;
	/// <summary>
	/// Основная кнопка действия.
	/// </summary>
	public UICustomButton ActionButton;
	/// <summary>
	/// Кнопка "Опубликовать на Фейсбук".
	/// </summary>
	public UICheckButton FaceBookButton;
	/// <summary>
	/// Кнопка "Опубликовать в твиттер".
	/// </summary>
	public UICheckButton TwitterButton;
	/// <summary>
	/// Лейбл заголовка.
	/// </summary>
	public UILabel HeaderLabel;
	/// <summary>
	/// Лейбл поздравления.
	/// </summary>
	public UILabel NewLevelLabel;
	/// <summary>
	/// Лейбл с надписью "Уровень".
	/// </summary>
	public UILabel LevelLabel;
	/// <summary>
	/// Цвет в котором будут отображаться уровень.
	/// </summary>
	public Color LevelColor = Color.yellow;
	/// <summary>
	/// Лейбл с надписью "Доступные товары".
	/// </summary>
	public UILabel AvailableGoodsLabel;
	/// <summary>
	/// Лейбл с надписью "Доступные умения".
	/// </summary>
	public UILabel AvailableSkillsLabel;
	/// <summary>
	/// Лейбл с надписью "Награды".
	/// </summary>
	public UILabel RewardsLabel;
	/// <summary>
	/// Лейбл с надписью что товаров за уровень нет.
	/// </summary>
	public UILabel NoGoodsLabel;
	/// <summary>
	/// Лейбл с надписью что наград за победу нет.
	/// </summary>
	public UILabel NoRewardsLabel;
	/// <summary>
	/// Лейбл с надписью что умений за уровень нет.
	/// </summary>
	public UILabel NoSkillsLabel;

    private UIList<UICustomButton, LevelUpWindowListConfigurator> availableGoodsList;
    private UIList<UICustomButton, LevelUpWindowListConfigurator> availableSkillsList;
    private UIList<UICustomButton, RewardsListConfigurator> rewardsList;

    private BoxCollider2D BoxCollision;
	
	/// <summary>
	/// Вызывается при закрытии окна.
	/// </summary>
	public static Action OnClosed = null;
	/// <summary>
	/// Награды за уровень.
	/// </summary>
	public static ItemsStorage ItemRewards;

	/// <inheritdoc/>
	protected override void Awake()
	{
		base.Awake();

		BoxCollision = GetComponent<BoxCollider2D>();

		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

        // Each list gets its own configurator type: goods and skills share one, rewards use
        // another that reports clicks through a callback.
        availableGoodsList = new UIList<UICustomButton, LevelUpWindowListConfigurator>(AvailableGoodsListView);
        availableSkillsList = new UIList<UICustomButton, LevelUpWindowListConfigurator>(AvailableSkillsListView);
        rewardsList = new UIList<UICustomButton, RewardsListConfigurator>(RewardsListView);

		ActionButton.onClickAction = onActionButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;
		
		HeaderLabel.text = Locale.Instance.Get("UI/LevelUp/Header");
		NewLevelLabel.text = Locale.Instance.Get("UI/LevelUp/Disclaimer");
		// Only the level number is colored: NGUI's [rrggbb] tag opens the color and [-] closes it.
		// The level is read once here, so the label shows the level at the time the window wakes.
		LevelLabel.text = Locale.Instance.Get("UI/LevelUp/Level") + " [" + NGUIText.EncodeColor(LevelColor) + "]" + GameClient.player.PlayerData.Level + "[-]";
		AvailableGoodsLabel.text = Locale.Instance.Get("UI/LevelUp/AvailableGoods");
		AvailableSkillsLabel.text = Locale.Instance.Get("UI/LevelUp/AvailableSkills");
		RewardsLabel.text = Locale.Instance.Get("UI/TaskCompletion/Rewards");
		NoGoodsLabel.text = Locale.Instance.Get("UI/LevelUp/NoNewGoods");
		NoRewardsLabel.text = Locale.Instance.Get("UI/LevelUp/NoRewards");
		NoSkillsLabel.text = Locale.Instance.Get("UI/LevelUp/NoNewSkills");
	}

	/// <inheritdoc/>
	private void Start()
	{
		ActionButton.Text = Locale.Instance.Get("UI/Global/Ok");
		fillAvailableGoodsList();
		fillAvailableSkillsList();
		fillRewardsList();
	}

	/// <inheritdoc/>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// ItemRewards is static and is filled before the window opens. Clearing it here keeps the
		// next window from showing the same rewards again.
		ItemRewards = null;
	}

	/// <inheritdoc/>
	protected override void onScreenResize()
	{
		// The collider is resized to the full screen before the base resize so it keeps catching
		// input across the whole screen.
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		base.onScreenResize();
	}

	/// <summary>
	/// Заполняет список с доступными предметами за уровень.
	/// </summary>
	private void fillAvailableGoodsList()
	{
        // The list stays locked while it is rebuilt so that many Add calls run as one batch; it is
        // unlocked only after the last item.
        availableGoodsList.IsLocked = true;

        availableGoodsList.Clear();
		// Shop indices 0 to 4 inclusive, five shops. Only goods whose required level equals the
		// current level are listed, not all goods at or below it.
		for (int j = 0; j <= 4; ++j) 
		{
			ShopData shop = ShopsManager.S.GetShopData(j);
			for(int i = 0; i < shop.ItemsList.size; ++i)
			{
				Item item = shop.ItemsList.buffer[i];
				if (item.ShopInfo.RequiredLevel == GameClient.player.PlayerData.Level) 
				{
					LevelUpWindowListConfigurator config = new LevelUpWindowListConfigurator();
					config.Owner = this;
					config.UniqueID = item;
					config.CurrentItem = item;
					
					availableGoodsList.Add(config);
				}
			}
		}

        availableGoodsList.IsLocked = false;
		// The "no goods" label appears only when no shop item matched the level.
		NoGoodsLabel.Visible = availableGoodsList.ItemsCount == 0;
	}

	/// <summary>
	/// Заполняет список с доступными умениями за уровень.
	/// </summary>
	private void fillAvailableSkillsList()
	{
        availableSkillsList.IsLocked = true;
		
		availableSkillsList.Clear();
		for(int i = 0; i < PlayerSkills.S.SkillsList.Count; ++i)
		{
			Skill skill = PlayerSkills.S.SkillsList[i];
			// As with goods, only skills that unlock at exactly this level are listed.
			if (skill.RequiredLevel == GameClient.player.PlayerData.Level) 
			{
				LevelUpWindowListConfigurator config = new LevelUpWindowListConfigurator();
				config.Owner = this;
				config.UniqueID = skill;
				config.CurrentSkill = skill;
				
				availableSkillsList.Add(config);
			}
		}
		
        availableSkillsList.IsLocked = false;
		NoSkillsLabel.Visible = availableSkillsList.ItemsCount == 0;
	}

	/// <summary>
	/// Заполняет список с наградами за уровень.
	/// </summary>
	private void fillRewardsList()
	{
        rewardsList.IsLocked = true;

        rewardsList.Clear();
		// The rewards are looked up by the player's current level, so this must run after the
		// level has been raised.
		LevelData data = LevelupData.S[GameClient.player.PlayerData.Level];
		// Zero rewards are skipped, so the list holds only non-empty entries in this order:
		// experience, soft currency, hard currency, skill points, then item rewards.
		if (data.ExperienceReward > 0)
		{
			// The experience reward is scaled by a percent multiplier, for example 200 * 150 / 100
			// = 300. The result is cut to an integer.
			int tempBonusExp = (int)((data.ExperienceReward * GameClient.player.PlayerData.ExperienceMultiplier) / 100L);
			SpecialItem expItem = UI.CreateSpecialItem(SpecialItem.Types.EXPERIENCE, tempBonusExp);
			addRewardsListItem(expItem);
		}
		if (data.SoftCurrencyReward > 0)
		{
			SpecialItem goldItem = UI.CreateSpecialItem(SpecialItem.Types.SOFT_CURRENCY, (int)data.SoftCurrencyReward);
			addRewardsListItem(goldItem);
		}
		if (data.HardCurrencyReward > 0)
		{
			SpecialItem crystalItem = UI.CreateSpecialItem(SpecialItem.Types.HARD_CURRENCY, (int)data.HardCurrencyReward);
			addRewardsListItem(crystalItem);
		}
		if (data.SkillPoints > 0)
		{
			SpecialItem skillPointsItem = UI.CreateSpecialItem(SpecialItem.Types.SKILL_POINTS, data.SkillPoints);
			addRewardsListItem(skillPointsItem);
		}
		// Item rewards are optional. When the static is null, only the level rewards above are
		// shown.
		if (ItemRewards != null) 
		{
			for(int i = 0; i < ItemRewards.ItemsCount; ++i)
			{
				addRewardsListItem(ItemRewards[i]);
			}
		}

        rewardsList.IsLocked = false;
		NoRewardsLabel.Visible = rewardsList.ItemsCount == 0;
	}

	/// <summary>
	/// Добавляет награду в список с наградами за уровень.
	/// </summary>
	private bool addRewardsListItem(Item item)
	{
        RewardsListConfigurator config = new RewardsListConfigurator();
        config.UniqueID = item;
        config.CurrentItem = item;
        // Данный обработчик будет вызван когда игрок нажмет на кнопку элемента списка.
        config.ButtonClickCallback = OnItemClick;

        rewardsList.Add(config);
		
		// This always returns true.
		return true;
	}

	/// <summary>
	/// Срабатывает когда игрок нажимает на элемент в списке с наградами.
	/// </summary>
	public void OnItemClick(UICustomButton button)
	{
		// UserData holds either an Item or a Skill, as set by the configurators. Anything that is
		// not an Item is cast to Skill.
		if (button.UserData is Item)
		{
			// Выводим окно с информацией об элементе.
			Item item = (Item)button.UserData;
			
			bool showWindow = true;
			// Не для обычных предметов выводим информацию.
			if (item.Type == Item.Types.SPECIAL)
			{
				SpecialItem specialItem = (SpecialItem)item;
				// Special items get an info window only when they are one of these two extension
				// types. Experience, currency and skill points open nothing.
				showWindow = 
					(specialItem.SpecialType == SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION) ||
						(specialItem.SpecialType == SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION);
			}
			
			if (showWindow)
			{
				UI.ShowItemInformationWindow(item);
			}
		}
		else
		{
			// Выводим окно с описанием умения.
			SkillInfoWindow.CurrentSkill = (Skill)button.UserData;
			UIWindowsManager.OpenWindow<SkillInfoWindow>();
		}
	}

	/// <summary>
	/// Главная кнопка действия в окне.
	/// </summary>
	private void onActionButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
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
		// OnClosed is static and is handed to the window manager to run after the close animation
		// ends. It is cleared so it runs once and does not carry over to the next window.
		if (OnClosed != null) 
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}

		base.Close(animationType);
	}
}
