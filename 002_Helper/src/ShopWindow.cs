/*
 * Lists craftable recipes, shop items, blueprints or in-app purchase containers under a row of
 * filter tabs and a row of recipe-property toggles, and turns a tap on an entry into a purchase,
 * craft, construction placement, blueprint assembly or premium purchase. Static request fields set
 * before the window opens steer Start to the first filter and to which tab buttons it creates, and
 * OnDestroy clears most of them. Setting Filter resets pending server-sync state, updates the
 * header and calls fillItemsList, which rebuilds the list from the source that filter selects. For
 * the crystals filter the rebuild first runs an asynchronous connection and shop-sync check and
 * fills only once that answers. Each list entry gets this window as its Owner, and Update handles
 * deferred message boxes, the sync recheck timer and a once-per-second refresh of ad-priced
 * entries.
 */
using System;
using System.Collections.Generic;
using CommonNetwork;
using Soomla.Store;
using UnityEngine;

public class ShopWindow : UIWindow, IShopOwner
{
	/// <summary>
	/// Values match UICheckButton.Phase: registerFilter sets Phase 0 on tabs whose recipes can be
	/// used here and 1 on greyed station tabs, and Start and onFilterButtonCheck cast Phase back to
	/// this enum.
	/// </summary>
	private enum CraftFilterStates
	{
		NORMAL,
		DISABLED
	}

	public enum DNDMode
	{
		PLACEMENT,
		REMOVAL
	}

	/// <summary>
	/// One value per tab; registerFilter maps each to an icon and recipe type, fillItemsList maps
	/// each to its data source, and the Filter setter maps each to a header text.
	/// </summary>
	public enum Filters
	{
		NONE,
		WEAPONS,
		EQUIPMENT,
		ARTIFACTS,
		RESOURCES,
		BANK,
		CONSTRUCTION_YARD,
		CAMPFIRE,
		FIREPLACE,
		STOVE,
		FUMATORY,
		ANVIL,
		POT_STILL,
		WORKBENCH,
		LAB_BENCH,
		METAL_WORKBENCH,
		FAVOURITES,
		BLUEPRINTS,
		IAP,
		SPECIAL_INGREDIENT,
		SPECIAL_IAP_CRYSTALS,
		SPECIAL_IAP_ITEMS
	}

	/// <summary>
	/// An entry that fillItemsList holds back so it is added after the preferred entries, which
	/// keeps, for example, craftable recipes above the ones still missing ingredients.
	/// </summary>
	private struct ListData
	{
		public ShopData ShopData;

		public Item Item;

		public RecipeData Recipe;

		public ListData(ShopData shopData, Item item, RecipeData recipe)
		{
			ShopData = shopData;
			Item = item;
			Recipe = recipe;
		}
	}

	/// <summary>
	/// Stored boxed in each tab button's UserData; RecipeType stays DEFAULT for tabs with no
	/// construction behind them, such as favourites, blueprints and the IAP tabs.
	/// </summary>
	private struct CraftFilterData
	{
		public Filters FilterType;

		public RecipeData.Types RecipeType;

		public CraftFilterData(Filters filterType)
		{
			FilterType = filterType;
			RecipeType = RecipeData.Types.DEFAULT;
		}
	}

	public const bool IsIAPAllowed = true;

	public UIListView VerticalItemsListView;

	public UIControlsGroup FilterButtonsGroup;

	public UIControlsGroup RecipeFilterButtonsGroup;

	public UISprite Focus;

	public UISprite CurrencyOverlay;

	public UISprite FiltersOverlay;

	public UISprite CrystalsIcon;

	public UISprite TokensIcon;

	public UISprite SkillPointsIcon;

	public UICustomButton CloseButton;

	public UILabel HeaderLabel;

	public UILabel NoItemsLabel;

	public UILabel CrystalsLabel;

	public UILabel TokensLabel;

	public UILabel SkillPointsLabel;

	public UIPanel AnimationPanel;

	public UIPanel RecipeFiltersPanel;

	public GameObject AnimatedShopItemPrefab;

	public GameObject FilterButtonPrefab;

	public GameObject RecipeFilterButtonPrefab;

	/// <summary>
	/// Read by Start only when no recipe, ingredient, container list or special mode was requested;
	/// OnDestroy does not reset it, so it carries over to the next opening.
	/// </summary>
	public static Filters RequestedFilter = Filters.WEAPONS;

	public Color DisabledFilterIconColor = Color.white;

	/// <summary>
	/// Every tab button made by registerFilter, in creation order; SwitchToMode and the go-to-bank
	/// handler search it linearly by CraftFilterData.FilterType.
	/// </summary>
	private BetterList<UICheckButton> filtersList = new BetterList<UICheckButton>();

	private BetterList<UICheckButton> recipeFiltersList = new BetterList<UICheckButton>();

	private UIList<UIShopItem, ShopItemsListConfigurator> craftItemsList;

	/// <summary>
	/// Gathers the RecipeType of each tab registered as usable here.
	/// </summary>
	private HashSet<RecipeData.Types> recipesLookupTypesSet = new HashSet<RecipeData.Types>();

	/// <summary>
	/// Rebuilt on every IAP fill; holds only store goods that passed validation, and a REAL_MONEY
	/// container with no entry here is left out of the list.
	/// </summary>
	private Dictionary<IAPContainer, VirtualGood> goodsMap = new Dictionary<IAPContainer, VirtualGood>();

	private GlobalPlayerData globalPlayerData;

	private BoxCollider2D BoxCollision;

	private AnimatedShopItem animatedShopItem;

	private Filters filter;

	/// <summary>
	/// Set in Start when the tab chosen for a requested recipe is disabled; Update shows the
	/// required-construction box once window animations stop and resets it, so DEFAULT means
	/// nothing is pending.
	/// </summary>
	private RecipeData.Types unavailableConstructionType;

	/// <summary>
	/// Reused buffer for held-back entries; cleared at the start of each fill that uses it.
	/// </summary>
	private BetterList<ListData> secondaryItemsList = new BetterList<ListData>();

	private BetterList<ListData> lastItemsList = new BetterList<ListData>();

	private float nextHotKeyTime = -1f;

	/// <summary>
	/// A Time.realtimeSinceStartup deadline for retrying the shop sync; zero means no retry is
	/// scheduled.
	/// </summary>
	private float serverConnectionRecheckTime;

	/// <summary>
	/// Raised while filling; the message waits in Update until UIWindowsManager stops animating.
	/// </summary>
	private bool bShowIAPErrorMessage;

	/// <summary>
	/// Limits the IAP error message to problems found on the first IAP enumeration of this window.
	/// </summary>
	private bool bFirstIAPItemsEnumeration = true;

	/// <summary>
	/// Set in Start when the player is near a fireplace but no fireplace or stove with the player
	/// inside is active; onFilterButtonCheck uses it to pick the message for a disabled campfire or
	/// fireplace tab.
	/// </summary>
	private bool bPlayerIsNearInactiveFireplace;

	private bool bPlayerIsNearInactiveStove;

	/// <summary>
	/// Set by ForceClosure after it has run OnDestroy itself, so the OnDestroy Unity runs for the
	/// Destroy call returns at once and does not repeat the cleanup.
	/// </summary>
	private bool bForcedDestruction;

	/// <summary>
	/// Keeps the scroll to the first requested container to one time, and lets the Filter setter
	/// drop the request on the next tab change.
	/// </summary>
	private bool bProcessedRequestedIAPContainersList;

	/// <summary>
	/// Next Time.realtimeSinceStartup at which Update refreshes ad-priced rows.
	/// </summary>
	private float refreshTime;

	/// <summary>
	/// Non-null while a server connection check is running; fillItemsList does nothing while it is
	/// set.
	/// </summary>
	private Coroutine serverConnectionCheckCoroutine;

	/// <summary>
	/// Returned by IapPremShopSyncManager.CheckActual; called and cleared when the filter changes
	/// or the window is destroyed with a sync pending, and cleared without a call once the sync
	/// answers.
	/// </summary>
	private Action currentIAPPremShopSyncManagerActionResetCallback;

	/// <summary>
	/// Set after a failed sync so fillItemsList leaves the error text in place; cleared on a filter
	/// change and when the retry timer fires.
	/// </summary>
	private bool bBlockItemsListUpdate;

	/// <summary>
	/// Blueprints that cannot be assembled yet, held so they are listed after the ones that can.
	/// </summary>
	private BetterList<BlueprintData> tempBlueprintsList = new BetterList<BlueprintData>();

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the sync callback checks it to ignore an answer that
	/// arrives after the window is gone.
	/// </summary>
	public static ShopWindow Instance;

	/// <summary>
	/// Recipe to open on: Start picks its tab and fillItemsList scrolls to it once, then clears it.
	/// </summary>
	public static RecipeData RequestedRecipe;

	/// <summary>
	/// Containers to highlight: a non-empty list makes Start open the items tab, and the first
	/// entry is scrolled to once.
	/// </summary>
	public static List<IAPContainer> RequestedIAPContainersList;

	/// <summary>
	/// Must be set whenever the SPECIAL_INGREDIENT filter is active: the header, the tab icon and
	/// the ingredient list all read it.
	/// </summary>
	public static Item SpecialModeIngredient;

	/// <summary>
	/// Shows the currency overlay, keeps the tabs to the IAP crystals and items ones, and selects
	/// which HUD store button is unticked on close.
	/// </summary>
	public static bool SpecialShopMode;

	/// <summary>
	/// Handed to UIWindowsManager.OnAnimationsEnd by Close and then cleared, so it runs for one
	/// closing only.
	/// </summary>
	public static Action OnClosed;

	public static bool InstantCraft;

	public static bool NoCraftLimits;

	/// <summary>
	/// Enables station tabs whatever the player's distance to the station.
	/// </summary>
	public static bool ShowAllRecipes;

	/// <summary>
	/// Static, so it is shared by every instance; it counts tickAnimation calls and OnDestroy sets
	/// it back to zero.
	/// </summary>
	private static int animationTickCount;

	public Filters Filter
	{
		get
		{
			return filter;
		}
		private set
		{
			// Selecting the tab that is already active returns here and keeps the current list and
			// scroll position.
			if (filter == value)
			{
				return;
			}
			filter = value;
			bool bShowRecipeFilters = true;
			// The running check must be stopped before fillItemsList below, which returns at once
			// while this coroutine field is set; the activity indicator started for the check is
			// stopped with it.
			if (serverConnectionCheckCoroutine != null)
			{
				Handheld.StopActivityIndicator();
				StopCoroutine(serverConnectionCheckCoroutine);
				serverConnectionCheckCoroutine = null;
			}
			serverConnectionRecheckTime = 0f;
			if (currentIAPPremShopSyncManagerActionResetCallback != null)
			{
				currentIAPPremShopSyncManagerActionResetCallback();
				currentIAPPremShopSyncManagerActionResetCallback = null;
			}
			// Cleared before the fill so a tab blocked by an earlier failed sync can list again.
			bBlockItemsListUpdate = false;
			switch (filter)
			{
			case Filters.ANVIL:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Anvil");
				break;
			case Filters.ARTIFACTS:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Artifacts");
				break;
			case Filters.BANK:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Bank");
				break;
			case Filters.BLUEPRINTS:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Blueprints");
				bShowRecipeFilters = false;
				break;
			case Filters.CAMPFIRE:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Campfire");
				break;
			case Filters.CONSTRUCTION_YARD:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/ConstructionYard");
				bShowRecipeFilters = false;
				break;
			case Filters.EQUIPMENT:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Equipment");
				break;
			case Filters.FAVOURITES:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Favourites");
				break;
			case Filters.FIREPLACE:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Fireplace");
				break;
			case Filters.FUMATORY:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Fumatory");
				break;
			case Filters.LAB_BENCH:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/LabBench");
				break;
			case Filters.METAL_WORKBENCH:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/MetalWorkbench");
				break;
			case Filters.POT_STILL:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/PotStill");
				break;
			case Filters.RESOURCES:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Resources");
				break;
			case Filters.SPECIAL_INGREDIENT:
				HeaderLabel.text = string.Format(Locale.Instance.Get("UI/ShopFilters/IngredientEnumeration"), SpecialModeIngredient.Title);
				break;
			case Filters.STOVE:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Stove");
				break;
			case Filters.WEAPONS:
				// With a BaseModeController the tab shows the weapons shop, otherwise recipes;
				// fillItemsList tests the same condition to choose between them.
				HeaderLabel.text = Locale.Instance.Get((!(BaseModeController.Instance != null)) ? "UI/ShopFilters/Recipes" : "UI/ShopFilters/Weapons");
				break;
			case Filters.WORKBENCH:
				HeaderLabel.text = Locale.Instance.Get("UI/ShopFilters/Workbench");
				break;
			case Filters.IAP:
			case Filters.SPECIAL_IAP_CRYSTALS:
			case Filters.SPECIAL_IAP_ITEMS:
				HeaderLabel.text = Locale.Instance.Get("UI/Base/Menu/Shop");
				bShowRecipeFilters = false;
				break;
			}
			// Alpha 0 hides the property toggles on blueprints, construction yard and IAP tabs,
			// whose lists do not use them.
			RecipeFiltersPanel.alpha = ((!bShowRecipeFilters) ? 0 : 1);
			NoItemsLabel.Visible = false;
			craftItemsList.Clear();
			craftItemsList.ResetScrolling();
			// A container request that has already been scrolled to is dropped here, so later
			// fills on other tabs do not scroll to it.
			if (RequestedIAPContainersList != null && bProcessedRequestedIAPContainersList)
			{
				RequestedIAPContainersList = null;
			}
			fillItemsList();
			if (filter == Filters.CONSTRUCTION_YARD)
			{
				// Shown after the list is filled, on each switch to the construction yard tab.
				UI.ShowTip(GlobalPlayerData.Tips.CONSTRUCTION_TIP);
			}
		}
	}

	/// <summary>
	/// Finds the first registered tab of that filter and checks it; if no such tab was registered
	/// nothing changes.
	/// </summary>
	public void SwitchToMode(Filters newMode)
	{
		for (int i = 0; i < filtersList.size; i++)
		{
			UICheckButton filterButton = filtersList.buffer[i];
			if (((CraftFilterData)filterButton.UserData).FilterType == newMode)
			{
				filterButton.IsChecked = true;
				break;
			}
		}
	}

	/// <summary>
	/// Returns false when a check blocks the purchase, usually after showing a message box; returns
	/// true once the purchase has been done or handed off, even when an ad, store or confirmation
	/// step may still not complete. Blueprints are handled first, then IAP containers, then items
	/// and recipes.
	/// </summary>
	public bool PurchaseItem(ShopData shop, Item item, RecipeData recipe, BlueprintData blueprint = null, IAPContainer container = null, VirtualGood IAPProductData = null)
	{
		if (blueprint != null)
		{
			// Assembly waits until the closing animation ends.
			UIWindowsManager.OnAnimationsEnd = delegate
			{
				GameClient.player.PlayerData.AssembleBlueprint(blueprint.ID);
			};
			Close();
			return true;
		}
		if (container != null)
		{
			// Action for containers paid in virtual currency: grants the container, records it,
			// refreshes the rows and plays the animation from the container's row.
			Action purchaseAction = delegate
			{
				if (ServerConnection.Instance.UseServer && ServerCurrencyStatisticsManager.Instance != null && container.CurrencyType != CommonNetwork.CurrencyType.REAL_MONEY)
				{
					ServerCurrencyStatisticsManager.Instance.PurchaseEvent(container);
				}
				GameClient.player.ProcessIAPItemPurchase(container, true, false, false, false);
				GameClient.player.PlayerData.RegisterIAPContainerPurchasedForVirtualCurrency(container);
				craftItemsList.UpdateItems();
				playPurchaseAnimation(container, null, Item.CurrencyTypes.Ingame, 0L, container);
				HeaderLabel.text = Locale.Instance.Get("UI/Base/Menu/Shop");
			};
			// AD and REAL_MONEY replace the action; virtual currencies keep it but first compare
			// the balance with the cost, e.g. 50 crystals against a cost of 80 shows the
			// not-enough message and returns false.
			switch (container.CurrencyType)
			{
			case CommonNetwork.CurrencyType.AD:
				purchaseAction = delegate
				{
					// The container is granted only in the success callback; the second callback
					// tells a skipped ad apart from one with no offer, and only the no-offer case
					// shows a message.
					Useful.ShowAdvertisement(true, delegate
					{
						GlobalPlayerData.S.ProcessAdContainerPurchase(container);
						if (ServerConnection.Instance.UseServer && ServerCurrencyStatisticsManager.Instance != null && container.CurrencyType != CommonNetwork.CurrencyType.REAL_MONEY)
						{
							ServerCurrencyStatisticsManager.Instance.PurchaseEvent(container);
						}
						GameClient.player.ProcessIAPItemPurchase(container, true, false, false, false);
						GameClient.player.PlayerData.RegisterIAPContainerPurchasedForVirtualCurrency(container);
						craftItemsList.UpdateItems();
						AnalyticsEventsManager.TrackAdEvent(AdEventTypes.PURCHASE_FOR_AD, AdEventStatusTypes.AD_SHOWN);
					}, delegate(bool bSkipped)
					{
						if (!bSkipped)
						{
							UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/NoAdOffer"));
							AnalyticsEventsManager.TrackAdEvent(AdEventTypes.PURCHASE_FOR_AD, AdEventStatusTypes.NO_OFFER);
						}
						else
						{
							AnalyticsEventsManager.TrackAdEvent(AdEventTypes.PURCHASE_FOR_AD, AdEventStatusTypes.AD_CANCELLED);
						}
					});
				};
				break;
			case CommonNetwork.CurrencyType.REAL_MONEY:
				purchaseAction = delegate
				{
					// A real-money purchase starts only with a SERVER connection; IAPProductData
					// is the good taken from goodsMap, which fillItemsList requires for every
					// real-money entry it lists.
					Useful.CheckServerConnection(this, true, false, delegate(ConnectivityTypes ConnectionType)
					{
						if (ConnectionType == ConnectivityTypes.SERVER)
						{
							IAPProductData.Buy(string.Empty);
						}
						else
						{
							UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/PurchaseBlocked"));
						}
					});
				};
				break;
			case CommonNetwork.CurrencyType.CRYSTALS:
				if (globalPlayerData.Crystals < container.CostInVirtualCurrency)
				{
					UI.ShowNotEnoughCurrencyMessageBox(container.CurrencyType);
					return false;
				}
				break;
			case CommonNetwork.CurrencyType.GOLD_TOKENS:
				if (globalPlayerData.GoldTokens < container.CostInVirtualCurrency)
				{
					UI.ShowNotEnoughCurrencyMessageBox(container.CurrencyType);
					return false;
				}
				break;
			case CommonNetwork.CurrencyType.SKILL_POINTS:
				if (globalPlayerData.SkillPoints < container.CostInVirtualCurrency)
				{
					UI.ShowNotEnoughCurrencyMessageBox(container.CurrencyType);
					return false;
				}
				break;
			}
			// Every currency but AD goes through the confirmation tip while the player still has
			// it enabled; the tip gets the price text and purchaseAction, otherwise the action
			// runs now.
			bool bShowConfirmation = container.CurrencyType != CommonNetwork.CurrencyType.AD && globalPlayerData.ShouldTipBeShown(GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION);
			if (bShowConfirmation)
			{
				UI.ShowTip(GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION, Useful.GetVirtualGoodPriceAndCurrency(container, IAPProductData), purchaseAction);
			}
			else
			{
				purchaseAction();
			}
			return true;
		}
		// Construction recipes skip the ingredient check below and build a placeholder instead of
		// buying.
		bool bIsRegularPurchase = recipe == null || recipe.Type != RecipeData.Types.CONSTRUCTION;
		Item.CurrencyTypes currencyType = item.CurrencyType;
		// Recipes cost no money; for shop items GetOperationPrice gives the price and may change
		// currencyType through its out parameter.
		long price = ((recipe != null) ? 0 : GameClient.player.GetOperationPrice(ServiceOperations.BUY_ITEM, item, out currencyType));
		// SPECIAL items count as one, so the check below uses price times stack size, e.g. price
		// 10 and Amount 5 needs 50.
		int amount = ((item.Type == Item.Types.SPECIAL) ? 1 : item.Amount);
		bool bEnoughIngredients = false;
		if (recipe != null && recipe.Type == RecipeData.Types.CONSTRUCTION && (bool)FPSPlayer.Instance && FPSPlayer.Instance.IsInsideTheHouse)
		{
			UIMessageBox.Show(new UIMessageBoxSettings
			{
				Mode = UIMessageBox.Modes.OK,
				Message = Locale.Instance.Get("UI/CantBuildInsideAHouse"),
				LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
			});
			return false;
		}
		// Only plain shop purchases are checked for money; the right button of the box looks for a
		// registered BANK tab and checks it.
		if (recipe == null && !GameClient.player.PlayerData.CanAffordPrice(currencyType, price * amount))
		{
			UIMessageBoxSettings messageBoxSettings = new UIMessageBoxSettings();
			messageBoxSettings.Mode = UIMessageBox.Modes.YES_NO;
			messageBoxSettings.Message = Locale.Instance.Get((currencyType != Item.CurrencyTypes.Ingame) ? "UI/Shop/NotEnoughCrystals" : "UI/Shop/NotEnoughMoney");
			messageBoxSettings.LeftButtonText = Locale.Instance.Get("UI/Global/Cancel");
			messageBoxSettings.RightButtonText = Locale.Instance.Get("UI/Global/GoToBank");
			messageBoxSettings.OnRightButtonClick = delegate
			{
				for (int i = 0; i < filtersList.size; i++)
				{
					UICheckButton filterButton = filtersList.buffer[i];
					if (((CraftFilterData)filterButton.UserData).FilterType == Filters.BANK)
					{
						filterButton.IsChecked = true;
						break;
					}
				}
			};
			UIMessageBox.Show(messageBoxSettings);
			return false;
		}
		// The localized text carries an {x} placeholder that is replaced with the required level.
		if (item.ShopInfo != null && GameClient.player.PlayerData.Level < item.ShopInfo.RequiredLevel)
		{
			UIMessageBox.Show(new UIMessageBoxSettings
			{
				Mode = UIMessageBox.Modes.OK,
				Message = Locale.Instance.Get("UI/Shop/LevelIsTooLow").Replace("{x}", item.ShopInfo.RequiredLevel.ToString()),
				LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
			});
			return false;
		}
		if (item.ShopInfo != null && bIsRegularPurchase)
		{
			// Without a recipe both construction checks pass; the nearness check runs only once
			// the construction is built.
			bool bConstructionBuilt = recipe == null || GameClient.player.HasPlayerBuiltRequiredConstruction(recipe);
			bool bNearConstruction = bConstructionBuilt && (recipe == null || GameClient.player.IsPlayerNearRequiredConstruction(recipe));
			bool bHasCollectibles = GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(item, recipe, out bEnoughIngredients);
			if (!bConstructionBuilt || !bNearConstruction || !bHasCollectibles)
			{
				Dictionary<int, int> requiredIngredients = ((recipe != null) ? recipe.RequiredIngredientsMap : item.ShopInfo.RequiredCollectiblesMap);
				// The message lists the recipe's ingredients or, for a shop item, its required
				// collectibles, with -1 as resulting item when there is no recipe.
				UI.ShowNotEnoughIngredientsMessageBox(requiredIngredients, (recipe != null) ? recipe.ResultingItemID : (-1), recipe);
				return false;
			}
		}
		// A last guard after the checks above; it logs and returns false without showing a
		// message.
		if (recipe != null && !GameClient.player.CanRecipeBeCrafted(recipe))
		{
			Debug.LogError("Internal error - craft is not possible!");
			return false;
		}
		bool bBuyFlag = false;
		if (bIsRegularPurchase)
		{
			GameClient.player.BuyItem(shop, item, recipe, 1, ref bBuyFlag);
			// When BuyItem leaves the flag false, the HUD shows which ingredients the recipe used.
			if (!bBuyFlag)
			{
				if (HUD.Instance != null)
				{
					HUD.Instance.ShowUsedIngredientsMessages(recipe);
				}
			}
		}
		else
		{
			GameClient.player.BuildConstructionPlaceholder(item, recipe, true);
		}
		if (recipe != null && recipe.IsBonusRecipe)
		{
			// Bonus recipes are forgotten after one craft.
			GameClient.player.PlayerData.ForgetRecipe(recipe.ID);
		}
		craftItemsList.UpdateItems();
		// The row is looked up by the recipe, the UniqueID addListItem gives craft rows.
		playPurchaseAnimation(recipe, item, currencyType, price);
		if (HUD.Instance != null)
		{
			HUD.Instance.ShowCraftShortcutButton(recipe, item);
		}
		// A construction closes every window so the placeholder can be placed; a blocking craft
		// also closes them and starts crafting once the closing animation ends.
		if (recipe != null && recipe.Type == RecipeData.Types.CONSTRUCTION)
		{
			if (HUD.Instance != null)
			{
				HUD.Instance.OnAllWindowsClosure();
			}
			UIWindowsManager.CloseAllWindows(AnimationTypes.TOP);
		}
		else if (recipe != null && recipe.IsBlockingCraft)
		{
			if (HUD.Instance != null)
			{
				HUD.Instance.OnAllWindowsClosure();
			}
			UIWindowsManager.OnAnimationsEnd = delegate
			{
				HUD.Instance.StartCrafting(recipe);
			};
			UIWindowsManager.CloseAllWindows(AnimationTypes.TOP);
		}
		return true;
	}

	/// <summary>
	/// Finds the row by its UniqueID and checks whether it is among the first View.Rows entries of
	/// the list. Its animation start point is turned into a position in this window by adding local
	/// positions up the parent chain, e.g. (10,5) inside a row at (0,-120) inside a list at (0,40)
	/// gives (10,-75). Rows outside that range add an offset of one item height.
	/// </summary>
	private void playPurchaseAnimation(object listItemID, Item item, Item.CurrencyTypes currencyType, long price, IAPContainer container = null)
	{
		ShopItemsListConfigurator listItem = craftItemsList.GetItemByID(listItemID);
		if (listItem != null)
		{
			bool bIsInVisibleRows = false;
			for (int i = 0; i < craftItemsList.View.Rows; i++)
			{
				if (craftItemsList[i] == listItem)
				{
					bIsInVisibleRows = true;
					break;
				}
			}
			Vector2 position = Vector2.zero;
			for (Transform transform = listItem.CachedControl.AnimationStartPoint; transform != CachedTransform; transform = transform.parent)
			{
				position.x += transform.localPosition.x;
				position.y += transform.localPosition.y;
			}
			float yOffset = (bIsInVisibleRows ? 0f : craftItemsList.ItemHeight);
			startPurchaseAnimation(position, yOffset, item, currencyType, price, container);
		}
	}

	/// <summary>
	/// The animated item is made on first use and reused, and any running animation is stopped
	/// first. The end height is half the screen in logical units, e.g. 1080 pixels with a
	/// multiplier of 1.5 gives 360. A container shows its virtual-currency cost, anything else the
	/// price passed in.
	/// </summary>
	private void startPurchaseAnimation(Vector2 pos, float yOffset, Item item, Item.CurrencyTypes currencyType, long price, IAPContainer container)
	{
		if (animatedShopItem == null)
		{
			animatedShopItem = UI.AddUIObject<AnimatedShopItem>(AnimationPanel.cachedGameObject, AnimatedShopItemPrefab);
		}
		animatedShopItem.StopAnimation();
		string iconName = ((container != null) ? container.IconName : item.IconName);
		// An empty icon name skips loading, leaving the texture as it was.
		if (iconName.Length > 0)
		{
			UI.LoadDynamicTexture(animatedShopItem.DynamicTexture, "/Items/" + iconName);
		}
		Useful.RepositionXY(animatedShopItem.CachedTransform, pos.x, pos.y);
		float yPos = (float)Screen.height / 2f / UIRoot.LogicalMultiplier;
		if (container != null)
		{
			animatedShopItem.SetVirtualCurrencyCost(container.CurrencyType, container.CostInVirtualCurrency);
		}
		else
		{
			animatedShopItem.SetCurrency(currencyType, price);
		}
		animatedShopItem.StartAnimation(pos.y, yPos, yOffset);
	}

	/// <summary>
	/// Updates only the row keyed by this recipe; a null recipe or one not in the list is ignored.
	/// </summary>
	public void RefreshItem(RecipeData recipe)
	{
		if (recipe != null)
		{
			ShopItemsListConfigurator listItem = craftItemsList.GetItemByID(recipe);
			if (listItem != null)
			{
				craftItemsList.UpdateItem(listItem);
			}
		}
	}

	/// <summary>
	/// Rebuilds the current tab keeping the scroll position; on the crystals tab this goes through
	/// the server check first.
	/// </summary>
	public void RefreshList()
	{
		fillItemsList(true);
	}

	private void updateCurrency()
	{
		CrystalsLabel.text = globalPlayerData.Crystals.ToString();
		TokensLabel.text = globalPlayerData.GoldTokens.ToString();
		SkillPointsLabel.text = globalPlayerData.SkillPoints.ToString();
	}

	/// <summary>
	/// Creates craftItemsList, which the Filter setter clears, so Filter can only be set after
	/// Awake. The currency widgets show only in special shop mode, and on phone resolutions the
	/// close button's collider is moved down 6 units.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Instance = this;
		globalPlayerData = GlobalPlayerData.S;
		craftItemsList = new UIList<UIShopItem, ShopItemsListConfigurator>(VerticalItemsListView);
		CloseButton.onClickAction = onCloseButtonClick;
		Focus.Visible = false;
		CurrencyOverlay.Visible = SpecialShopMode;
		CrystalsIcon.Visible = SpecialShopMode;
		TokensIcon.Visible = SpecialShopMode;
		SkillPointsIcon.Visible = SpecialShopMode;
		CrystalsLabel.Visible = SpecialShopMode;
		TokensLabel.Visible = SpecialShopMode;
		SkillPointsLabel.Visible = SpecialShopMode;
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		bool bIsPhoneAspectRatio;
		if (Useful.IsPhoneResolution(out bIsPhoneAspectRatio))
		{
			UI.ChangeBoxColliderCenterY(CloseButton.BoxCollision, -6f);
		}
	}

	/// <summary>
	/// Subscribes only when the server is used: an IAP data reload rebuilds the list and a server
	/// balance correction refreshes the currency labels.
	/// </summary>
	private void OnEnable()
	{
		if (ServerConnection.Instance.UseServer)
		{
			IAPData.S.Reloaded += RefillItemsList;
			if (ServerCurrencyStatisticsManager.Instance != null)
			{
				ServerCurrencyStatisticsManager.Instance.ServerBalanceCorrectionHandled += updateCurrency;
			}
		}
	}

	/// <summary>
	/// The first filter is chosen before any tab exists, because registerFilter checks the button
	/// whose type equals Filter. Priority runs special shop mode, ingredient, requested recipe,
	/// requested containers, then RequestedFilter.
	/// </summary>
	private void Start()
	{
		// The Filter setter below replaces this text unless the chosen filter equals the field's
		// current value, e.g. RequestedFilter set to NONE.
		HeaderLabel.text = Locale.Instance.Get((!(BaseModeController.Instance == null)) ? "UI/Shop/Header" : "UI/Craft");
		NoItemsLabel.text = string.Empty;
		bool bEnableFirstAvailableRecipesFilter = false;
		if (SpecialShopMode)
		{
			// The items tab is chosen when it was requested or containers were requested;
			// otherwise the crystals tab.
			Filter = ((RequestedFilter == Filters.SPECIAL_IAP_ITEMS || (RequestedIAPContainersList != null && RequestedIAPContainersList.Count > 0)) ? Filters.SPECIAL_IAP_ITEMS : Filters.SPECIAL_IAP_CRYSTALS);
		}
		else if (SpecialModeIngredient != null)
		{
			Filter = Filters.SPECIAL_INGREDIENT;
		}
		else if (RequestedRecipe != null)
		{
			// A recipe opens on its station tab only when that construction has been learned,
			// otherwise on WEAPONS; e.g. a STOVE recipe with no stove learned opens WEAPONS.
			// METAL_WORKBENCH always opens its own tab, and WORKBENCH also does on a SECONDARY
			// map.
			switch (RequestedRecipe.Type)
			{
			case RecipeData.Types.ANVIL:
				Filter = (GameClient.player.IsConstructionRecipeLearned(Item.Types.ANVIL) ? Filters.ANVIL : Filters.WEAPONS);
				break;
			case RecipeData.Types.CAMPFIRE:
				Filter = (GameClient.player.IsConstructionRecipeLearned(Item.Types.CAMPFIRE) ? Filters.CAMPFIRE : Filters.WEAPONS);
				break;
			case RecipeData.Types.CONSTRUCTION:
				Filter = ((!isAnyConstructionRecipeLearned()) ? Filters.WEAPONS : Filters.CONSTRUCTION_YARD);
				break;
			case RecipeData.Types.FIREPLACE:
				Filter = (GameClient.player.IsConstructionRecipeLearned(Item.Types.FIREPLACE) ? Filters.FIREPLACE : Filters.WEAPONS);
				break;
			case RecipeData.Types.FUMATORY:
				Filter = (GameClient.player.IsConstructionRecipeLearned(Item.Types.FUMATORY) ? Filters.FUMATORY : Filters.WEAPONS);
				break;
			case RecipeData.Types.LAB_BENCH:
				Filter = (GameClient.player.IsConstructionRecipeLearned(Item.Types.LAB_BENCH) ? Filters.LAB_BENCH : Filters.WEAPONS);
				break;
			case RecipeData.Types.METAL_WORKBENCH:
				Filter = Filters.METAL_WORKBENCH;
				break;
			case RecipeData.Types.POT_STILL:
				Filter = (GameClient.player.IsConstructionRecipeLearned(Item.Types.POT_STILL) ? Filters.POT_STILL : Filters.WEAPONS);
				break;
			case RecipeData.Types.STOVE:
				Filter = (GameClient.player.IsConstructionRecipeLearned(Item.Types.STOVE) ? Filters.STOVE : Filters.WEAPONS);
				break;
			case RecipeData.Types.WORKBENCH:
				Filter = ((GameClient.player.IsConstructionRecipeLearned(Item.Types.WORKBENCH) || Useful.GetCurrentMapType() == MapTypes.SECONDARY) ? Filters.WORKBENCH : Filters.WEAPONS);
				break;
			default:
				Filter = Filters.WEAPONS;
				break;
			}
			// After the tabs exist, this makes Start check whether the chosen tab came out
			// disabled.
			bEnableFirstAvailableRecipesFilter = true;
		}
		else if (RequestedIAPContainersList != null && RequestedIAPContainersList.Count > 0)
		{
			Filter = Filters.SPECIAL_IAP_ITEMS;
		}
		else
		{
			Filter = RequestedFilter;
		}
		bool bIsPhoneAspectRatio;
		bool bPhonesResolution = Useful.IsPhoneResolution(out bIsPhoneAspectRatio);
		// Property toggles are made in this fixed order and laid out once.
		registerRecipeFilter(RecipeData.PropertyTypes.WEAPON, bPhonesResolution);
		registerRecipeFilter(RecipeData.PropertyTypes.ARMOR, bPhonesResolution);
		registerRecipeFilter(RecipeData.PropertyTypes.MEDICINE, bPhonesResolution);
		registerRecipeFilter(RecipeData.PropertyTypes.FOOD, bPhonesResolution);
		registerRecipeFilter(RecipeData.PropertyTypes.DEFAULT, bPhonesResolution);
		RecipeFilterButtonsGroup.Reposition();
		if (SpecialShopMode)
		{
			registerFilter(Filters.SPECIAL_IAP_CRYSTALS, false);
			// The items tab is added only when no game menu instance exists.
			if (UIGameMenu.Instance == null)
			{
				registerFilter(Filters.SPECIAL_IAP_ITEMS, false);
			}
		}
		else if (SpecialModeIngredient != null)
		{
			registerFilter(Filters.SPECIAL_INGREDIENT, false);
		}
		else
		{
			// Outside special modes the recipes tab is always usable; base mode adds shop tabs,
			// otherwise station tabs appear only for learned constructions and are usable by
			// proximity or ShowAllRecipes.
			registerFilter(Filters.WEAPONS, true);
			if (BaseModeController.Instance != null)
			{
				registerFilter(Filters.EQUIPMENT, false);
				registerFilter(Filters.ARTIFACTS, false);
				registerFilter(Filters.RESOURCES, false);
			}
			else
			{
				if (isAnyConstructionRecipeLearned())
				{
					registerFilter(Filters.CONSTRUCTION_YARD, true);
				}
				if (GameClient.player.IsConstructionRecipeLearned(Item.Types.CAMPFIRE))
				{
					// The campfire tab is usable when the player is around camp and any campfire,
					// fireplace or stove with the player inside is active.
					bool bActiveFireNearby = false;
					foreach (Campfire allCampfire in Campfire.AllCampfires)
					{
						if (allCampfire.HasPlayerInside && allCampfire.IsActive)
						{
							bActiveFireNearby = true;
							break;
						}
					}
					foreach (Fireplace allFireplace in Fireplace.AllFireplaces)
					{
						if (allFireplace.HasPlayerInside && allFireplace.IsActive)
						{
							bActiveFireNearby = true;
							break;
						}
					}
					foreach (Stove allStove in Stove.AllStoves)
					{
						if (allStove.HasPlayerInside && allStove.IsActive)
						{
							bActiveFireNearby = true;
							break;
						}
					}
					registerFilter(Filters.CAMPFIRE, (GameClient.player.PlayerData.IsAroundCamp && bActiveFireNearby) || ShowAllRecipes);
				}
				if (GameClient.player.IsConstructionRecipeLearned(Item.Types.FIREPLACE))
				{
					bool bActiveFireplaceNearby = false;
					foreach (Fireplace allFireplace2 in Fireplace.AllFireplaces)
					{
						if (allFireplace2.HasPlayerInside && allFireplace2.IsActive)
						{
							bActiveFireplaceNearby = true;
							break;
						}
					}
					foreach (Stove allStove2 in Stove.AllStoves)
					{
						if (allStove2.HasPlayerInside && allStove2.IsActive)
						{
							bActiveFireplaceNearby = true;
							break;
						}
					}
					// Near a fireplace with none active, the flag set here makes a later tap on
					// the disabled tab explain that the fire must be lit.
					if (GameClient.player.PlayerData.IsNearFireplace && !bActiveFireplaceNearby)
					{
						bPlayerIsNearInactiveFireplace = true;
					}
					registerFilter(Filters.FIREPLACE, ((GameClient.player.PlayerData.IsNearFireplace || GameClient.player.PlayerData.IsNearStove) && bActiveFireplaceNearby) || ShowAllRecipes);
				}
				// The fumatory tab exists only on the PRIMARY map.
				if (Useful.GetCurrentMapType() == MapTypes.PRIMARY && GameClient.player.IsConstructionRecipeLearned(Item.Types.FUMATORY))
				{
					registerFilter(Filters.FUMATORY, GameClient.player.PlayerData.IsNearFumatory || ShowAllRecipes);
				}
				if (GameClient.player.IsConstructionRecipeLearned(Item.Types.ANVIL))
				{
					registerFilter(Filters.ANVIL, GameClient.player.PlayerData.IsNearAnvil || ShowAllRecipes);
				}
				if (GameClient.player.IsConstructionRecipeLearned(Item.Types.POT_STILL))
				{
					registerFilter(Filters.POT_STILL, GameClient.player.PlayerData.IsNearPotStill || ShowAllRecipes);
				}
				if (GameClient.player.IsConstructionRecipeLearned(Item.Types.WORKBENCH) || Useful.GetCurrentMapType() == MapTypes.SECONDARY)
				{
					registerFilter(Filters.WORKBENCH, GameClient.player.PlayerData.IsNearWorkbench || GameClient.player.PlayerData.IsNearMetalWorkbench || ShowAllRecipes);
				}
				// On a SECONDARY map the lab bench tab is created only when it would be usable,
				// while the metal workbench tab is always created.
				if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
				{
					if (GameClient.player.PlayerData.IsNearLabBench || ShowAllRecipes)
					{
						registerFilter(Filters.LAB_BENCH, GameClient.player.PlayerData.IsNearLabBench || ShowAllRecipes);
					}
					registerFilter(Filters.METAL_WORKBENCH, GameClient.player.PlayerData.IsNearMetalWorkbench || ShowAllRecipes);
				}
				registerFilter(Filters.FAVOURITES, false);
				registerFilter(Filters.BLUEPRINTS, false);
				// When the tab picked for a requested recipe is disabled, its recipe type is kept
				// so Update can show which construction is needed.
				if (bEnableFirstAvailableRecipesFilter)
				{
					int disabledPhase = (int)CraftFilterStates.DISABLED;
					for (int i = 0; i < filtersList.size; i++)
					{
						UICheckButton filterButton = filtersList[i];
						CraftFilterData craftFilterData = (CraftFilterData)filterButton.UserData;
						if (craftFilterData.FilterType == Filter && filterButton.Phase == disabledPhase)
						{
							unavailableConstructionType = craftFilterData.RecipeType;
							break;
						}
					}
				}
			}
		}
		FilterButtonsGroup.Reposition();
	}

	private void OnDisable()
	{
		if (ServerConnection.Instance != null && ServerConnection.Instance.UseServer)
		{
			if (IAPData.S != null)
			{
				IAPData.S.Reloaded -= RefillItemsList;
			}
			if (ServerCurrencyStatisticsManager.Instance != null)
			{
				ServerCurrencyStatisticsManager.Instance.ServerBalanceCorrectionHandled -= updateCurrency;
			}
		}
	}

	/// <summary>
	/// A forced closure has already done this cleanup. The static requests are reset so the next
	/// opening starts plain; RequestedFilter and OnClosed are kept.
	/// </summary>
	protected override void OnDestroy()
	{
		if (bForcedDestruction)
		{
			return;
		}
		base.OnDestroy();
		RequestedRecipe = null;
		RequestedIAPContainersList = null;
		SpecialModeIngredient = null;
		SpecialShopMode = false;
		Instance = null;
		if (serverConnectionCheckCoroutine != null)
		{
			Handheld.StopActivityIndicator();
			StopCoroutine(serverConnectionCheckCoroutine);
			serverConnectionCheckCoroutine = null;
		}
		if (currentIAPPremShopSyncManagerActionResetCallback != null)
		{
			currentIAPPremShopSyncManagerActionResetCallback();
			currentIAPPremShopSyncManagerActionResetCallback = null;
		}
		animationTickCount = 0;
	}

	/// <summary>
	/// On resume a pending retry is moved to now, so Update retries the sync on its next frame.
	/// </summary>
	private void OnApplicationPause(bool bPaused)
	{
		if (!bPaused && serverConnectionRecheckTime > 0f)
		{
			serverConnectionRecheckTime = Time.realtimeSinceStartup;
		}
	}

	protected override void Update()
	{
		base.Update();
		// In special mode the currency labels are refreshed every frame.
		if (SpecialShopMode)
		{
			updateCurrency();
		}
		if (!UIWindowsManager.IsAnimating)
		{
			// The construction message comes before the IAP error; one message at most per frame,
			// and only while no window is animating.
			if (unavailableConstructionType != RecipeData.Types.DEFAULT)
			{
				UI.ShowRequiredConstructionMessageBox(unavailableConstructionType);
				unavailableConstructionType = RecipeData.Types.DEFAULT;
			}
			else if (bShowIAPErrorMessage)
			{
				UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/IAP/FailureMessage"), UIMessageBox.BackgroundTypes.SUICIDE);
				bShowIAPErrorMessage = false;
			}
		}
		// Only the crystals tab refills; the block flag is cleared first, since fillItemsList
		// would otherwise return without doing anything.
		if (serverConnectionRecheckTime != 0f && Time.realtimeSinceStartup >= serverConnectionRecheckTime)
		{
			serverConnectionRecheckTime = 0f;
			if (filter == Filters.SPECIAL_IAP_CRYSTALS)
			{
				bBlockItemsListUpdate = false;
				fillItemsList(true);
			}
		}
		// While no ad is showing, ad-priced rows on the items tab are updated once a second.
		if (!GameLauncher.IsAdvertisementBeingShown && filter == Filters.SPECIAL_IAP_ITEMS && Time.realtimeSinceStartup >= refreshTime)
		{
			for (int i = 0; i < craftItemsList.VisibleItemsList.size; i++)
			{
				ShopItemsListConfigurator shopItemsListConfigurator = craftItemsList.VisibleItemsList.buffer[i];
				if (shopItemsListConfigurator.CurrentIAPContainer.CurrencyType == CommonNetwork.CurrencyType.AD)
				{
					craftItemsList.UpdateItem(shopItemsListConfigurator);
				}
			}
			refreshTime = Time.realtimeSinceStartup + 1f;
		}
	}

	/// <summary>
	/// On the second tick only, the list view and every row control are switched off and on again;
	/// the counter then stays at 2 until OnDestroy resets it.
	/// </summary>
	protected override void tickAnimation()
	{
		base.tickAnimation();
		switch (animationTickCount)
		{
		case 0:
			animationTickCount++;
			break;
		case 1:
			{
				animationTickCount++;
				VerticalItemsListView.CachedGameObject.SetActive(false);
				VerticalItemsListView.CachedGameObject.SetActive(true);
				for (int i = 0; i < craftItemsList.ControlsList.size; i++)
				{
					UIShopItem shopItem = craftItemsList.ControlsList.buffer[i];
					shopItem.CachedGameObject.SetActive(false);
					shopItem.CachedGameObject.SetActive(true);
				}
				break;
			}
		}
	}

	/// <summary>
	/// The collider is resized to the new root size before the base class handles the resize.
	/// </summary>
	protected override void onScreenResize()
	{
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		base.onScreenResize();
	}

	/// <summary>
	/// True when the player can access any CONSTRUCTION recipe; false when none is registered or
	/// none is accessible.
	/// </summary>
	private bool isAnyConstructionRecipeLearned()
	{
		BetterList<RecipeData> recipes;
		if (!RecipesManager.S.TypeRecipesMap.TryGetValue(RecipeData.Types.CONSTRUCTION, out recipes))
		{
			return false;
		}
		for (int i = 0; i < recipes.size; i++)
		{
			RecipeData recipe = recipes.buffer[i];
			if (GameClient.player.CanPlayerAccessRecipe(recipe))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Creates a tab, checks it when it matches the current Filter, and sets its icon and
	/// construction recipe type. A usable tab gets Phase 0 and adds its type to the lookup set; an
	/// unusable station tab gets Phase 1 and the disabled tint. Non-station tabs passed false keep
	/// the prefab's phase.
	/// </summary>
	private void registerFilter(Filters filterType, bool bCanFindRecipe)
	{
		UICheckButton filterButton = UI.AddUIObject<UICheckButton>(FilterButtonsGroup.CachedGameObject, FilterButtonPrefab);
		CraftFilterData craftFilterData = new CraftFilterData(filterType);
		filterButton.IsChecked = filterType == Filter;
		// Only the ingredient tab takes its icon from the item icons, named after
		// SpecialModeIngredient.
		filterButton.DynamicIconSubFolder = ((filterType == Filters.SPECIAL_INGREDIENT) ? "Items" : "CraftFilters");
		switch (filterType)
		{
		case Filters.ANVIL:
			filterButton.DynamicIcon = "anvil";
			craftFilterData.RecipeType = RecipeData.Types.ANVIL;
			break;
		case Filters.BLUEPRINTS:
			filterButton.DynamicIcon = "blueprints";
			break;
		case Filters.CAMPFIRE:
			filterButton.DynamicIcon = "campfire";
			craftFilterData.RecipeType = RecipeData.Types.CAMPFIRE;
			break;
		case Filters.CONSTRUCTION_YARD:
			filterButton.DynamicIcon = "constructionYard";
			craftFilterData.RecipeType = RecipeData.Types.CONSTRUCTION;
			break;
		case Filters.FAVOURITES:
			filterButton.DynamicIcon = "favourites";
			break;
		case Filters.FIREPLACE:
			filterButton.DynamicIcon = "fireplace";
			craftFilterData.RecipeType = RecipeData.Types.FIREPLACE;
			break;
		case Filters.FUMATORY:
			filterButton.DynamicIcon = "fumatory";
			craftFilterData.RecipeType = RecipeData.Types.FUMATORY;
			break;
		case Filters.IAP:
			filterButton.DynamicIcon = "IAP";
			break;
		case Filters.LAB_BENCH:
			filterButton.DynamicIcon = "pot_still";
			craftFilterData.RecipeType = RecipeData.Types.LAB_BENCH;
			break;
		case Filters.METAL_WORKBENCH:
			filterButton.DynamicIcon = "metalWorkbench";
			craftFilterData.RecipeType = RecipeData.Types.METAL_WORKBENCH;
			break;
		case Filters.POT_STILL:
			filterButton.DynamicIcon = "pot_still";
			craftFilterData.RecipeType = RecipeData.Types.POT_STILL;
			break;
		case Filters.SPECIAL_IAP_CRYSTALS:
			filterButton.DynamicIcon = "crystal_shop";
			break;
		case Filters.SPECIAL_IAP_ITEMS:
			filterButton.DynamicIcon = "IAP";
			break;
		case Filters.SPECIAL_INGREDIENT:
			filterButton.DynamicIcon = SpecialModeIngredient.IconName;
			break;
		case Filters.STOVE:
			filterButton.DynamicIcon = "stove";
			craftFilterData.RecipeType = RecipeData.Types.STOVE;
			break;
		case Filters.WEAPONS:
			filterButton.DynamicIcon = "recipes";
			craftFilterData.RecipeType = RecipeData.Types.DEFAULT;
			break;
		case Filters.WORKBENCH:
			filterButton.DynamicIcon = "workbench";
			craftFilterData.RecipeType = RecipeData.Types.WORKBENCH;
			break;
		}
		if (bCanFindRecipe)
		{
			recipesLookupTypesSet.Add(craftFilterData.RecipeType);
			filterButton.Phase = 0;
		}
		else if (filterType != Filters.FAVOURITES && filterType != Filters.BLUEPRINTS && filterType != Filters.EQUIPMENT && filterType != Filters.ARTIFACTS && filterType != Filters.RESOURCES && filterType != Filters.IAP && filterType != Filters.SPECIAL_IAP_CRYSTALS && filterType != Filters.SPECIAL_IAP_ITEMS && filterType != Filters.SPECIAL_INGREDIENT)
		{
			filterButton.Phase = 1;
			UITexture texture = filterButton.GetTexture(0);
			texture.color = DisabledFilterIconColor;
		}
		filterButton.UserData = craftFilterData;
		filterButton.onCheckAction = onFilterButtonCheck;
		filtersList.Add(filterButton);
	}

	/// <summary>
	/// Each toggle starts checked when its property type is in the saved active set. The label key
	/// is built from the enum name, e.g. FOOD gives "UI/RecipePropertyTypes/FOOD". On phone
	/// resolutions the label is moved to x 23 with font size 28.
	/// </summary>
	private void registerRecipeFilter(RecipeData.PropertyTypes propertyType, bool bPhonesResolution)
	{
		UICheckButton filterButton = UI.AddUIObject<UICheckButton>(RecipeFilterButtonsGroup.CachedGameObject, RecipeFilterButtonPrefab);
		filterButton.IsChecked = globalPlayerData.Settings.ActiveRecipeFilterTypesMap.Contains(propertyType);
		string key = "UI/RecipePropertyTypes/" + propertyType;
		filterButton.Text = Locale.Instance.Get(key);
		filterButton.UserData = propertyType;
		filterButton.onCheckAction = onRecipeFilterButtonCheck;
		if (bPhonesResolution)
		{
			UILabel label = filterButton.GetLabel(0);
			UI.RepositionX(label, 23f);
			label.fontSize = 28;
		}
		recipeFiltersList.Add(filterButton);
	}

	/// <summary>
	/// Matches the Reloaded event signature; the source is not used and the scroll position is
	/// kept.
	/// </summary>
	private void RefillItemsList(IAPData source)
	{
		fillItemsList(true);
	}

	/// <summary>
	/// Does nothing while a server check runs or a failed sync blocks updates. The crystals tab
	/// first clears the list and checks the connection, and fills later from the callback. Other
	/// tabs fill from blueprints, favourites, IAP containers, recipes or a shop, then show a
	/// no-items text when empty and scroll to a requested entry.
	/// </summary>
	private void fillItemsList(bool bSaveScrollingPosition = false, bool bCheckServerConnection = true)
	{
		if (serverConnectionCheckCoroutine != null || bBlockItemsListUpdate)
		{
			return;
		}
		if (bCheckServerConnection && filter == Filters.SPECIAL_IAP_CRYSTALS)
		{
			craftItemsList.IsLocked = true;
			craftItemsList.Clear();
			craftItemsList.ResetScrolling();
			craftItemsList.IsLocked = false;
			NoItemsLabel.text = Locale.Instance.Get("UI/ServerUpdate");
			NoItemsLabel.Visible = true;
			// Handles the sync answer: success with a SERVER connection fills again with the check
			// skipped, anything else shows the server error, blocks updates and sets a retry 3
			// seconds ahead.
			Action<bool, ConnectivityTypes> shopSynked = delegate(bool result, ConnectivityTypes connectivityType)
			{
				// Ignores answers after the window is destroyed, since OnDestroy clears Instance.
				if (Instance != null)
				{
					Handheld.StopActivityIndicator();
					currentIAPPremShopSyncManagerActionResetCallback = null;
					serverConnectionCheckCoroutine = null;
					if (result && connectivityType == ConnectivityTypes.SERVER)
					{
						fillItemsList(false, false);
						serverConnectionRecheckTime = 0f;
					}
					else
					{
						NoItemsLabel.text = Useful.GetServerErrorMessage(connectivityType, result);
						bBlockItemsListUpdate = true;
						serverConnectionRecheckTime = Time.realtimeSinceStartup + 3f;
					}
				}
			};
			Action<ConnectivityTypes> connectivityCheckCallback = delegate(ConnectivityTypes connectivityType)
			{
				if (connectivityType == ConnectivityTypes.SERVER)
				{
					// On a SERVER connection the shop sync runs with a 10 second limit, and the
					// returned callback is kept so a tab change or destroy can reset it.
					currentIAPPremShopSyncManagerActionResetCallback = IapPremShopSyncManager.CheckActual(TimeSpan.FromSeconds(10.0), delegate(bool bResult)
					{
						shopSynked(bResult, connectivityType);
					});
					serverConnectionRecheckTime = 0f;
				}
				else
				{
					shopSynked(false, connectivityType);
				}
			};
			// Storing the coroutine makes further fills return early until the callback clears it.
			serverConnectionCheckCoroutine = Useful.CheckServerConnection(this, false, true, connectivityCheckCallback);
			return;
		}
		// The position is saved before the list is cleared and restored after the rebuild.
		if (bSaveScrollingPosition)
		{
			craftItemsList.SaveScrollingPosition();
		}
		// The list stays locked during the rebuild and is unlocked near the end.
		craftItemsList.IsLocked = true;
		craftItemsList.Clear();
		craftItemsList.ResetScrolling();
		if (!bSaveScrollingPosition)
		{
			craftItemsList.ResetScrolling();
		}
		for (int i = 0; i < craftItemsList.ControlsList.size; i++)
		{
			craftItemsList.ControlsList.buffer[i].ForcedUpdate = true;
		}
		ShopData shopData = null;
		RecipeData.Types recipeType = RecipeData.Types.DEFAULT;
		// Shop tabs pick a ShopData by index and station tabs a recipe type; tabs not named here
		// keep DEFAULT and no shop.
		switch (Filter)
		{
		case Filters.ANVIL:
			recipeType = RecipeData.Types.ANVIL;
			break;
		case Filters.EQUIPMENT:
			shopData = ShopsManager.S.GetShopData(0);
			break;
		case Filters.ARTIFACTS:
			shopData = ShopsManager.S.GetShopData(3);
			break;
		case Filters.BANK:
			shopData = ShopsManager.S.GetShopData(4);
			break;
		case Filters.CAMPFIRE:
			recipeType = RecipeData.Types.CAMPFIRE;
			break;
		case Filters.CONSTRUCTION_YARD:
			recipeType = RecipeData.Types.CONSTRUCTION;
			break;
		case Filters.FIREPLACE:
			recipeType = RecipeData.Types.FIREPLACE;
			break;
		case Filters.FUMATORY:
			recipeType = RecipeData.Types.FUMATORY;
			break;
		case Filters.LAB_BENCH:
			recipeType = RecipeData.Types.LAB_BENCH;
			break;
		case Filters.METAL_WORKBENCH:
			recipeType = RecipeData.Types.METAL_WORKBENCH;
			break;
		case Filters.POT_STILL:
			recipeType = RecipeData.Types.POT_STILL;
			break;
		case Filters.RESOURCES:
			shopData = ShopsManager.S.GetShopData(1);
			break;
		case Filters.STOVE:
			recipeType = RecipeData.Types.STOVE;
			break;
		case Filters.WEAPONS:
			shopData = ShopsManager.S.GetShopData(2);
			break;
		case Filters.WORKBENCH:
			recipeType = RecipeData.Types.WORKBENCH;
			break;
		}
		bool bIsRecipeFilter = Filter == Filters.WEAPONS || Filter == Filters.CONSTRUCTION_YARD || Filter == Filters.CAMPFIRE || Filter == Filters.FIREPLACE || Filter == Filters.STOVE || Filter == Filters.FUMATORY || Filter == Filters.ANVIL || Filter == Filters.POT_STILL || Filter == Filters.WORKBENCH || Filter == Filters.METAL_WORKBENCH || Filter == Filters.LAB_BENCH;
		// Blueprints already assembled or not supported in the current game mode are skipped; ones
		// that can be assembled are listed first, the rest after them in map order.
		if (Filter == Filters.BLUEPRINTS)
		{
			tempBlueprintsList.Clear();
			foreach (KeyValuePair<int, BlueprintData> blueprintPair in BlueprintsManager.S.BlueprintsMap)
			{
				if (GameClient.player.PlayerData.IsBlueprintAssembled(blueprintPair.Key) || !blueprintPair.Value.SupportedGameModes.Contains(globalPlayerData.CurrentGameMode))
				{
					continue;
				}
				if (blueprintPair.Value.CanBeAssembled())
				{
					addBlueprint(blueprintPair.Value);
				}
				else
				{
					tempBlueprintsList.Add(blueprintPair.Value);
				}
			}
			for (int i = 0; i < tempBlueprintsList.size; i++)
			{
				addBlueprint(tempBlueprintsList[i]);
			}
		}
		else if (Filter == Filters.FAVOURITES)
		{
			// Favourites are listed only when their property type is toggled on; a result item not
			// found in any shop is taken from the artifacts descriptions.
			foreach (int favouriteRecipeID in GameClient.player.PlayerData.FavouriteRecipeIDs)
			{
				RecipeData recipeData = RecipesManager.S[favouriteRecipeID];
				if (!globalPlayerData.Settings.ActiveRecipeFilterTypesMap.Contains(recipeData.PropertyType))
				{
					continue;
				}
				int shopIndexInArray = -1;
				Item resultItem = ShopsManager.S.GetAnyShopItem(recipeData.ResultingItemID, out shopIndexInArray);
				if (resultItem == null)
				{
					resultItem = ArtifactsDescriptions.S.GetItemByID(recipeData.ResultingItemID);
				}
				shopData = ShopsManager.S.GetShopData(shopIndexInArray);
				addListItem(shopData, resultItem, recipeData);
			}
		}
		else if (Filter == Filters.IAP || Filter == Filters.SPECIAL_IAP_CRYSTALS || Filter == Filters.SPECIAL_IAP_ITEMS)
		{
			// First validates each store good: goods with no matching container are skipped
			// quietly, while missing market data or a failing product lookup is logged and
			// flagged.
			bool bHasErrors = false;
			VirtualGood[] soomlaGoods = GameLauncher.SoomlaGoods;
			goodsMap.Clear();
			for (int i = 0; i < soomlaGoods.Length; i++)
			{
				VirtualGood virtualGood = soomlaGoods[i];
				int containerID = IAPIdentifiers.S.FindIDByValue(virtualGood.ItemId);
				IAPContainer iapContainer = IAPData.S[containerID];
				if (iapContainer == null)
				{
					continue;
				}
				PurchaseWithMarket purchaseWithMarket = (PurchaseWithMarket)virtualGood.PurchaseType;
				if (purchaseWithMarket == null || purchaseWithMarket.MarketItem == null)
				{
					Debug.LogError("Can't add IAP container " + iapContainer.Title + " - invalid SOOMLA data!!!");
					bHasErrors = true;
					continue;
				}
				try
				{
					StoreInfo.GetPurchasableItemWithProductId(purchaseWithMarket.MarketItem.ProductId);
				}
				catch (Exception exception)
				{
					Debug.LogError("SOOMLA logic failure!");
					Debug.LogException(exception);
					bHasErrors = true;
					continue;
				}
				goodsMap.Add(iapContainer, virtualGood);
			}
			CommonNetwork.GameModes currentGameMode = globalPlayerData.CurrentGameMode;
			foreach (KeyValuePair<int, IAPContainer> containerPair in IAPData.S.ContainersMap)
			{
				// Containers not supported in the current game mode and special offers are never
				// listed.
				if (!containerPair.Value.SupportedGameModes.Contains(currentGameMode) || containerPair.Value.IsSpecialOffer)
				{
					continue;
				}
				bool bCrystalsOnly = filter == Filters.SPECIAL_IAP_CRYSTALS;
				bool bItemsOnly = filter == Filters.SPECIAL_IAP_ITEMS;
				// The crystals tab keeps only containers of type 0 whose item is a CRYSTALS
				// special item; the items tab drops crystal containers, e.g. a crystals pack lists
				// only on the crystals tab.
				if (bCrystalsOnly || bItemsOnly)
				{
					if (bCrystalsOnly && containerPair.Value.Type != 0)
					{
						continue;
					}
					Item anyShopItem = ShopsManager.S.GetAnyShopItem(containerPair.Value.EntityID);
					SpecialItem specialItem = ((anyShopItem != null && anyShopItem.Type == Item.Types.SPECIAL) ? ((SpecialItem)anyShopItem) : null);
					bool bIsCrystals = specialItem != null && specialItem.SpecialType == SpecialItem.Types.CRYSTALS;
					if ((bCrystalsOnly && !bIsCrystals) || (bItemsOnly && bIsCrystals))
					{
						continue;
					}
				}
				VirtualGood productData = null;
				// A real-money container needs a validated store good to be listed; without one it
				// is logged and flagged.
				if (containerPair.Value.CurrencyType == CommonNetwork.CurrencyType.REAL_MONEY && !goodsMap.TryGetValue(containerPair.Value, out productData))
				{
					Debug.LogError("Can't show IAP container " + IAPIdentifiers.S.GetValue(containerPair.Key) + " - virtual good is not registered!");
					bHasErrors = true;
				}
				else
				{
					AddIAPContainer(containerPair.Value, productData);
				}
			}
			// Errors are shown once, and only when found on the first IAP enumeration.
			if (bFirstIAPItemsEnumeration && bHasErrors)
			{
				bShowIAPErrorMessage = true;
			}
			bFirstIAPItemsEnumeration = false;
		}
		else if (Filter == Filters.SPECIAL_INGREDIENT)
		{
			// Lists accessible, toggled-on recipes that use the ingredient in three tiers: recipes
			// craftable now and near their station first, then constructions, then the rest.
			secondaryItemsList.Clear();
			lastItemsList.Clear();
			foreach (KeyValuePair<int, RecipeData> recipePair in RecipesManager.S.RecipesMap)
			{
				RecipeData recipe = recipePair.Value;
				if (!GameClient.player.CanPlayerAccessRecipe(recipe) || !globalPlayerData.Settings.ActiveRecipeFilterTypesMap.Contains(recipe.PropertyType))
				{
					continue;
				}
				bool bUsesIngredient = false;
				foreach (KeyValuePair<int, int> ingredientPair in recipe.RequiredIngredientsMap)
				{
					if (ingredientPair.Key == SpecialModeIngredient.ID)
					{
						bUsesIngredient = true;
						break;
					}
				}
				if (!bUsesIngredient)
				{
					continue;
				}
				int shopIndexInArray = -1;
				Item resultItem = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID, out shopIndexInArray);
				if (resultItem == null)
				{
					resultItem = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
				}
				shopData = ShopsManager.S.GetShopData(shopIndexInArray);
				bool bEnoughIngredients = false;
				if (recipe.Type == RecipeData.Types.CONSTRUCTION)
				{
					secondaryItemsList.Add(new ListData(shopData, resultItem, recipe));
				}
				else if (GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(resultItem, recipe, out bEnoughIngredients) && GameClient.player.IsPlayerNearRequiredConstruction(recipe))
				{
					addListItem(shopData, resultItem, recipe);
				}
				else
				{
					lastItemsList.Add(new ListData(shopData, resultItem, recipe));
				}
			}
			for (int i = 0; i < secondaryItemsList.size; i++)
			{
				ListData listData = secondaryItemsList.buffer[i];
				addListItem(listData.ShopData, listData.Item, listData.Recipe);
			}
			for (int i = 0; i < lastItemsList.size; i++)
			{
				ListData listData2 = lastItemsList.buffer[i];
				addListItem(listData2.ShopData, listData2.Item, listData2.Recipe);
			}
		}
		else if (bIsRecipeFilter && BaseModeController.Instance == null)
		{
			// Recipe tabs without base mode list accessible recipes of the tab's type, ignoring
			// the property toggles on the construction yard; those with enough collectibles come
			// first.
			secondaryItemsList.Clear();
			foreach (KeyValuePair<int, RecipeData> recipePair in RecipesManager.S.RecipesMap)
			{
				RecipeData recipe = recipePair.Value;
				if (!GameClient.player.CanPlayerAccessRecipe(recipe) || (Filter != Filters.CONSTRUCTION_YARD && !globalPlayerData.Settings.ActiveRecipeFilterTypesMap.Contains(recipe.PropertyType)))
				{
					continue;
				}
				int shopIndexInArray = -1;
				Item resultItem = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID, out shopIndexInArray);
				if (resultItem == null)
				{
					resultItem = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
				}
				shopData = ShopsManager.S.GetShopData(shopIndexInArray);
				if (recipe.Type != recipeType)
				{
					continue;
				}
				bool bEnoughIngredients2 = false;
				if (GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(resultItem, recipe, out bEnoughIngredients2))
				{
					addListItem(shopData, resultItem, recipe);
				}
				else
				{
					secondaryItemsList.Add(new ListData(shopData, resultItem, recipe));
				}
			}
			for (int i = 0; i < secondaryItemsList.size; i++)
			{
				ListData listData3 = secondaryItemsList.buffer[i];
				addListItem(listData3.ShopData, listData3.Item, listData3.Recipe);
			}
		}
		else if (shopData != null)
		{
			for (int i = 0; i < shopData.ItemsList.size; i++)
			{
				Item shopItem = shopData.ItemsList.buffer[i];
				addListItem(shopData, shopItem, null);
			}
		}
		if (bSaveScrollingPosition)
		{
			craftItemsList.RestoreScrollingPosition();
		}
		craftItemsList.IsLocked = false;
		// The empty text depends on the tab; on the crystals tab it reports no connection.
		NoItemsLabel.Visible = craftItemsList.ItemsCount == 0;
		if (NoItemsLabel.Visible)
		{
			switch (Filter)
			{
			case Filters.BLUEPRINTS:
				NoItemsLabel.text = Locale.Instance.Get("UI/NoAvailableBlueprints");
				break;
			case Filters.FAVOURITES:
				NoItemsLabel.text = Locale.Instance.Get("UI/Craft/NoFavouriteRecipes");
				break;
			case Filters.IAP:
			case Filters.SPECIAL_IAP_CRYSTALS:
			case Filters.SPECIAL_IAP_ITEMS:
				NoItemsLabel.text = Locale.Instance.Get((filter != Filters.SPECIAL_IAP_CRYSTALS) ? "UI/IAP/NoAvailablePurchases" : "UI/NoAccess/NoConnection");
				break;
			default:
				NoItemsLabel.text = Locale.Instance.Get("UI/Craft/NoRecipes");
				break;
			}
		}
		// A requested recipe is scrolled to once and then cleared, even if it is not in this list.
		if (RequestedRecipe != null)
		{
			ShopItemsListConfigurator requestedItem = craftItemsList.GetItemByID(RequestedRecipe);
			if (requestedItem != null)
			{
				craftItemsList.ScrollToItem(requestedItem);
			}
			RequestedRecipe = null;
		}
		else if (RequestedIAPContainersList != null && RequestedIAPContainersList.Count > 0 && !bProcessedRequestedIAPContainersList)
		{
			ShopItemsListConfigurator requestedContainerItem = craftItemsList.GetItemByID(RequestedIAPContainersList[0]);
			if (requestedContainerItem != null)
			{
				craftItemsList.ScrollToItem(requestedContainerItem);
			}
			bProcessedRequestedIAPContainersList = true;
		}
	}

	private void addListItem(ShopData shop, Item item, RecipeData recipe)
	{
		// Rows are keyed by their recipe, which is how RefreshItem and the purchase animation find
		// them again.
		ShopItemsListConfigurator shopItemsListConfigurator = new ShopItemsListConfigurator();
		shopItemsListConfigurator.Owner = this;
		shopItemsListConfigurator.UniqueID = recipe;
		shopItemsListConfigurator.Shop = shop;
		shopItemsListConfigurator.Recipe = recipe;
		shopItemsListConfigurator.CurrentItem = item;
		craftItemsList.Add(shopItemsListConfigurator);
	}

	private void addBlueprint(BlueprintData blueprint)
	{
		// Blueprint rows are keyed by the blueprint itself.
		ShopItemsListConfigurator shopItemsListConfigurator = new ShopItemsListConfigurator();
		shopItemsListConfigurator.Owner = this;
		shopItemsListConfigurator.UniqueID = blueprint;
		shopItemsListConfigurator.CurrentBlueprint = blueprint;
		craftItemsList.Add(shopItemsListConfigurator);
	}

	private void AddIAPContainer(IAPContainer container, VirtualGood productData)
	{
		// Container rows are keyed by the container, matching the ID the container purchase
		// animation looks up.
		ShopItemsListConfigurator shopItemsListConfigurator = new ShopItemsListConfigurator();
		shopItemsListConfigurator.Owner = this;
		shopItemsListConfigurator.UniqueID = container;
		shopItemsListConfigurator.CurrentIAPContainer = container;
		shopItemsListConfigurator.IAPProductData = productData;
		craftItemsList.Add(shopItemsListConfigurator);
	}

	/// <summary>
	/// Unchecks are ignored. A disabled tab still switches the list and then explains why it is
	/// disabled: the inactive-fireplace message for campfire and fireplace, else the required
	/// construction.
	/// </summary>
	private void onFilterButtonCheck(UICheckButton button)
	{
		if (!button.IsChecked)
		{
			return;
		}
		CraftFilterData craftFilterData = (CraftFilterData)button.UserData;
		Filter = craftFilterData.FilterType;
		CraftFilterStates craftFilterStates = (CraftFilterStates)button.Phase;
		if (craftFilterStates == CraftFilterStates.DISABLED)
		{
			if (bPlayerIsNearInactiveFireplace && (craftFilterData.FilterType == Filters.CAMPFIRE || craftFilterData.FilterType == Filters.FIREPLACE))
			{
				UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Shop/RequiredActiveFireplaceMessage"));
			}
			else if (bPlayerIsNearInactiveStove && (craftFilterData.FilterType == Filters.CAMPFIRE || craftFilterData.FilterType == Filters.FIREPLACE || craftFilterData.FilterType == Filters.STOVE))
			{
				UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Shop/RequiredActiveStoveMessage"));
			}
			else
			{
				UI.ShowRequiredConstructionMessageBox(craftFilterData.RecipeType);
			}
		}
	}

	/// <summary>
	/// Each toggle updates and saves the player's settings at once and rebuilds the list from the
	/// top.
	/// </summary>
	private void onRecipeFilterButtonCheck(UICheckButton button)
	{
		RecipeData.PropertyTypes propertyTypes = (RecipeData.PropertyTypes)button.UserData;
		if (button.IsChecked)
		{
			globalPlayerData.Settings.ActiveRecipeFilterTypesMap.Add(propertyTypes);
		}
		else
		{
			globalPlayerData.Settings.ActiveRecipeFilterTypesMap.Remove(propertyTypes);
		}
		globalPlayerData.SaveData();
		fillItemsList(false);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close();
	}

	/// <summary>
	/// Mode and game object are read first because OnDestroy resets SpecialShopMode. Cleanup runs
	/// directly, and the flag then makes the engine's own OnDestroy skip it. The closing animation,
	/// OnClosed and the IAP popups of Close are skipped; only the HUD store button is unticked.
	/// </summary>
	public void ForceClosure()
	{
		bool bSpecialShopMode = SpecialShopMode;
		GameObject cachedGameObject = CachedGameObject;
		OnDestroy();
		bForcedDestruction = true;
		UnityEngine.Object.Destroy(cachedGameObject);
		if ((bool)HUD.Instance)
		{
			if (bSpecialShopMode)
			{
				HUD.Instance.SpecialStoreButton.IsChecked = false;
			}
			else
			{
				HUD.Instance.StoreButton.IsChecked = false;
			}
		}
	}

	/// <summary>
	/// Refreshes menu indicators, unticks the HUD store button that opened this mode, schedules
	/// OnClosed for the end of the animation and shows aggregated IAP popups before the base close
	/// runs.
	/// </summary>
	public override void Close(AnimationTypes animationType = AnimationTypes.TOP)
	{
		if ((bool)IngameMenuController.Instance)
		{
			IngameMenuController.Instance.RefreshIndicators();
		}
		if ((bool)HUD.Instance)
		{
			if (SpecialShopMode)
			{
				HUD.Instance.SpecialStoreButton.IsChecked = false;
			}
			else
			{
				HUD.Instance.StoreButton.IsChecked = false;
			}
		}
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		GameClient.player.ShowAgregatedIAPPopupMessages();
		base.Close(animationType);
	}
}
