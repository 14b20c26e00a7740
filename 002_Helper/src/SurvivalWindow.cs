using UnityEngine;
using CommonNetwork;

/// <summary>
/// Окно данных о неимоверном успешном выживании.
/// </summary>
public class SurvivalWindow : UIWindow
{

    /// <summary>
    /// Кнопка закрытия окна на экране телефона.
    /// </summary>
    public UICustomButton CloseButton;

    /// <summary>
    /// Кнопка закрытия окна.
    /// </summary>
    public UICustomButton ActionButton;

    /// <summary>
    /// Кнопка открытия меню распределения очков умений.
    /// </summary>
    public UICustomButton SpendSkillPointsButton;

    /// <summary>
    /// Кнопка перехода к следующей подсказке о тайном знании.
    /// </summary>
    public UICustomButton NextTipButton;

    /// <summary>
    /// Кнопка, увеличивающая в 2 раза вознаграждения за выживание в текущем дне.
    /// </summary>
    public UICustomButton DoubleRewardsButton;

    /// <summary>
    /// Темно-синяя подложка окна.
    /// </summary>
    public UISprite Hilight;

    /// <summary>
    /// Icon marking unspent skill points; it is shown together with SkillsIndicatorLabel.
    /// </summary>
    public UISprite SkillsIndicatorIcon;

    /// <summary>
    /// Текст с заголовком окна.
    /// </summary>
    public UILabel HeaderLabel;

    /// <summary>
    /// Текст первого заголовка с мыслью по поводу выживания.
    /// </summary>
    public UILabel FirstHeaderLabel;

    /// <summary>
    /// Текст второго заголовка.
    /// </summary>
    public UILabel SecondHeaderLabel;

    /// <summary>
    /// Текст заголовка списка подробной статистики.
    /// </summary>
    public UILabel StatisticsHeaderLabel;

    /// <summary>
    /// Текст заголовка списка советов по выживанию.
    /// </summary>
    public UILabel TipHeaderLabel;

    /// <summary>
    /// Текст с суммой награды в монетах подделки.
    /// </summary>
    public UILabel GoldTokensRewardLabel;

    /// <summary>
    /// Текст с суммой награды в очках навыков.
    /// </summary>
    public UILabel SkillPointsRewardLabel;

    /// <summary>
    /// Текст с суммой награды в кристаллах.
    /// </summary>
    public UILabel CrystalsRewardLabel;

    public UILabel SkillsIndicatorLabel;

    /// <summary>
    /// Текст с подсказкой о тайном знании.
    /// </summary>
    public UILabel TipLabel;

    /// <summary>
    /// Группа для позиционирования дочерних игровых объектов данных о подробной статистике.
    /// </summary>
    public UIControlsGroup StatisticsGroup;

    /// <summary>
    /// Динамическая текстура награды в монетах подделки.
    /// </summary>
    public UITexture GoldTokensRewardDynamicTexture;

    /// <summary>
    /// Динамическая текстура награды в очках умений.
    /// </summary>
    public UITexture SkillPointsRewardDynamicTexture;

    /// <summary>
    /// Динамическая текстура награды в кристаллах.
    /// </summary>
    public UITexture CrystalsRewardDynamicTexture;

    /// <summary>
    /// Префаб игрового объекта для вывода данных о подробной статистике.
    /// </summary>
    public GameObject StatisticPrefab;

    /// <summary>
    /// Действие, выполняемое при закрытии окна выживания.
    /// </summary>
    public static System.Action OnClosed = null;

    /// <summary>
    /// Индекс подсказки о тайном знании на текущей карте.
    /// </summary>
    private int tipIndex = -1;

	private BoxCollider2D BoxCollision;

	/// <summary>
	/// The phone layout changes button shifts and labels, and the optional phone-only controls are
	/// null-checked.
	/// </summary>
	private bool bPhonesResolution = false;

    /// <summary>
    /// Set once the rewards have been doubled. Update then stops toggling the button, so it stays
    /// disabled.
    /// </summary>
    private bool bDoubleRewards;

    /// <summary>
    /// Статическая ссылка на себя для доступа к данному окну после открытия.
    /// </summary>
    public static SurvivalWindow Instance
	{
		get;
		private set;
	}

	protected override void Awake()
	{
		#region Базовый класс
		base.Awake();
		#endregion

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		bool bIsPhoneAspectRatio;
		bPhonesResolution = Useful.IsPhoneResolution(out bIsPhoneAspectRatio);

		ActionButton.onClickAction = onActionButtonClick;
		if (CloseButton != null)
			CloseButton.onClickAction = onCloseButtonClick;
		SpendSkillPointsButton.onClickAction = onSpendSkillPointsButtonClick;
		if (NextTipButton != null)
			NextTipButton.onClickAction = onNextTipButtonClick;

        DoubleRewardsButton.onClickAction = onDoubleRewardsButtonClick;
        DoubleRewardsButton.DynamicIconSubFolder = "Info";
        DoubleRewardsButton.DynamicIcon = "TV";
        DoubleRewardsButton.Text = "x2";

        bool bOfferAllowed = false;
		// The offer needs ads allowed and initialised, a day bonus entry for today, and a mode
		// other than PRIMORDIAL. doubleRewards reads that entry without a null check.
		bOfferAllowed = GameClient.AreAdsAllowed && GameLauncher.IsUnityAdsInitialized && GameClient.S.CanShowAdvertisement(true) &&
			DayBonusesData.S[GameClient.player.PlayerData.Day] != null && GlobalPlayerData.S.CurrentGameMode != GameModes.PRIMORDIAL;
		DoubleRewardsButton.Visible = bOfferAllowed;

        if (!DoubleRewardsButton.Visible)
        {
            // With the ad button hidden, neighbouring buttons and the indicator close the gap: 90
            // px on phones, 30 px otherwise.
            float delta = bPhonesResolution ? 90 : 30;
            UI.RepositionX(SpendSkillPointsButton, SpendSkillPointsButton.CachedTransform.localPosition.x + delta, true);
            UI.RepositionX(ActionButton, ActionButton.CachedTransform.localPosition.x - delta, true);

            UI.RepositionX(SkillsIndicatorIcon, SkillsIndicatorIcon.cachedTransform.localPosition.x + delta, true);
            UI.RepositionX(SkillsIndicatorLabel, SkillsIndicatorLabel.cachedTransform.localPosition.x + delta, true);
        }

        // The button can be visible yet disabled while no ad is available. Update re-enables it
        // once an ad becomes available.
        if (!GameClient.S.IsAdOfferAvailable(true))
            disableDoubleRewardsButton(true);

		HeaderLabel.text = Locale.Instance.Get("UI/HUD/TheDay").Replace("{x}", GameClient.player.PlayerData.Day.ToString());
		FirstHeaderLabel.text = Locale.Instance.Get("UI/SurvivalWindow/FirstHeader");
		SecondHeaderLabel.text = Locale.Instance.Get("UI/SurvivalWindow/SecondHeader");
		if (StatisticsHeaderLabel != null)
			StatisticsHeaderLabel.text = Locale.Instance.Get("UI/SurvivalWindow/StatisticsHeader");
		if (TipHeaderLabel != null)
			TipHeaderLabel.text = Locale.Instance.Get("UI/TipOfTheDay");
		if (TipLabel != null)
			TipLabel.text = UI.GetRandomTipOfTheDay(Useful.GetCurrentMapType(), out tipIndex);

		SkillsIndicatorIcon.Visible = SkillsIndicatorLabel.Visible = false;

		if (UISounds.Instance.DaySurvivedSound != null)
			NGUITools.PlaySound(UISounds.Instance.DaySurvivedSound);

		Instance = this;
	}

	private void Start()
	{
		if (!bPhonesResolution)
			ActionButton.Text = Locale.Instance.Get("UI/SurvivalWindow/Rest");

		SpendSkillPointsButton.Visible = GlobalPlayerData.S.IsStoryMode();
		if (SpendSkillPointsButton.Visible)
		{
			SpendSkillPointsButton.Text = Locale.Instance.Get(
				bPhonesResolution ? "UI/SurvivalWindow/SpendSkillsPointsShort" : "UI/SurvivalWindow/SpendSkillsPoints");
			RefreshSkillsIndicator();
		}
		else
			UI.RepositionX(ActionButton, 0f, true);

		if (StatisticsGroup != null)
		{
			// Eight fixed statistics; each index maps to one case below.
			for (int i = 0; i < 8; i++)
			{
				UICharacteristic statistic = UI.AddUIObject<UICharacteristic>(StatisticsGroup.CachedGameObject, StatisticPrefab);

				string parameter = string.Empty;
				string value = string.Empty;

				switch (i)
				{
					case 0: parameter = "CraftedItems"; value = GameClient.player.PlayerStatistics.CraftedItemsPerDay.ToString(); break;
					case 1: parameter = "KilledMobs"; value = GameClient.player.PlayerStatistics.KilledMobsPerDay.ToString(); break;
					case 2: parameter = "BuiltConstructions"; value = GameClient.player.PlayerStatistics.ConstructionsBuiltPerDay.ToString(); break;
					case 3: parameter = "ChoppedTrees"; value = GameClient.player.PlayerStatistics.DestroyedInteractiveTreesPerDay.ToString(); break;
					case 4: parameter = "CollectedSkillPoints"; value = GameClient.player.PlayerStatistics.CollectedSkillPointsPerDay.ToString(); break;
					case 5: parameter = "CrushedStones"; value = GameClient.player.PlayerStatistics.DestroyedInteractiveStonesPerDay.ToString(); break;
					// Distance is divided by 1000 and shown with one decimal: 2345 becomes "2.3".
					case 6: parameter = "TravelledDistance"; value = (GameClient.player.PlayerStatistics.TravelledDistancePerDay / 1000f).ToString("0.0"); break;
					case 7: parameter = "DestroyedBushes"; value = GameClient.player.PlayerStatistics.DestroyedInteractiveBushesPerDay.ToString(); break;
				}

				statistic.NameLabel.text = Locale.Instance.Get("UI/SurvivalWindow/Statistics/" + parameter + "/Prefix");
				statistic.ValueLabel.text = value;
				statistic.OldValueLabel.text = Locale.Instance.Get("UI/SurvivalWindow/Statistics/" + parameter + "/Postfix");
			}
		}

		// PRIMORDIAL mode gets no day bonuses, so gold and crystal rewards are hidden. Skill
		// points come from the pooled value and do not use bonuses.
		DayData bonuses = GlobalPlayerData.S.CurrentGameMode != GameModes.PRIMORDIAL ? DayBonusesData.S[GameClient.player.PlayerData.Day] : null;
		showReward(SpecialItem.Types.GOLD_TOKENS, bonuses);
		showReward(SpecialItem.Types.SKILL_POINTS, bonuses);
		showReward(SpecialItem.Types.CRYSTALS, bonuses);

		if (StatisticsGroup != null)
			StatisticsGroup.Reposition(true);
	}

    protected override void Update()
    {
        base.Update();

        if (!bDoubleRewards)
        {
            bool bDisable = !GameClient.S.IsAdOfferAvailable(true);
            if (bDisable != DoubleRewardsButton.IsDisabled)
                disableDoubleRewardsButton(bDisable);
        }
    }

    private void disableDoubleRewardsButton(bool bDisable)
    {
        DoubleRewardsButton.IsDisabled = bDisable;
        DoubleRewardsButton.GetTexture().color = bDisable ? Color.gray : Color.white;
        DoubleRewardsButton.GetLabel().color = bDisable ? Color.gray : Color.white;
    }

    /// <summary>
    /// Показать награду указанного типа с учётом удвоения из заданных бонусов за текущий день.
    /// </summary>
    /// <param name="rewardType">Тип награды.</param>
    /// <param name="bonuses">Данные о бонусах за текущий день.</param>
	/// <param name="bDoubleRewards">Удвоить награду.</param>
    private void showReward(SpecialItem.Types rewardType, DayData bonuses, bool bDoubleRewards = false)
	{
		UILabel label = null;
		UITexture icon = null;
		string iconPath = string.Empty;
		int reward = 0;

		switch (rewardType)
		{
			case SpecialItem.Types.CRYSTALS: label = CrystalsRewardLabel; icon = CrystalsRewardDynamicTexture; iconPath = "crystal"; reward = bonuses != null ? bonuses.GetCrystals() : 0; break;
			case SpecialItem.Types.GOLD_TOKENS: label = GoldTokensRewardLabel; icon = GoldTokensRewardDynamicTexture; iconPath = "golden_token"; reward = bonuses != null ? bonuses.GetGoldTokens() : 0; break;
			case SpecialItem.Types.SKILL_POINTS: label = SkillPointsRewardLabel; icon = SkillPointsRewardDynamicTexture; iconPath = "skill_points"; reward = GameClient.player.PlayerData.DaySurvivalReportPooledSkillPoints; break;
		}

		// A zero reward hides both icon and label instead of showing "0".
		if (reward > 0)
		{
            if (bDoubleRewards)
                reward *= 2;

			UI.LoadDynamicTexture(icon, "/Items/" + iconPath);
			label.text = reward.ToString();
		}
		else
		{
			icon.Visible = false;
			label.Visible = false;
		}
	}

	protected override void OnDestroy()
	{
		#region Базовый класс
		base.OnDestroy();
		#endregion

		UITexturesManager.Unload(GoldTokensRewardDynamicTexture);
		UITexturesManager.Unload(SkillPointsRewardDynamicTexture);
		UITexturesManager.Unload(CrystalsRewardDynamicTexture);

		Instance = null;
	}

	/// <summary>
	/// Подстроиться под новое разрешение экрана.
	/// </summary>
	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		#region Базовый класс
		base.onScreenResize();
		#endregion
	}

	/// <summary>
	/// Обновить индикатор доступных очков умений.
	/// </summary>
	public void RefreshSkillsIndicator()
	{
		if (SpendSkillPointsButton.Visible)
		{
			int unspentPoints = Useful.GetAvailableSkillsCount();
			// The button is disabled when nothing can be spent. The indicator count is updated
			// only when positive and is otherwise hidden.
			SpendSkillPointsButton.IsDisabled = unspentPoints == 0;
			if (unspentPoints > 0)
				SkillsIndicatorLabel.text = unspentPoints.ToString();
			SkillsIndicatorIcon.Visible = unspentPoints > 0;
			SkillsIndicatorLabel.Visible = unspentPoints > 0;
		}
	}

	private void onActionButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onSpendSkillPointsButtonClick(UICustomButton button)
	{
		UIWindowsManager.OpenWindow<StoryModeSkillsWindow>(AnimationTypes.FADE_AND_SCALE);
	}

	/// <summary>
	/// Реакция на щелчок по кнопке перехода к следующей подсказке о тайном знании.
	/// </summary>
	/// <param name="button">Кнопка, вызвавшая действие.</param>
	private void onNextTipButtonClick(UICustomButton button)
	{
		// GetTipOfTheDay takes the index by ref, so it may change it, for example wrapping past
		// the last tip.
		tipIndex++;
		TipLabel.text = UI.GetTipOfTheDay(Useful.GetCurrentMapType(), ref tipIndex);
	}

    /// <summary>
    /// Реакция на щелчок по кнопке просмотра рекламного ролика и удвоение полученных за текущий день наград.
    /// </summary>
    /// <param name="button">Кнопка, вызвавшая действие.</param>
    private void onDoubleRewardsButtonClick(UICustomButton button)
    {
        // doubleRewards runs when the ad completes. The callback treats bSkipped false as no ad
        // being offered and true as cancelled by the player.
        Useful.ShowAdvertisement(true, doubleRewards, delegate(bool bSkipped)
        {
            if (!bSkipped)
            {
                UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/NoAdOffer"));
                AnalyticsEventsManager.TrackAdEvent(AdEventTypes.DAILY_BONUS_DOUBLING, AdEventStatusTypes.NO_OFFER);
            }
            else
                AnalyticsEventsManager.TrackAdEvent(AdEventTypes.DAILY_BONUS_DOUBLING, AdEventStatusTypes.AD_CANCELLED);
        });
    }

    /// <summary>
    /// Удвоить полученные сегодня награды.
    /// </summary>
    private void doubleRewards()
    {
        DayData dayBonus = DayBonusesData.S[GameClient.player.PlayerData.Day];
        showReward(SpecialItem.Types.GOLD_TOKENS, dayBonus, true);
        showReward(SpecialItem.Types.SKILL_POINTS, dayBonus, true);
        showReward(SpecialItem.Types.CRYSTALS, dayBonus, true);

		// The pooled amounts are granted again, so the player ends with twice the day's rewards;
		// the labels above show the doubled totals.
		if (GameClient.player.PlayerData.DaySurvivalReportPooledSkillPoints > 0)
            GameClient.player.PlayerData.AddSkillPoints(GameClient.player.PlayerData.DaySurvivalReportPooledSkillPoints, CurrencyChangeReason.SYSTEM_COMPENSATION, false, true);
        if (dayBonus.GetGoldTokens() > 0)
            GameClient.player.PlayerData.AddGoldTokens(dayBonus.GetGoldTokens(), CurrencyChangeReason.SYSTEM_COMPENSATION, false);
        if (dayBonus.GetCrystals() > 0)
            GameClient.player.PlayerData.AddCrystals(dayBonus.GetCrystals(), CurrencyChangeReason.SYSTEM_COMPENSATION, false);

        RefreshSkillsIndicator();
        disableDoubleRewardsButton(true);
        // Set last, after the button is disabled, so Update no longer re-enables it.
        bDoubleRewards = true;
        AnalyticsEventsManager.TrackAdEvent(AdEventTypes.DAILY_BONUS_DOUBLING, AdEventStatusTypes.AD_SHOWN);
    }

    public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		#region Базовый класс
		base.Close(animationType);
		#endregion
	}
}
