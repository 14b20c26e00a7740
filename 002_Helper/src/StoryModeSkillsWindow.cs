using CommonNetwork;
using UnityEngine;

/// <summary>
/// Окно навыков в пророчестве.
/// </summary>
public class StoryModeSkillsWindow : UIWindow
{
	/// <summary>
	/// Фон окна, закрывающий интерфейс ниже.
	/// </summary>
	public UISprite Header;

	/// <summary>
	/// Подложка за списком покупок.
	/// </summary>
	public UISprite Background;

	/// <summary>
	/// Подложка экрана.
	/// </summary>
	public UISprite Hilight;

	/// <summary>
	/// Заголовок списка боевых навыков.
	/// </summary>
	public UISprite PowerSkillsHeader;

	/// <summary>
	/// Заголовок списка выживательских навыков.
	/// </summary>
	public UISprite SurvivalSkillsHeader;

	/// <summary>
	/// Заголовок списка навыков владения оружием.
	/// </summary>
	public UISprite WeaponSkillsHeader;

	/// <summary>
	/// Подложка за списком боевых навыков.
	/// </summary>
	public UISprite PowerSkillsBackground;

	/// <summary>
	/// Подложка за списком выживательских навыков.
	/// </summary>
	public UISprite SurvivalSkillsBackground;

	/// <summary>
	/// Подложка за списком навыков владения оружием.
	/// </summary>
	public UISprite WeaponSkillsBackground;

	/// <summary>
	/// Заголовок окна.
	/// </summary>
	public UILabel HeaderLabel;

	/// <summary>
	/// Текст с количеством доступных игроку очков навыков.
	/// </summary>
	public UILabel PointsLabel;

	/// <summary>
	/// Пояснительный текст о недостватке свободных очков навыков при их покупке.
	/// </summary>
	public UILabel DisclaimerLabel;

	/// <summary>
	/// Заголовок списка боевых навыков.
	/// </summary>
	public UILabel PowerSkillsTitleLabel;

	/// <summary>
	/// Заголовок списка выживательских навыков.
	/// </summary>
	public UILabel SurvivalSkillsTitleLabel;

	/// <summary>
	/// Заголовок списка навыков владения оружием.
	/// </summary>
	public UILabel WeaponSkillsTitleLabel;

	/// <summary>
	/// Надпись, выводимая в случае отсутствия боевых навыков.
	/// </summary>
	public UILabel NoPowerSkillsLabel;

	/// <summary>
	/// Надпись, выводимая в случае отсутствия выживательских навыков.
	/// </summary>
	public UILabel NoSurvivalSkillsLabel;

	/// <summary>
	/// Надпись, выводимая в случае отсутствия навыков владения оружием.
	/// </summary>
	public UILabel NoWeaponSkillsLabel;

	/// <summary>
	/// Кнопка закрытия окна.
	/// </summary>
	public UICustomButton CloseButton;

	/// <summary>
	/// Кнопка закрытия окна на экранах телефонов.
	/// </summary>
	public UICustomButton OkButton;

	/// <summary>
	/// Группа для позиционирования дочерних игровых объектов представлений боевых навыков.
	/// </summary>
	public UIControlsGroup PowerSkillsGroup;

	/// <summary>
	/// Группа для позиционирования дочерних игровых объектов представлений выживательских навыков.
	/// </summary>
	public UIControlsGroup SurvivalSkillsGroup;

	/// <summary>
	/// Группа для позиционирования дочерних игровых объектов представлений навыков владениями оружием.
	/// </summary>
	public UIControlsGroup WeaponSkillsGroup;

	/// <summary>
	/// Панель анимаций покупок.
	/// </summary>
	public UIPanel AnimationPanel;

	/// <summary>
	/// Префаб анимации покупки.
	/// </summary>
	public GameObject AnimatedShopItemPrefab;

	/// <summary>
	/// Префаб представления навыка.
	/// </summary>
	public GameObject SkillItemPrefab;
	
	/// <summary>
	/// Анимированное представление товара.
	/// </summary>
	private AnimatedShopItem animatedShopItem;

	/// <summary>
	/// Синтаксис цвета выделения текста.
	/// </summary>
	private string hilightColor = string.Empty;

	/// <summary>
	/// Минимальная цена навыка в свободных очках навыков среди всех списков.
	/// </summary>
	private int minSkillPrice = -1;

	/// <summary>
	/// Collider that catches taps over the whole screen backdrop; it is resized together with
	/// Hilight.
	/// </summary>
	private BoxCollider2D BoxCollision;

	/// <summary>
	/// Список представлений боевых навыков.
	/// </summary>
	private System.Collections.Generic.List<UIPurgatorySkillItem> powerSkillsList = new System.Collections.Generic.List<UIPurgatorySkillItem>();

	/// <summary>
	/// Список представлений выживательских навыков.
	/// </summary>
	private System.Collections.Generic.List<UIPurgatorySkillItem> survivalSkillsList = new System.Collections.Generic.List<UIPurgatorySkillItem>();

	/// <summary>
	/// Список представлений навыков владения оружием.
	/// </summary>
	private System.Collections.Generic.List<UIPurgatorySkillItem> weaponSkillsList = new System.Collections.Generic.List<UIPurgatorySkillItem>();

	/// <summary>
	/// Действие, выполняемое при закрытии окна покупки навыков в пророчестве.
	/// </summary>
	public static System.Action OnClosed = null;

	protected override void Awake()
	{
		#region Базовый класс
		base.Awake();
		#endregion

		hilightColor = NGUIText.EncodeColor(UIColors.Instance.TaskKeyWordsHilightColor);

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		HeaderLabel.text = Locale.Instance.Get("UI/StoryModeSkills/Header");
		CloseButton.onClickAction = onCloseButtonClick;
		OkButton.onClickAction = onCloseButtonClick;

		PointsLabel.text = string.Format(Locale.Instance.Get("UI/StoryModeSkills/AvailableSkillPoints"), "[" + hilightColor + ']' + GlobalPlayerData.S.SkillPoints + "[-]");
		DisclaimerLabel.text = Locale.Instance.Get("UI/StoryModeSkills/Disclaimer");

		PowerSkillsTitleLabel.text = Locale.Instance.Get("UI/Purgatory/PowerSkillsHeader");
		SurvivalSkillsTitleLabel.text = Locale.Instance.Get("UI/Purgatory/SurvivalSkillsHeader");
		WeaponSkillsTitleLabel.text = Locale.Instance.Get("UI/Purgatory/WeaponSkillsHeader");
		NoPowerSkillsLabel.text = Locale.Instance.Get("UI/Purgatory/NoPowerSkills");
		NoSurvivalSkillsLabel.text = Locale.Instance.Get("UI/Purgatory/NoSurvivalSkills");
		NoWeaponSkillsLabel.text = Locale.Instance.Get("UI/Purgatory/NoWeaponSkills");

		// The secondary map shows four skills per list, the primary map three. This sets both the
		// slot count and whether the layout is widened.
		int numSkills = Useful.GetCurrentMapType() == MapTypes.PRIMARY ? 3 : 4;

		if (numSkills == 4)
		{
			// Увеличить размер подложки на ширину одного представления, чтобы показать 4 представления в одну строку
			BoxCollider2D skillZoneCollider = SkillItemPrefab.GetComponent<BoxCollider2D>();
			float skillItemWidth = skillZoneCollider.size.x;
			// Example: a 130 px item widens the backgrounds by 130 px. The close button moves
			// right by 65 and each group moves left by 65, so the content stays centred.
			float skillItemWidthHalf = Mathf.Round(skillItemWidth * 0.5f);
			int skillItemWidthInt = Mathf.RoundToInt(skillItemWidth);

			Background.width += skillItemWidthInt;
			Header.width += skillItemWidthInt;
			UI.RepositionX(CloseButton, CloseButton.CachedTransform.localPosition.x + skillItemWidthHalf, true);
			expandSkillGroup(PowerSkillsHeader, PowerSkillsBackground, PowerSkillsGroup, skillItemWidthInt, skillItemWidthHalf);
			expandSkillGroup(SurvivalSkillsHeader, SurvivalSkillsBackground, SurvivalSkillsGroup, skillItemWidthInt, skillItemWidthHalf);
			expandSkillGroup(WeaponSkillsHeader, WeaponSkillsBackground, WeaponSkillsGroup, skillItemWidthInt, skillItemWidthHalf);
		}

		// Все три списка выглядят и работают одинаково, поэтому они объединены одним циклом
		for (int i = 0; i < numSkills; i++)
		{
			// Slots are created once here. fillSkillsList only reuses and hides them and never
			// adds more, so skills beyond numSkills in a group are not shown.
			UIPurgatorySkillItem bssi = UI.AddUIObject<UIPurgatorySkillItem>(PowerSkillsGroup.CachedGameObject, SkillItemPrefab);
			powerSkillsList.Add(bssi);

			UIPurgatorySkillItem ssi = UI.AddUIObject<UIPurgatorySkillItem>(SurvivalSkillsGroup.CachedGameObject, SkillItemPrefab);
			survivalSkillsList.Add(ssi);

			UIPurgatorySkillItem wsi = UI.AddUIObject<UIPurgatorySkillItem>(WeaponSkillsGroup.CachedGameObject, SkillItemPrefab);
			weaponSkillsList.Add(wsi);
		}

		PowerSkillsGroup.Reposition(true);
		SurvivalSkillsGroup.Reposition(true);
		WeaponSkillsGroup.Reposition(true);
	}

	/// <summary>
	/// Расширить указанную группу навыков.
	/// </summary>
	/// <param name="header">Фрагмент фона для заголовка списка.</param>
	/// <param name="background">Фрагмент фона для подложки списка.</param>
	/// <param name="skillsGroup">Группа навыков.</param>
	/// <param name="widthDelta">Значение для расширения по ширине.</param>
	/// <param name="widthDeltaHalf">Смещение группы навыков по горизонтали.</param>
	private void expandSkillGroup(UISprite header, UISprite background, UIControlsGroup skillsGroup, int widthDelta, float widthDeltaHalf)
	{
		header.width += widthDelta;
		background.width += widthDelta;
		// The group moves left by half the added width so it stays centred in the widened
		// background.
		Useful.RepositionX(skillsGroup.CachedTransform, skillsGroup.CachedTransform.localPosition.x - widthDeltaHalf, true);
	}

	private void Start()
	{
		OkButton.Text = Locale.Instance.Get("UI/Global/Ok");
		fillSkillsList(Skill.Groups.POWER);
		fillSkillsList(Skill.Groups.SURVIVAL);
		fillSkillsList(Skill.Groups.WEAPON);
	}

	/// <summary>
	/// Points are re-read every frame so the label follows any change, including purchases.
	/// </summary>
	private void LateUpdate()
	{
		PointsLabel.text = string.Format(Locale.Instance.Get("UI/StoryModeSkills/AvailableSkillPoints"), "[" + hilightColor + ']' + GlobalPlayerData.S.SkillPoints + "[-]");
	}

	/// <summary>
	/// Наполнить представлениями навыков из указанной группы.
	/// </summary>
	/// <param name="skillGroup">Группа навыков.</param>
	private void fillSkillsList(Skill.Groups skillGroup)
	{
		MapTypes mapType = Useful.GetCurrentMapType();

		System.Collections.Generic.List<UIPurgatorySkillItem> skillsList = null;

		switch (skillGroup)
		{
			case Skill.Groups.POWER: skillsList = powerSkillsList; break;
			case Skill.Groups.SURVIVAL: skillsList = survivalSkillsList; break;
			case Skill.Groups.WEAPON: skillsList = weaponSkillsList; break;
		}

		int count = 0;

		for (int i = 0; i < PlayerSkills.S.SkillsList.Count; i++)
		{
			Skill skill = PlayerSkills.S.SkillsList[i];

			// A skill is offered only if it is in this group, not yet learned, not locked by level
			// or prerequisite, and supported on the current map.
			if (skill.Group != skillGroup || GlobalPlayerData.S.IsSkillLearned(skill.ID) || skill.IsLockedByPlayerLevel(GameClient.player) || skill.IsLockedByPrerequisiteSkill(GameClient.player) || !skill.SupportedMapTypes.Contains(mapType))
				continue;

            UIPurgatorySkillItem item = count < skillsList.Count ? skillsList[count] : null;
			if (item != null)
			{
				item.Visible = true;
				item.CurrentSkill = skill;
				count++;
			}

			// The minimum price also counts skills that did not fit in a slot. It is never reset,
			// so after a purchase it still holds the lowest price seen since the window opened.
			if (minSkillPrice == -1 || skill.SkillPointsCost < minSkillPrice)
				minSkillPrice = skill.SkillPointsCost;
		}

		switch (skillGroup)
		{
			case Skill.Groups.POWER: NoPowerSkillsLabel.Visible = count == 0; break;
			case Skill.Groups.SURVIVAL: NoSurvivalSkillsLabel.Visible = count == 0; break;
			case Skill.Groups.WEAPON: NoWeaponSkillsLabel.Visible = count == 0; break;
		}

		// Unused slots left over from an earlier fill are hidden.
		for (; count < skillsList.Count; count++)
            skillsList[count].Visible = false;

		bool hasMinSkillPointPrice = minSkillPrice != -1;
		bool hasSkillPointsDefficiency = hasMinSkillPointPrice && GlobalPlayerData.S.SkillPoints < minSkillPrice;

		// Each group's fill rewrites the disclaimer, so the WEAPON call, made last, decides the
		// final text.
		DisclaimerLabel.text = Locale.Instance.Get(hasSkillPointsDefficiency ? "UI/StoryModeSkills/PointsDefficiencyDisclaimer" : "UI/StoryModeSkills/Disclaimer");
		// Red warns that even the cheapest available skill costs more than the points left. With
		// no skills seen at all, the normal text is shown.
		DisclaimerLabel.color = hasSkillPointsDefficiency ? Color.red : Color.white;
	}

	/// <summary>
	/// Коснуться указанного представления навыка с целью его покупки.
	/// </summary>
	/// <param name="control">Представление навыка.</param>
	/// <param name="skill">Покупаемый навык.</param>
	public void PurchaseSkill(UIPurgatorySkillItem control, Skill skill)
	{
		if (GlobalPlayerData.S.SkillPoints < skill.SkillPointsCost)
		{
			UIMessageBox.Show(new UIMessageBoxSettings()
			{
				Mode = UIMessageBox.Modes.OK,
				Message = Locale.Instance.Get("UI/Purgatory/NotEnoughSkillPoints"),
				LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
			});
			return;
		}

		// Lists are rebuilt after learning because the learned skill must disappear and
		// prerequisites may unlock new ones.
		GameClient.player.LearnSkill(skill);
		fillSkillsList(Skill.Groups.POWER);
		fillSkillsList(Skill.Groups.SURVIVAL);
		fillSkillsList(Skill.Groups.WEAPON);

		Vector2 pos = Vector2.zero;
		// Local offsets are summed up to this window to get the start point in window space.
		// Rotation and scale of parents are ignored.
		for (Transform t = control.AnimationStartPoint; t != CachedTransform; t = t.parent)
		{
			pos.x += t.localPosition.x;
			pos.y += t.localPosition.y;
		}

		startPurchaseAnimation(pos, skill);
	}

	/// <summary>
	/// Запустить анимацию покупки навыка.
	/// </summary>
	/// <param name="pos">Локальные координаты представления покупки.</param>
	/// <param name="skill">Покупаемый навык.</param>
	private void startPurchaseAnimation(Vector2 pos, Skill skill)
	{
		if (animatedShopItem == null)
			animatedShopItem = UI.AddUIObject<AnimatedShopItem>(AnimationPanel.cachedGameObject, AnimatedShopItemPrefab);
		
		// A single animation object is reused, so a new purchase cuts off the previous animation.
		animatedShopItem.StopAnimation();

		if (skill.IconName.Length > 0)
			UI.LoadDynamicTexture(animatedShopItem.DynamicTexture, "/Skills/" + skill.IconName);

		Useful.RepositionXY(animatedShopItem.CachedTransform, pos.x, pos.y, true);
		// The target height is half the screen height in logical pixels.
		float netPosY = Screen.height * 0.5f / UIRoot.LogicalMultiplier;
		animatedShopItem.SetVirtualCurrencyCost(CurrencyType.SKILL_POINTS, skill.SkillPointsCost);
		animatedShopItem.StartAnimation(pos.y, netPosY, 0f);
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

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}

		// Нужна проверка на null, потому что это окно могут открыть как с ингейм меню, так и с окна выживания
		if (IngameMenuController.Instance != null)
			IngameMenuController.Instance.RefreshIndicators();
		else if (SurvivalWindow.Instance != null)
			SurvivalWindow.Instance.RefreshSkillsIndicator();

		#region Базовый класс
		base.Close(animationType);
		#endregion
	}
}
