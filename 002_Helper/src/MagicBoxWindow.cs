using System;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;


/// <summary>
/// Окно покупки Диплодока/Морфа.
/// </summary>
public class MagicBoxWindow : UIWindow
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
	/// Фон окна.
	/// </summary>
	public UISprite Background;
	/// <summary>
	/// Подсветка окна.
	/// </summary>
	public UISprite Hilight;
	/// <summary>
	/// Динамическая текстура.
	/// </summary>
	public UITexture DynamicTexture;
	/// <summary>
	/// Лэйбл шапки окна.
	/// </summary>
	public UILabel HeaderLabel;
	/// <summary>
	/// Лейбл информации о содержимом ящика.
	/// </summary>
	public UILabel InfoLabel;
	/// <summary>
	/// Лейбл содержимого первого сорта.
	/// </summary>
	public UILabel FirstContentsGroupLabel;
	/// <summary>
	/// Лейбл содержимого второго сорта.
	/// </summary>
	public UILabel SecondContentsGroupLabel;
	/// <summary>
	/// Лейбл предложения.
	/// </summary>
	public UILabel PropositionLabel;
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
	/// Действие вызываемое после закрытия окна.
	/// </summary>
	private Action onClosed;
	
	/// <summary>
	/// Информация контейнера покупки.
	/// </summary>
	public static IAPContainer Container;
	/// <summary>
	/// Данные продукта покупки.
	/// </summary>
	public static VirtualGood ProductData;
	/// <summary>
	/// Действие вызываемое после покупки товара.
	/// </summary>
	public static Action PurchaseCallback;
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
		
		UI.LoadDynamicTexture(DynamicTexture, "/Items/" + CurrentItem.IconName);
		HeaderLabel.text = CurrentItem.Title;
		InfoLabel.text = string.Format(Locale.Instance.Get("UI/MysteryBox/Info"), CurrentItem.Title);
		FirstContentsGroupLabel.text = Locale.Instance.Get("UI/MysteryBox/PotentialContents1");
		SecondContentsGroupLabel.text = Locale.Instance.Get("UI/MysteryBox/PotentialContents2");
		PropositionLabel.text = Locale.Instance.Get("UI/MysteryBox/Proposition");
	}
	
	// Use this for initialization
	void Start ()
	{
		// The purchase button reads the static container and product, so both must be set before
		// the window starts.
		UI.ConfigurePurchaseButton(ActionButton, Container, ProductData);

		OpenableQuestItem item = CurrentItem as OpenableQuestItem;
		if (item != null) 
		{
			Background.Phase = (int)item.BoxType;
			
			// Each drop list fills its own group: the first list fills the first group, the second
			// list fills the second.
			fillContentsGroup(item.FirstDropListID, FirstContentsGroup);
			fillContentsGroup(item.SecondDropListID, SecondContentsGroup);
		}
	}

	/// <summary>
	/// Заполняет группу элементов предметами.
	/// </summary>
	/// <param name="dropListID">Идентификатор списка выпадания.</param>
	/// <param name="group">Группа элементов.</param>
	private void fillContentsGroup(int dropListID, UIControlsGroup group)
	{
		// This is always false here, so amounts always come from the loot ranges and never from
		// the -1 "no amount" markers.
		bool IS_FIRST_SET = false;

		Dictionary<int, ItemData> itemsMap = new Dictionary<int, ItemData>();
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
							// As in the report window, only building and shop sources are listed.
							if (lootGroupVariant.SourceType == LootGroupVariant.SourceTypes.BUILDING ||
							    lootGroupVariant.SourceType == LootGroupVariant.SourceTypes.SHOPS)
							{
								ItemData itemData = null;
								if (!itemsMap.TryGetValue(lootGroupVariant.EntityID, out itemData)) 
								{
									itemData = new ItemData(IS_FIRST_SET ? -1 : lootGroupVariant.EntityAmountRange[0],
									                               IS_FIRST_SET ? -1 : lootGroupVariant.EntityAmountRange[1]);
									// If the drop-list variant is not certain (probability below
									// 1), the item may not drop at all, so the shown minimum
									// starts at 0.
									if (!IS_FIRST_SET && dropListVariant.Probability < 1.0f) 
									{
										itemData.MinAmount = 0;
									}
									itemsMap.Add(lootGroupVariant.EntityID, itemData);
								}
								else if (!IS_FIRST_SET) 
								{
									// When an ID repeats, each bound becomes the larger of the
									// two. For example, ranges 2-5 and 3-8 give 3-8. A minimum set
									// to 0 above can be raised again by a later range.
									if (lootGroupVariant.EntityAmountRange[0] > itemData.MinAmount) 
									{
										itemData.MinAmount = lootGroupVariant.EntityAmountRange[0];
									}
									if (lootGroupVariant.EntityAmountRange[1] > itemData.MaxAmount) 
									{
										itemData.MaxAmount = lootGroupVariant.EntityAmountRange[1];
									}
								}
							}
						}
					}
				}
			}
		}

		int cnt = 0;	// Количество объектов внутри группы.
		foreach (KeyValuePair<int, ItemData> kv in itemsMap) 
		{
			UICustomButton button = UI.AddUIObject<UICustomButton>(group.CachedGameObject, ContentsGroupPrefab);
			
			// Предмет в магазине.
			Item item = ShopsManager.S.GetAnyShopItem(kv.Key);
			if (item == null) 
			{
				// Артефакт.
				item = ArtifactsDescriptions.S.GetItemByID(kv.Key);
			}
			
			if (item == null)
			{
				continue;
			}

			button.DynamicIconSubFolder = "Items";
			button.DynamicIcon = item.IconName;
			// A minimum of -1 means no amount is shown. Equal bounds show one number, as in "3";
			// otherwise a range is shown, as in "0 - 5".
			if (kv.Value.MinAmount == -1) 
			{
				button.Text = string.Empty;
			}
			else 
			{
				button.Text = (kv.Value.MinAmount == kv.Value.MaxAmount ? kv.Value.MinAmount.ToString() : (kv.Value.MinAmount + " - " + kv.Value.MaxAmount));
			}
			button.onClickAction = (UICustomButton b) => {
				
				UI.ShowItemInformationWindow(item);
			};

			++cnt;
			// At most seven buttons are counted per group.
			if (cnt >= 7) 
			{
				break;
			}
		}

		group.Reposition(true);
	}

	/// <inheritdoc/>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The texture loaded in Awake is unloaded together with the window.
		UITexturesManager.Unload(DynamicTexture);

		CurrentItem = null;
		Container = null;
		ProductData = null;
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
		// Only the purchase button sets this, so closing with the close button does not start a
		// purchase.
		onClosed = PurchaseCallback;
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
		if (onClosed != null) 
		{
			UIWindowsManager.OnAnimationsEnd = PurchaseCallback;
			onClosed = null;
		}
		base.Close(animationType);
	}

	/// <summary>
	/// Класс данных о выпавшем предмете.
	/// </summary>
	internal class ItemData
	{
		/// <summary>
		/// Минимальное кол-во.
		/// </summary>
		public int MinAmount;
		/// <summary>
		/// Максимальное кол-во.
		/// </summary>
		public int MaxAmount;
		
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="minAmount">Минимальное кол-во.</param>
		/// <param name="maxAmount">Максимальное кол-во.</param>
		public ItemData(int minAmount, int maxAmount)
		{
			MinAmount = minAmount;
			MaxAmount = maxAmount;
		}
	}
}
