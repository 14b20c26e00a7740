/*
 * Tracks the world's loot containers (plain boxes, item-locked and code-locked ones), each holding
 * an ItemsStorage that the inventory window shows. Initialize or Load sets the lock fields.
 * OnUpdate, given the player's squared distance, manages the HUD button, vanishing and timed
 * destruction. A click runs TryToOpen, which opens the box, asks for a code, confirms spending a
 * key item, or offers an ad or the shop. open clears the locks, may fill the storage from a drop
 * list, and opens the inventory window at once or leaves it for Update.
 */
using CommonNetwork;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class WarehouseTrigger : Construction
{
	public enum Types
	{
		DEFAULT,
		SIMPLE_BOX,
		LOCKED_BOX,
		CODE_LOCKED_BOX
	}

	/// <summary>
	/// Every awake instance is in this list from Awake to OnDestroy; the static range and count
	/// queries scan it.
	/// </summary>
	public static BetterList<WarehouseTrigger> AllWarehouses = new BetterList<WarehouseTrigger>();

	/// <summary>
	/// Squared once in Awake into sqrVisibilityDistance, so changing it at runtime has no effect on
	/// an existing instance.
	/// </summary>
	public float VisibilityDistance = 10f;

	public float LabelHeightOffset = 1.5f;

	public Types Type;

	/// <summary>
	/// A value of -1 or less means no drop list. While it is 0 or more, canWarehouseWindowBeOpened
	/// refuses, so the window waits until onGeneratedChest resets it.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public int DropListID = -1;

	/// <summary>
	/// Any value above 0 makes the box code-locked. open sets it to 0, so the code is asked for
	/// only once.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public int Code;

	/// <summary>
	/// 0 or more names the item that unlocks the box; open resets it to -1 once the box is opened.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public int RequiredItemID = -1;

	[System.NonSerialized]
	[HideInInspector]
	public int LinkedQuestID = -1;

	[System.NonSerialized]
	[HideInInspector]
	public int CodeItemID = -1;

	/// <summary>
	/// Passed as-is to CodeLockWindow and saved one byte per entry.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public List<int> DigitsWithScuffMark = new List<int>(1);

	[System.NonSerialized]
	[HideInInspector]
	public bool WasOpened;

	[System.NonSerialized]
	[HideInInspector]
	public bool AutoVanish;

	/// <summary>
	/// Lifetime in game hours; a positive value sets destructionTime in Initialize.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public int TTL;

	public bool OfferPurchase = true;

	private ThreeDimensionalButton button;

	private float sqrVisibilityDistance;

	/// <summary>
	/// Absolute Time.time at which the object is destroyed; 0 means no timer, which is why Load
	/// avoids a computed 0.
	/// </summary>
	private float destructionTime;

	/// <summary>
	/// Set when open could not show the window yet; Update retries each frame until it succeeds.
	/// </summary>
	private bool bOpenWarehouseWindow;

	/// <summary>
	/// Guards registration with the player's special objects so ForceSave, Start and Load together
	/// register it at most once.
	/// </summary>
	private bool bLoaded;

	private bool bStarted;

	[System.NonSerialized]
	[HideInInspector]
	public List<int> LinkedIAPItemIDsList;

	[System.NonSerialized]
	[HideInInspector]
	public ItemsStorage Warehouse;

	/// <summary>
	/// Written first by Save; Load reads each later field only if the stored version is high
	/// enough.
	/// </summary>
	private static byte version = 6;

	private static System.Action<bool> tx;

    /// <summary>
    /// Distances are horizontal: the player's y is replaced by the box's y, so a box 3 units away
    /// and 10 units above gives 9. Manually placed boxes and boxes whose Start has not run are
    /// skipped.
    /// </summary>
    public static void GetWarehouses(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < AllWarehouses.size; i++)
		{
			WarehouseTrigger warehouseTrigger = AllWarehouses[i];
			if (!warehouseTrigger.IsPlacedManually && warehouseTrigger.bStarted)
			{
				position.y = warehouseTrigger.CachedTransform.position.y;
				float sqrMagnitude = (position - warehouseTrigger.CachedTransform.position).sqrMagnitude;
				if (sqrMagnitude >= minSquareDistance && sqrMagnitude <= maxSquareDistance)
				{
					objectsList.Add(new ConstructionData(warehouseTrigger.CachedTransform, sqrMagnitude, ConstructionData.ConstructionTypes.WAREHOUSE, true));
				}
			}
		}
	}

	public static int GetWarehouseCount(int itemID)
	{
		int num = 0;
		for (int i = 0; i < AllWarehouses.size; i++)
		{
			WarehouseTrigger warehouseTrigger = AllWarehouses[i];
			if (warehouseTrigger.ItemID == itemID)
			{
				num++;
			}
		}
		return num;
	}

	public bool HasStarted()
	{
		return bStarted;
	}

	/// <summary>
	/// Registers the object right away instead of waiting for Start, which then sees bLoaded set
	/// and skips its own registration.
	/// </summary>
	public void ForceSave()
	{
		if (!bLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Warehouse);
			bLoaded = true;
		}
	}

	/// <summary>
	/// Copies the lock and loot settings from the WarehouseItem and builds a fresh ItemsStorage.
	/// The item's linked IAP list and scuff-mark digits are copied into lists owned by this
	/// instance.
	/// </summary>
	public override void Initialize(Item item)
	{
		WarehouseItem warehouseItem = (WarehouseItem)item;
		PrefabName = warehouseItem.PrefabName;
		ItemID = warehouseItem.ID;
		AutoVanish = warehouseItem.AutoVanish;
		DropListID = warehouseItem.DropListID;
		RequiredItemID = warehouseItem.RequiredItemID;
		LinkedQuestID = warehouseItem.LinkedQuestID;
		Code = warehouseItem.Code;
		CodeItemID = warehouseItem.CodeItemID;
		TTL = warehouseItem.TTL;
		if (warehouseItem.LinkedIAPItemIDsList != null)
		{
			LinkedIAPItemIDsList = new List<int>(warehouseItem.LinkedIAPItemIDsList.Count);
			LinkedIAPItemIDsList.AddRange(warehouseItem.LinkedIAPItemIDsList);
		}
		else
		{
			LinkedIAPItemIDsList = null;
		}
		DigitsWithScuffMark.Clear();
		DigitsWithScuffMark.AddRange(warehouseItem.DigitsWithScuffMark);
		Warehouse = new ItemsStorage();
		// Derived from the list size at this moment, e.g. with 3 registered boxes the storage gets
		// 10003.
		Warehouse.ServerID = 10000 + AllWarehouses.size;
		Warehouse.ExpirationRateMultiplicator = warehouseItem.ExpirationRateModifier;
		// Withdrawal-only storages get -1 instead of the item's configured limit.
		Warehouse.WeightLimit = warehouseItem.WithdrawalOnly ? (-1) : warehouseItem.WeightLimit;
		Warehouse.bFoodOnly = warehouseItem.IsRefrigerator;
		Warehouse.bWithdrawalOnly = warehouseItem.WithdrawalOnly;
		if (TTL > 0)
		{
			// The game-hour TTL is converted to real seconds and added to the current time.
			destructionTime = Time.time + DayController.GHoursToRSeconds(TTL);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Stored squared so OnUpdate can compare it with the squared distance it is given, without
		// a square root.
		sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;
		AllWarehouses.Add(this);
	}

	protected override void Start()
	{
		base.Start();
		if (!bLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Warehouse);
			bLoaded = true;
		}
		bStarted = true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		AllWarehouses.Remove(this);
		freeButton();
	}

	/// <summary>
	/// Retries a window open that open had to postpone, as soon as nothing blocks it.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (bOpenWarehouseWindow && canWarehouseWindowBeOpened())
		{
			bOpenWarehouseWindow = false;
			openWarehouseWindow();
		}
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		// The button is shown only while the box is visible, in range and, for a quest-linked box,
		// while that quest is active.
		bool flag = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrVisibilityDistance;
		if (LinkedQuestID >= 0 && !GameClient.player.PlayerData.IsQuestActive(LinkedQuestID))
		{
			flag = false;
		}
		if (flag && button == null)
		{
			button = HUD.Instance.Register3DButton(HUD.ThreeDimensionalButtonTypes.DEFAULT, CachedTransform.position, LabelHeightOffset);
			button.Button.Text = Locale.Instance.Get("UI/Warehouse/Interact", null);
			button.Button.onClickAction = on3DButtonClick;
		}
		else if (!flag && button != null)
		{
			freeButton();
			// Leaving range also cancels a window open still waiting in Update.
			bOpenWarehouseWindow = false;
		}
		if (flag && button != null)
		{
			button.Initialize(CachedTransform.position, LabelHeightOffset);
		}
		// An empty box vanishes once the player is far enough away, if either it auto-vanishes and
		// has no lock at all, or it is withdrawal-only with no expiration.
		if ((AutoVanish && Code == 0 && RequiredItemID == -1) || (Warehouse.bWithdrawalOnly && Warehouse.bNoExpiration))
		{
			if (Warehouse.ItemsCount == 0 && sqrDistanceToPlayer >= GameSettings.S.SqrSpecialWarehouseVanishingDistance)
			{
				Object.Destroy(CachedGameObject);
				return;
			}
		}
		// Timed destruction is postponed while a UI window is open or animating, so the box does
		// not vanish with its window on screen.
		if (destructionTime != 0f && Time.time >= destructionTime && !UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null)
		{
			destructionTime = 0f;
			Object.Destroy(CachedGameObject);
		}
	}

	/// <summary>
	/// Brings the destruction time forward by the skipped seconds, clamped to now. For example, 100
	/// seconds left with 300 skipped becomes due at the next OnUpdate.
	/// </summary>
	public void OnTimeSkipped(float seconds)
	{
		if (destructionTime != 0f)
		{
			destructionTime -= seconds;
			if (destructionTime < Time.time)
			{
				destructionTime = Time.time;
			}
		}
	}

	private void freeButton()
	{
		if (button != null)
		{
			HUD.Instance.Free3DButton(button);
			button = null;
		}
	}

	private void on3DButtonClick(UICustomButton button)
	{
		TryToOpen();
	}

	/// <summary>
	/// A code lock is checked first, then an item lock; a box with neither opens directly. The code
	/// window is told whether the player holds CodeItemID and calls open on a correct code. An item
	/// lock asks to spend one of the required items.
	/// </summary>
	public void TryToOpen()
	{
		bool flag = false;
		if (Code > 0)
		{
			List<Item> itemsByID = GameClient.player.Inventory.GetItemsByID(CodeItemID);
			CodeLockWindow.DoesPlayerKnowCode = itemsByID != null && itemsByID.Count > 0;
			CodeLockWindow.Code = Code.ToString();
			CodeLockWindow.DigitsWithScuffMark = DigitsWithScuffMark;
			CodeLockWindow.OnEnteredCorrectCode = delegate
			{
				if (Type == Types.CODE_LOCKED_BOX)
				{
					GameClient.player.tasksManager.OnPlayerOpenedLootBox(Type);
				}
				open();
			};
			UIWindowsManager.OpenWindow<CodeLockWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, null, false);
		}
		else if (RequiredItemID >= 0)
		{
			List<Item> itemsByID2 = GameClient.player.Inventory.GetItemsByID(RequiredItemID);
			Item requiredItem = ((itemsByID2 != null && itemsByID2.Count > 0) ? itemsByID2[0] : null);
			if (requiredItem != null)
			{
				UIMessageBoxSettings uIMessageBoxSettings = new UIMessageBoxSettings();
				// Lower-cases only the first letter of the title so it reads mid-sentence; an
				// empty title is used unchanged.
				string text = ((requiredItem.Title.Length <= 0) ? requiredItem.Title : (requiredItem.Title.Substring(0, 1).ToLower() + requiredItem.Title.Substring(1, requiredItem.Title.Length - 1)));
				uIMessageBoxSettings.Mode = UIMessageBox.Modes.YES_NO;
				uIMessageBoxSettings.Message = Locale.Instance.Get("UI/LockedContainer/ItemUseConfirmation", null).Replace("{x}", text);
				uIMessageBoxSettings.LeftButtonText = Locale.Instance.Get("UI/Global/No", null);
				uIMessageBoxSettings.RightButtonText = Locale.Instance.Get("UI/Global/Yes", null);
				uIMessageBoxSettings.OnRightButtonClick = delegate
				{
					// Consumes one unit of the first matching inventory stack before opening.
					requiredItem.Amount--;
					if (HUD.Instance != null)
					{
						HUD.Instance.ShowPopupMessage(requiredItem.Title + " -1", 1f, UIColors.Instance.ExpiredItemMessageColor, "Items", requiredItem.IconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
					}
					if (Type == Types.LOCKED_BOX)
					{
						GameClient.player.tasksManager.OnPlayerOpenedLootBox(Type);
					}
					open();
				};
				UIMessageBox.Show(uIMessageBoxSettings);
				return;
			}
		}
		else
		{
			// The loot-box task counts a simple box only on its first opening, tracked by
			// WasOpened.
			if (Type == Types.SIMPLE_BOX && !WasOpened)
			{
				GameClient.player.tasksManager.OnPlayerOpenedLootBox(Type);
				WasOpened = true;
			}
			flag = true;
		}
		if (flag)
		{
			open();
			return;
		}
		// Beyond this point the box was not opened directly. The item named by RequiredItemID is
		// looked up among shop items, then artifacts, and nothing is shown if neither has it.
		Item item = ShopsManager.S.GetAnyShopItem(RequiredItemID);
		if (item == null)
		{
			item = ArtifactsDescriptions.S.GetItemByID(RequiredItemID);
		}
		if (item != null)
		{
			UIMessageBoxSettings uIMessageBoxSettings2 = new UIMessageBoxSettings();
			string text2 = ((item.Title.Length <= 0) ? item.Title : (item.Title.Substring(0, 1).ToLower() + item.Title.Substring(1, item.Title.Length - 1)));
			uIMessageBoxSettings2.Mode = OfferPurchase ? UIMessageBox.Modes.YES_NO : UIMessageBox.Modes.OK;
			if (OfferPurchase)
			{
				uIMessageBoxSettings2.Message = Locale.Instance.Get((Useful.GetCurrentMapType() == MapTypes.PRIMARY) ? "UI/LockedContainer/PurchaseOffer_STORY1" : "UI/LockedContainer/PurchaseOffer", null).Replace("{x}", text2).Replace("\\n", "\n");
			}
			else
			{
				uIMessageBoxSettings2.Message = Locale.Instance.Get("UI/ObjectInteractionIsNotPossible", null).Replace("{x}", text2).Replace("\\n", "\n");
			}
			uIMessageBoxSettings2.LeftButtonText = Locale.Instance.Get("UI/Global/Ok", null);
			if (OfferPurchase)
			{
				uIMessageBoxSettings2.HeaderText = Locale.Instance.Get("UI/ObjectInteraction", null);
				bool flag2 = false;
				if (GameClient.AreAdsAllowed)
				{
					System.TimeSpan nextAdWaitTime = System.TimeSpan.Zero;
					// The ad button is offered only when ads are allowed, server time has been
					// synced, the ad SDK is initialized and both the client and the player's
					// warehouse ad cooldown allow one.
					flag2 = Useful.WasServerTimeEverSyncked() && GameLauncher.IsUnityAdsInitialized && GameClient.S.CanShowAdvertisement(true) && GameClient.player.PlayerData.CanShowAd(AdActionTypes.WAREHOUSES, out nextAdWaitTime);
				}
				if (flag2)
				{
					uIMessageBoxSettings2.UseLeftTextureButton = true;
					uIMessageBoxSettings2.CenterLeftTexture = true;
					uIMessageBoxSettings2.LeftTextureButtonIconPath = "Info";
					uIMessageBoxSettings2.LeftTextureButtonIconName = "TV";
					uIMessageBoxSettings2.LeftButtonText = string.Empty;
					uIMessageBoxSettings2.OnLeftButtonClick = delegate
					{
						Useful.ShowAdvertisement(true, delegate
						{
							System.DateTime currentTime = Useful.GetCurrentTime();
							// A watched ad starts the cooldown from the current time and opens the
							// box without spending anything.
							GameClient.player.PlayerData.NextWarehouseAdTime = currentTime.AddHours(GameSettings.S.AdCooldownWarehouseHours);
							openWithGoldTokens();
							AnalyticsEventsManager.TrackAdEvent(AdEventTypes.WAREHOUSE_UNLOCK, AdEventStatusTypes.AD_SHOWN);
						}, delegate (bool bSkipped)
						{
							if (!bSkipped)
							{
								UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/NoAdOffer", null), UIMessageBox.BackgroundTypes.DEFAULT, null);
								AnalyticsEventsManager.TrackAdEvent(AdEventTypes.WAREHOUSE_UNLOCK, AdEventStatusTypes.NO_OFFER);
							}
							else
							{
								AnalyticsEventsManager.TrackAdEvent(AdEventTypes.WAREHOUSE_UNLOCK, AdEventStatusTypes.AD_CANCELLED);
							}
						});
					};
				}
				else
				{
					uIMessageBoxSettings2.LeftButtonText = Locale.Instance.Get("UI/Global/Cancel", null);
				}
				uIMessageBoxSettings2.RightButtonText = Locale.Instance.Get("UI/Base/Menu/Shop", null);
				uIMessageBoxSettings2.OnRightButtonClick = delegate
				{
					List<IAPContainer> list = new List<IAPContainer>();
					foreach (KeyValuePair<int, IAPContainer> container in IAPData.S.ContainersMap)
					{
						// Gathers IAP containers for the current game mode that sell the required
						// item itself or are listed in LinkedIAPItemIDsList; with none, the shop
						// falls back to its special IAP filter.
						if (container.Value.SupportedGameModes.Contains(GlobalPlayerData.S.CurrentGameMode) && container.Value.Type == IAPContainer.EntityTypes.ITEM && (container.Value.EntityID == RequiredItemID || (LinkedIAPItemIDsList != null && LinkedIAPItemIDsList.Contains(container.Key))))
						{
							list.Add(container.Value);
						}
					}
					if (list != null && list.Count > 0)
					{
						ShopWindow.RequestedIAPContainersList = list;
					}
					else
					{
						ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_ITEMS;
					}
					ShopWindow.SpecialShopMode = true;
					UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP, null, false);
				};
			}
			UIMessageBox.Show(uIMessageBoxSettings2);
		}
	}

	private bool openWithGoldTokens(int cost, UIMessageBoxSettings settings)
	{
		if (GlobalPlayerData.S.GoldTokens < cost)
		{
			ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_ITEMS;
			ShopWindow.SpecialShopMode = true;
			ShopWindow.OnClosed = delegate
			{
				settings.CloseWindowOnLeftButtonClick = GlobalPlayerData.S.GoldTokens >= cost;
			};
			UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP, null, false);
			return false;
		}
		GlobalPlayerData.S.SpendCurrency(CurrencyType.CRYSTALS, cost, CurrencyChangeReason.UNKNOWN);
		openWithGoldTokens();
		return true;
	}

	/// <summary>
	/// Counts a locked box for the loot-box task, then opens it.
	/// </summary>
	private void openWithGoldTokens()
	{
		if (Type == Types.LOCKED_BOX)
		{
			GameClient.player.tasksManager.OnPlayerOpenedLootBox(Type);
		}
		open();
	}

	/// <summary>
	/// The sound is chosen before the lock fields are cleared below, since clearing them would
	/// always select the plain sound.
	/// </summary>
	private void open()
	{
		AudioClip audioClip = UISounds.Instance.LootBoxOpeningSound;
		if (Code > 0)
		{
			audioClip = UISounds.Instance.CodeLockedLootBoxOpeningSound;
		}
		else if (RequiredItemID >= 0)
		{
			audioClip = UISounds.Instance.LockedLootBoxOpeningSound;
		}
		if (audioClip != null)
		{
			NGUITools.PlaySound(audioClip);
		}
		// A debuff component on the box, if present, hits the player, but only while the player is
		// alive.
		Debuffs.DebuffsManager component = GetComponent<Debuffs.DebuffsManager>();
		if (component != null && FPSPlayer.Instance.hitPoints > 0f)
		{
			component.ProcessAttack(GameClient.player.PlayerData);
		}
		if (Code > 0)
		{
			Code = 0;
		}
		if (RequiredItemID >= 0)
		{
			RequiredItemID = -1;
		}
		// Loot is generated asynchronously. DropListID stays set until onGeneratedChest runs, so
		// the check below fails and the window is left to Update.
		if (DropListID >= 0)
		{
			GameClient.player.GenerateChest(DropListID, onGeneratedChest);
		}
		if (canWarehouseWindowBeOpened())
		{
			openWarehouseWindow();
		}
		else
		{
			bOpenWarehouseWindow = true;
		}
	}

	/// <summary>
	/// Refuses while an ad, any blocking controller, animation or stacked window is active, while
	/// the player or HUD is not ready, or while loot is still being generated.
	/// </summary>
	private bool canWarehouseWindowBeOpened()
	{
		if (GameLauncher.IsAdvertisementBeingShown)
		{
			return false;
		}
		if (FPSPlayer.Instance == null || !FPSPlayer.Instance.IsInitialized || HUD.Instance == null || HUD.Instance.InventoryButton.onCheckAction == null || UIWindowsManager.IsAnimating || QTEController.Instance != null || CraftController.Instance != null || PlaceholderPlacementController.Instance != null || FatigueController.Instance != null || IngameMenuController.Instance != null || !UIWindowsManager.IsStackEmpty || DropListID >= 0 || FPSPlayer.IsHorrificDeath)
		{
			return false;
		}
		return UIWindowsManager.GetOpenedWindow<InventoryWindow>() == null && !UIWindowsManager.IsAnimating;
	}

	/// <summary>
	/// Hands this storage to InventoryWindow through its static field before checking the HUD
	/// inventory button.
	/// </summary>
	private void openWarehouseWindow()
	{
		InventoryWindow.CurrentWarehouse = Warehouse;
		HUD.Instance.InventoryButton.IsChecked = true;
	}

	/// <summary>
	/// Copies clones of the generated items into this box's storage.
	/// </summary>
	private void onGeneratedChest(ItemsStorage chest)
	{
		if (chest != null)
		{
			for (int i = 0; i < chest.ItemsCount; i++)
			{
				Warehouse.AddItem(chest[i].Clone(), true);
			}
		}
		// Reset even when no chest arrives, so loot is not generated again and the deferred window
		// can open.
		DropListID = -1;
	}

	/// <summary>
	/// Fields are written in the exact order Load reads them; changing one requires bumping version
	/// and gating the read in Load.
	/// </summary>
	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		WarehouseTrigger component = go.GetComponent<WarehouseTrigger>();
		writer.Write(component.PrefabName);
		writer.Write(component.ItemID);
		writer.Write(component.IsPlacedManually);
		writer.Write(component.DropListID);
		writer.Write(component.RequiredItemID);
		writer.Write(component.LinkedQuestID);
		writer.Write(component.Code);
		writer.Write(component.CodeItemID);
		writer.Write(component.WasOpened);
		writer.Write(component.AutoVanish);
		// A flag, then the seconds still remaining, because Time.time is not carried across
		// sessions; Load adds it to the new Time.time.
		writer.Write(component.destructionTime != 0f);
		if (component.destructionTime != 0f)
		{
			writer.Write(component.destructionTime - Time.time);
		}
		// The list length is stored as a single byte, followed by one Int32 per entry.
		writer.Write((byte)((component.LinkedIAPItemIDsList != null) ? component.LinkedIAPItemIDsList.Count : 0));
		if (component.LinkedIAPItemIDsList != null)
		{
			for (int i = 0; i < component.LinkedIAPItemIDsList.Count; i++)
			{
				writer.Write(component.LinkedIAPItemIDsList[i]);
			}
		}
		writer.Write((byte)component.DigitsWithScuffMark.Count);
		for (int j = 0; j < component.DigitsWithScuffMark.Count; j++)
		{
			writer.Write((byte)component.DigitsWithScuffMark[j]);
		}
		component.Warehouse.Save(writer);
	}

	/// <summary>
	/// Rebuilds a box from the Resources prefab named in the stream, reading only the fields
	/// present in the stored version. Older data keeps the prefab's defaults.
	/// </summary>
	public static GameObject Load(BinaryReader reader)
	{
		byte num = reader.ReadByte();
		string text = reader.ReadString();
		WarehouseTrigger prefab = Resources.Load<WarehouseTrigger>(text);
		WarehouseTrigger component = Object.Instantiate(prefab);
		component.PrefabName = text;
		component.ItemID = reader.ReadInt32();
		if (num >= 1)
		{
			component.IsPlacedManually = reader.ReadBoolean();
		}
		if (num >= 2)
		{
			component.DropListID = reader.ReadInt32();
			component.RequiredItemID = reader.ReadInt32();
			component.LinkedQuestID = reader.ReadInt32();
			component.Code = reader.ReadInt32();
			component.CodeItemID = reader.ReadInt32();
			if (num >= 3)
			{
				component.WasOpened = reader.ReadBoolean();
			}
			if (num >= 4)
			{
				component.AutoVanish = reader.ReadBoolean();
			}
			if (num >= 5)
			{
				if (reader.ReadBoolean())
				{
					component.destructionTime = Time.time + reader.ReadSingle();
					// A computed 0 would read as no timer, so it is nudged to a tiny positive
					// value.
					if (component.destructionTime == 0f)
					{
						component.destructionTime = 0.001f;
					}
				}
			}
			if (num >= 6)
			{
				int num2 = reader.ReadByte();
				if (num2 > 0)
				{
					component.LinkedIAPItemIDsList = new List<int>(num2);
					for (int i = 0; i < num2; i++)
					{
						int item = reader.ReadInt32();
						component.LinkedIAPItemIDsList.Add(item);
					}
				}
				else
				{
					component.LinkedIAPItemIDsList = null;
				}
			}
			component.DigitsWithScuffMark.Clear();
			for (int num3 = reader.ReadByte(), j = 0; j < num3; j++)
			{
				byte b = reader.ReadByte();
				component.DigitsWithScuffMark.Add(b);
			}
		}
		component.Warehouse = new ItemsStorage();
		component.Warehouse.Load(reader);
		// bLoaded is set so Start does not register a loaded object a second time.
		component.ManualConstructionItemID = -1;
		component.bLoaded = true;
		return component.CachedGameObject;
	}
}
