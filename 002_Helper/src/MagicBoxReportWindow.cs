using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Окно отчета о полученных из диплодока предметах.
/// </summary>
public class MagicBoxReportWindow : UIWindow
{
	// Юджишные объекты.
	/// <summary>
	/// Кнопка закрытия окна.
	/// </summary>
	public UICustomButton CloseButton;
	/// <summary>
	/// Основная кнопка действия.
	/// </summary>
	public UICustomButton ActionButton;
	/// <summary>
	/// Шапка окна.
	/// </summary>
	public UISprite Header;
	/// <summary>
	/// Основа окна.
	/// </summary>
	public UISprite Background;
	/// <summary>
	/// Подсветка окна.
	/// </summary>
	public UISprite Hilight;
	/// <summary>
	/// Лэйбл шапки окна.
	/// </summary>
	public UILabel HeaderLabel;
	/// <summary>
	/// Лейбл "Полученные товары"
	/// </summary>
	public UILabel ContentsGroupLabel;
	/// <summary>
	/// Основная группа петов/автомобилей.
	/// </summary>
	public UIControlsGroup FirstContentsGroup;
	/// <summary>
	/// Дополнительная группа петов/автомобилей.
	/// </summary>
	public UIControlsGroup SecondContentsGroup;
	/// <summary>
	/// Префаб элемента группы.
	/// </summary>
	public GameObject ContentsGroupPrefab;

	/// <summary>
	/// Область обработки событий.
	/// </summary>
	private BoxCollider2D BoxCollision;

	/// <summary>
	/// Набор гарантированных предметов.
	/// </summary>
	private HashSet<int> guaranteedItemsSet = new HashSet<int>();

	/// <summary>
	/// Ключ - ID предмета, данные - кол-во.
	/// </summary>
	public static Dictionary<int, int> GivenItemsMap;
	/// <summary>
	/// Текущий товар.
	/// </summary>
	public static Item CurrentItem = null;
	
	/// <inheritdoc/>
	protected override void Awake()
	{
		base.Awake();

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		ActionButton.onClickAction = onActionButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;
		
		// CurrentItem must be set before the window is created, because the header reads its title
		// here.
		HeaderLabel.text = CurrentItem.Title;
		ContentsGroupLabel.text = Locale.Instance.Get("UI/MysteryBox/GivenItems");
	}
	
	// Use this for initialization
	void Start ()
	{
		ActionButton.Text = Locale.Instance.Get("UI/SurvivalWindow/FirstHeader");

		// Only openable quest items fill the groups. For any other item the window shows just the
		// header and buttons.
		OpenableQuestItem item = CurrentItem as OpenableQuestItem;
		if (item != null) 
		{
			// The background frame is picked by box type.
			Background.Phase = (int)item.BoxType;

			// Only the first drop list decides what counts as guaranteed. This must run before
			// both fills, which depend on the set.
			prepareGuaranteedItemsSet(item.FirstDropListID);

			fillContentsGroup(true);
			fillContentsGroup(false);
		}
	}

	/// <summary>
	/// Подготавливает набор гарантированных предметов.
	/// </summary>
	private void prepareGuaranteedItemsSet(int dropListID)
	{
		if (DropListsManager.S.DropListsMap.ContainsKey(dropListID)) 
		{
			DropList dropList = DropListsManager.S.DropListsMap[dropListID];
			if (dropList != null) 
			{
				for (int i = 0; i < dropList.VariantsList.Count; ++i)
				{
					DropListVariant dropListVariant = dropList.VariantsList[i];
					LootGroup lootGroup = LootGroupsManager.S.GetLootGroup(dropListVariant.GroupID);
					if (lootGroup != null) 
					{
						for (int j = 0; j < lootGroup.VariantsList.Count; ++j)
						{
							LootGroupVariant lootGroupVariant = lootGroup.VariantsList[j];
							// The set already ignores duplicates, so this check only skips the
							// source-type test for IDs seen before.
							if (guaranteedItemsSet.Contains(lootGroupVariant.EntityID))
							{
								// Предмет уже есть в наборе гарантированных предметов.
								continue;
							}

							// Only building and shop sources are taken. Other source types never
							// enter the set.
							if (lootGroupVariant.SourceType == LootGroupVariant.SourceTypes.BUILDING ||
							    lootGroupVariant.SourceType == LootGroupVariant.SourceTypes.SHOPS)
							{
								guaranteedItemsSet.Add(lootGroupVariant.EntityID);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Заполняет группу элементов предметами.
	/// </summary>
	/// <param name="bGuaranteed">Флаг естественности выпадения предметов.
	/// false - заполнение типа "вероятно".
	/// true - заполнение типа "гарантированно".</param>
	private void fillContentsGroup(bool bGuaranteed)
	{
		// The same map is walked twice: one pass takes the guaranteed IDs, the other takes the
		// rest, so each item appears in exactly one group.
		UIControlsGroup group = bGuaranteed ? FirstContentsGroup : SecondContentsGroup;
		int cnt = 0;	// Количество объектов внутри группы.

		foreach (KeyValuePair<int, int> givenItem in GivenItemsMap) 
		{
			bool bIsItemGuaranteed = guaranteedItemsSet.Contains(givenItem.Key);
			if (bIsItemGuaranteed != bGuaranteed) 
			{
				// Не тот предмет в этом списке гарантированных предметов.
				continue;
			}

			// Предмет в магазине.
			Item item = ShopsManager.S.GetAnyShopItem(givenItem.Key);
			if (item == null) 
			{
				// Артефакт.
				item = ArtifactsDescriptions.S.GetItemByID(givenItem.Key);
			}
			
			if (item == null)
			{
				continue;
			}
			
			UICustomButton button = UI.AddUIObject<UICustomButton>(group.CachedGameObject, ContentsGroupPrefab);

			button.DynamicIconSubFolder = "Items";
			button.DynamicIcon = item.IconName;
			// The caption is the amount received.
			button.Text = givenItem.Value.ToString();
			// The lambda captures this iteration's item local, so each button opens its own item.
			button.onClickAction = (UICustomButton b) => {
				
				UI.ShowItemInformationWindow(item);
			};

			++cnt;
			// A group holds at most seven buttons. Any further items are dropped with a warning.
			if (cnt >= 7) 
			{
				Debug.LogWarning("Can't add magix box item - not enough space!");
				break;
			}
		}

		// Buttons are laid out once, after they have all been added.
		group.Reposition(true);
	}

	/// <inheritdoc/>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// These statics are the window's input. Clearing them keeps a later window from reusing
		// them.
		CurrentItem = null;
		GivenItemsMap = null;
	}

	/// <inheritdoc/>
	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		
		base.onScreenResize();
	}

	/// <summary>
	/// Главная кнопка действия.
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
	/// Подготавливает объекты с анимацией закрытия окна.
	/// </summary>
	public override void Close(AnimationTypes animationType)
	{
		base.Close(animationType);
	}
}
