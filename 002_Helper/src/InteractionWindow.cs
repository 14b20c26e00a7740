/*
 * A modal interaction window that lists craft shortcuts for a station, construction placeholder or
 * puddle, plus a second fuel or ingredient list for campfire-like stations and placeholders. The
 * caller sets the static configuration fields before the window is created: Awake reads
 * ConstructionType to pick the layout and compatible recipe types, and Start reads HeaderText and
 * PlaceholderTrigger to label and fill both lists. Button clicks change inventory or placeholder
 * state and then call fillCraftList and fillFuelList again, keeping the scroll position. Work that
 * has to wait until the window has gone is stored in OnClosed, and Close hands it to
 * UIWindowsManager.OnAnimationsEnd.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class InteractionWindow : UIWindow
{
	// Properties
	public static InteractionWindow Instance { get; private set; }

	/// <summary>
	/// Holds the result of the last placeholder pass of fillFuelList: true only when, for every
	/// required ingredient, the amount already placed plus the inventory amount reaches the
	/// required amount.
	/// </summary>
	public bool CanCurrentConstructionBeBuilt
	{
		get
		{
			return this.bConstructionCanBeBuilt;
		}
	}


	// Fields
	public UISprite   Header;
	public UILabel    HeaderLabel;
	public UISprite   TopBackground;
	public UISprite   BottomBackground;
	public UILabel    CraftHeaderLabel;
	public UILabel    FuelHeaderLabel;
	public UILabel    NoCraftShortcutsLabel;
	public UILabel    NoFuelShortcutsLabel;
	public UIListView CraftListView;
	public UIListView FuelListView;
	public UICustomButton CloseButton;
	public UICustomButton ActionButton;
	public Transform  Contents;
	public float      ShrinkedModeYDelta;
	public int        ShrinkedModeBackgroundHeightDelta;

	/// <summary>
	/// The counter is static, so all instances share it; tickAnimation acts only when it reads 1.
	/// </summary>
	private static int animationTickCount = 0;

	// Misc
	private UIList<UICraftShortcutButton, CraftShorcutConfigurator> craftShortcutsList;
	private UIList<UICustomButton, FuelShorcutConfigurator>         fuelShortcutsList;
	/// <summary>
	/// Filled in Awake from ConstructionType. It decides which recipe types fillCraftList lists and
	/// whether fillFuelList builds the campfire fuel list.
	/// </summary>
	private HashSet<RecipeData.Types> compatibleRecipeTypes = new HashSet<RecipeData.Types>();
	private bool bConstructionCanBeBuilt;
	/// <summary>
	/// Maps item ID to the total amount across all of the player's fuel stacks with that ID. It is
	/// cleared and rebuilt on each campfire fuel fill.
	/// </summary>
	private Dictionary<int, int> campfireIngredientsMap = new Dictionary<int, int>();
	/// <summary>
	/// Scratch buffer for RecipesManager.FindRecipes, reused so each ingredient lookup does not
	/// allocate a new list.
	/// </summary>
	private BetterList<RecipeData> recipesList = new BetterList<RecipeData>();
	/// <summary>
	/// Scratch buffer passed by ref to TakePlayerItems in grabWater.
	/// </summary>
	private BetterList<Item> tempItemsList = new BetterList<Item>();

	/// <summary>
	/// An action to run after the close animation ends. It is set before a Close call and consumed
	/// by Close.
	/// </summary>
	private static Action OnClosed = null;

	/// <summary>
	/// These static fields configure the next window instance and must be set before it is
	/// instantiated. Only PlaceholderTrigger is cleared in OnDestroy.
	/// </summary>
	static public string                    HeaderText           = string.Empty;
	static public ConstructionPlaceholderTrigger PlaceholderTrigger   = null;
	static public Construction              CurrentConstruction  = null;
	static public RecipeData.Types          ConstructionType = RecipeData.Types.DEFAULT;

	private float nextHotKeyTime = -1f;


	// Methods
	protected override void Awake()
	{
		base.Awake();

		// Stretches the window's collider to the full active UI size.
		BoxCollider2D boxCollider = this.GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(boxCollider, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

		// Assign buttons actions
		this.CloseButton.onClickAction  = this.onCloseButtonClick;
		this.ActionButton.onClickAction = this.onActionButtonClick;

		// Hide
		this.NoCraftShortcutsLabel.Visible = false;
		this.NoFuelShortcutsLabel.Visible  = false;

		// Styles
		bool bShrinkMode = ConstructionType != RecipeData.Types.CAMPFIRE &&
						   ConstructionType != RecipeData.Types.CONSTRUCTION &&
						   ConstructionType != RecipeData.Types.FIREPLACE &&
						   ConstructionType != RecipeData.Types.STOVE;

		// The set is filled by reference, so the same HashSet instance is reused.
		RecipeData.GetCompatibleRecipeTypes(ConstructionType, ref this.compatibleRecipeTypes);

		this.craftShortcutsList = new UIList<UICraftShortcutButton, CraftShorcutConfigurator>(this.CraftListView);
		this.fuelShortcutsList  = new UIList<UICustomButton, FuelShorcutConfigurator>        (this.FuelListView);

		// Assign click actions to the buttons
		for (int i = 0; i < this.craftShortcutsList.ControlsList.size; ++i)
		{
			UICraftShortcutButton btn = this.craftShortcutsList.ControlsList.buffer[i];
			btn.onClickAction = this.onCraftShortcutButtonClick;
		}

		for (int i=0; i<this.fuelShortcutsList.ControlsList.size; ++i)
		{
			UICustomButton btn = this.fuelShortcutsList.ControlsList.buffer[i];
			btn.onClickAction      = this.onCampfireFuelButtonClick;
			btn.onRightClickAction = this.onCampfireFuelRightButtonClick;
		}

		if (bShrinkMode)
		{
			// The contents move by half the delta while the action button moves by the full delta
			// in the other direction, and the top background grows to cover the fuel area that is
			// hidden.
			Useful.RepositionY(this.Contents, this.Contents.localPosition.y - this.ShrinkedModeYDelta * 0.5f);
			UI.RepositionY(this.ActionButton, this.ActionButton.CachedTransform.localPosition.y + this.ShrinkedModeYDelta);
			this.TopBackground.height += this.ShrinkedModeBackgroundHeightDelta;
			this.BottomBackground.Visible = false;
			this.fuelShortcutsList.Visible = false;
			this.FuelHeaderLabel.Visible = false;
		}

		InteractionWindow.Instance = this;
	}

	// Use this for initialization
	private void Start()
	{
		// Header
		this.HeaderLabel.text = InteractionWindow.HeaderText;

		// Close button
		this.ActionButton.Text = Locale.Instance.Get("UI/Interaction/Close");

		// Fill list
		string craftKey = "UI/HUD/CraftHeader";
		// At a puddle the craft header names the zone's action. Zone types other than acid and
		// water keep the generic craft header.
		if (InteractionWindow.ConstructionType == RecipeData.Types.PUDDLE)
		{
			switch (FPSPlayer.Instance.PuddleZoneType)
			{
				case WaterFreeZoneTrigger.ZoneTypes.ACID:  { craftKey = "UI/HUD/CollectAcid";  break; }
				case WaterFreeZoneTrigger.ZoneTypes.WATER: { craftKey = "UI/HUD/GatherWater"; break; }
			}
		}
		this.CraftHeaderLabel.text = Locale.Instance.Get(craftKey);

		this.NoCraftShortcutsLabel.text = Locale.Instance.Get("UI/Craft/NoRecipes");
		this.fillCraftList(false);

		// This is false in compact mode, so the fuel list is only filled for the four fuel-capable
		// types.
		if (this.fuelShortcutsList.Visible)
		{
			// With a placeholder the list shows construction ingredients; without one it shows
			// campfire fuel.
			string fuelHeader = Locale.Instance.Get((InteractionWindow.PlaceholderTrigger != null) ? "UI/Construction/IngredientsHeader" : "UI/HUD/CampfireFuelHeader");
			this.FuelHeaderLabel.text = fuelHeader;
			this.NoFuelShortcutsLabel.text = Locale.Instance.Get("UI/Purgatory/NoShopItems");
			this.fillFuelList(false);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Clears the static trigger so the next window does not see a stale placeholder.
		// ConstructionType, HeaderText and CurrentConstruction keep their values.
		PlaceholderTrigger = null;
		InteractionWindow.Instance = null;
	}

	protected override void tickAnimation()
	{
		base.tickAnimation();

		// Nothing happens while the counter is 0. At 1 the list views and each of their buttons
		// are deactivated and reactivated, which runs their OnDisable and OnEnable so the widgets
		// refresh their layout after the window's first animation tick.
		switch (animationTickCount)
		{
			case 0:
			{
				++InteractionWindow.animationTickCount;
				break;
			}

			case 1:
			{
				++InteractionWindow.animationTickCount;

				// Reposition
				this.CraftListView.CachedGameObject.SetActive(false);
				this.CraftListView.CachedGameObject.SetActive(true);

				for (int i=0; i<this.craftShortcutsList.ControlsList.size; ++i)
				{
					UICraftShortcutButton btn = this.craftShortcutsList.ControlsList[i];
					btn.CachedGameObject.SetActive(false);
					btn.CachedGameObject.SetActive(true);
				}

				this.FuelListView.CachedGameObject.SetActive(false);
				this.FuelListView.CachedGameObject.SetActive(true);

				for (int i=0;i<this.fuelShortcutsList.ControlsList.size;++i)
				{
					UICustomButton btn = this.fuelShortcutsList.ControlsList[i];
					btn.CachedGameObject.SetActive(false);
					btn.CachedGameObject.SetActive(true);
				}

				break;
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		// A negative TTL, or no current construction, leaves the header as it was. Otherwise the
		// remaining lifetime is appended to the base header text every frame.
		float ttl = (InteractionWindow.CurrentConstruction != null) ? InteractionWindow.CurrentConstruction.GetTTL() : -1f;
		if (ttl >= 0f)
		{
			this.HeaderLabel.text = InteractionWindow.HeaderText + " ("+ Locale.Instance.Get("UI/Characteristics/CampLifeTime") + " "+ DayController.RSecondsToString(ttl) +")";
		}
	}

	/// <summary>
	/// Rebuilds the craft list in one of three modes: construction placeholder, puddle or recipe
	/// station. When bSaveScrolling is true, used for rebuilds after a click, the scroll position
	/// is saved and restored. When it is false, used on the first fill, the scroll is reset. The
	/// list stays locked while entries are added.
	/// </summary>
	private void fillCraftList(bool bSaveScrolling)
	{
		if (bSaveScrolling)
			this.craftShortcutsList.SaveScrollingPosition();

		this.craftShortcutsList.IsLocked = true;
		this.craftShortcutsList.Clear();

		if (!bSaveScrolling)
			this.craftShortcutsList.ResetScrolling();

		if (InteractionWindow.ConstructionType == RecipeData.Types.CONSTRUCTION)
		{
			// The build button carries the recipe's craft time at multiplier 1. PlaceholderTrigger
			// must not be null in this mode.
			this.addSpecialShortcut(UICraftShortcutButton.SpecialTypes.BUILD_BUTTON, InteractionWindow.PlaceholderTrigger.Placeholder.Recipe.GetActualCraftTime(1f), null);

			// Add cancel button
			if (InteractionWindow.PlaceholderTrigger.ManualPlaceholderRecipeID == -1)
				this.addSpecialShortcut(UICraftShortcutButton.SpecialTypes.BUILD_CANCEL_BUTTON, 0f, null);
		}
		else if (InteractionWindow.ConstructionType == RecipeData.Types.PUDDLE)
		{
			// For each exchange entry whose source item the player holds, one puddle shortcut is
			// added carrying the first stack of that item. Zone types other than acid and water
			// add nothing.
			Dictionary<int, int> exchangeMap = null;
			string headerKey = string.Empty;
			switch (FPSPlayer.Instance.PuddleZoneType)
			{
				case WaterFreeZoneTrigger.ZoneTypes.ACID:  { exchangeMap = GameSettings.S.AcidPuddleExchangeMap;  headerKey = "UI/HUD/CollectAcid";  break; }
				case WaterFreeZoneTrigger.ZoneTypes.WATER: { exchangeMap = GameSettings.S.WaterPuddleExhchangeMap; headerKey = "UI/HUD/GatherWater"; break; }
			}

			if (exchangeMap != null)
			{
				foreach (KeyValuePair<int, int> pair in exchangeMap)
				{
					List<Item> itemsList = GameClient.player.Inventory.GetItemsByID(pair.Key);
					if (itemsList != null && itemsList.Count > 0)
					{
						// Get resulting item
						Item resultItem = ShopsManager.S.GetAnyShopItem(pair.Value);

						// Add shortcut
						this.addSpecialShortcut(UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT, 0f, itemsList[0]);
					}
				}
			}
		}
		else
		{
			RecipesManager recipeManager = RecipesManager.S;
			Player player = GameClient.player;

			// A recipe is listed when the player can access it or has favourited it, and when the
			// player has enough collectibles. A recipe lacking collectibles still stays if its
			// type does not block crafting and the player has a crafted-items entry for it.
			foreach (RecipeData.Types recipeType in this.compatibleRecipeTypes)
			{
				BetterList<RecipeData> recipesList = null;
				if (!recipeManager.TypeRecipesMap.TryGetValue(recipeType, out recipesList))
					continue;

				// Blocking craft types never keep their entry on the strength of crafted items
				// alone.
				bool canKeepCrafted = !RecipeData.IsBlockingCraftType(recipeType);

				for (int j=0;j<recipesList.size;++j)
				{
					RecipeData recipe = recipesList.buffer[j];

					// Is unknown?
					if (!player.CanPlayerAccessRecipe(recipe) && !player.PlayerData.IsRecipeBeingFavourite(recipe.ID))
						continue;

					// Is ingredient unavailable?
					bool bIsIngredientAvailable = false;
					if (!player.DoesPlayerHaveEnoughCollectiblesForPurchase(null, recipe, out bIsIngredientAvailable))
					{
						BetterList<CraftedItemData> craftedItemsList = null;
						if (!canKeepCrafted || !player.CraftedItemsMap.TryGetValue(recipe.ID, out craftedItemsList))
							continue;
					}

					// Add shortcut
					this.addShortcut(recipe);
				}
			}
		}

		if (bSaveScrolling)
			this.craftShortcutsList.RestoreScrollingPosition();

		this.craftShortcutsList.IsLocked = false;
		// The "no recipes" label appears only when the rebuilt list has no items.
		this.NoCraftShortcutsLabel.Visible = (this.craftShortcutsList.ItemsCount == 0);
	}

	/// <summary>
	/// Puddle shortcuts use the item as their unique ID, so each source item gets its own entry.
	/// Other special buttons use their type, so there is one entry per type.
	/// </summary>
	private void addSpecialShortcut(UICraftShortcutButton.SpecialTypes specialType, float craftTime, Item item)
	{
		CraftShorcutConfigurator config = new CraftShorcutConfigurator();
		config.Owner         = this;
		if (specialType == UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT)
			config.UniqueID  = item;
		else
			config.UniqueID  = specialType;
		config.SpecialType   = specialType;
		config.CraftTime     = craftTime;
		config.CraftItem = item;
		this.craftShortcutsList.Add(config);
	}

	private void addShortcut(RecipeData recipe)
	{
		// Looks up the resulting item in the shop catalogue first, then falls back to the artifact
		// descriptions.
		Item resultItem = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
		if (resultItem == null)
			resultItem = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);

		CraftShorcutConfigurator config = new CraftShorcutConfigurator();
		config.Owner     = this;
		config.UniqueID  = recipe;
		config.Recipe    = recipe;
		config.CraftItem = resultItem;

		this.craftShortcutsList.Add(config);
	}

	/// <summary>
	/// Rebuilds the fuel list. With a placeholder it shows one entry per required ingredient with
	/// progress text and a state, records bConstructionCanBeBuilt, and starts building once every
	/// ingredient is placed. With a campfire-compatible type and no placeholder it shows one entry
	/// per fuel item ID. Otherwise the list stays empty. Scroll handling matches fillCraftList.
	/// </summary>
	private void fillFuelList(bool bSaveScrolling)
	{
		if (bSaveScrolling)
			this.fuelShortcutsList.SaveScrollingPosition();

		this.fuelShortcutsList.IsLocked = true;
		this.fuelShortcutsList.Clear();

		if (!bSaveScrolling)
			this.fuelShortcutsList.ResetScrolling();

		// These are NGUI colour tags, "[rrggbb]" opening a colour and "[-]" closing it, used to
		// colour parts of the progress text.
		string totalStartColor = "[" + NGUIText.EncodeColor(UIColors.Instance.InsufficientCollectiblesColor) + "]";
		string totalCompleteColor = "[" + NGUIText.EncodeColor(UIColors.Instance.RadarPlayerColor) + "]";

		Player player = GameClient.player;

		ShopsManager    shopManager = ShopsManager.S;
		RecipesManager  recipesManager = RecipesManager.S;
		ArtifactsDescriptions artifactsDescr = ArtifactsDescriptions.S;

		if (InteractionWindow.PlaceholderTrigger != null)
		{
			// Starts as true and is cleared by any missing or unknown ingredient. Bonus recipes
			// never complete here.
			bool bCompleted = true;
			this.bConstructionCanBeBuilt = true;
			ConstructionPlaceholder placeholder = InteractionWindow.PlaceholderTrigger.Placeholder;

			if (placeholder.Recipe.IsBonusRecipe)
				bCompleted = false;

			foreach (KeyValuePair<int, int> pair in placeholder.Recipe.RequiredIngredientsMap)
			{
				Item ingrItem = shopManager.GetAnyShopItem(pair.Key);
				if (ingrItem == null)
					ingrItem = artifactsDescr.GetItemByID(pair.Key);

				if (ingrItem != null)
				{
					int totalRequiredAmount = pair.Value;
					int totalPresentAmount = placeholder.GetTotalAmount(pair.Key);

					int inventoryAmount = player.Inventory.GetTotalAmount(ingrItem.ID);

					string totalText = string.Empty;
					HUD.CampfireFuelButtonStates state = HUD.CampfireFuelButtonStates.DEFAULT;
					// Example with 5 required and 2 placed. If the inventory has some, the text is
					// "2 / 5" with only the 5 coloured, and the state is INGREDIENTS_CAN_BE_ADDED.
					// If the inventory has none, the whole text is coloured and the state is
					// NO_INGREDIENTS. With 5 placed, the complete colour is used and the state is
					// INGREDIENTS_ADDED.
					if (totalPresentAmount < totalRequiredAmount)
					{
						if (inventoryAmount > 0)
						{
							totalText = totalPresentAmount + " / " + totalStartColor + totalRequiredAmount + "[-]";
							state = HUD.CampfireFuelButtonStates.INGREDIENTS_CAN_BE_ADDED;
						}
						else
						{
							totalText = totalStartColor + totalPresentAmount + " / " + totalRequiredAmount + "[-]";
							state = HUD.CampfireFuelButtonStates.NO_INGREDIENTS;
						}
					}
					else
					{
						totalText = totalCompleteColor + totalPresentAmount + " / " + totalRequiredAmount + "[-]";
						state = HUD.CampfireFuelButtonStates.INGREDIENTS_ADDED;
					}
					// The inventory is only queried while the ingredient is still missing, so a
					// completed ingredient yields null here.
					List<Item> inventoryItemsList = (totalPresentAmount < totalRequiredAmount) ? player.Inventory.GetItemsByID(ingrItem.ID) : null;

					// Build recipe if necessary
					RecipeData optimalRecipe = null;
					// When there are no stacks to add, which includes completed ingredients, the
					// optimal recipe for the ingredient is attached so a click can lead to
					// crafting it.
					if (inventoryItemsList == null || inventoryItemsList.Count == 0)
					{
						this.recipesList.Clear();
						recipesManager.FindRecipes(ingrItem.ID, null, ref this.recipesList);

						optimalRecipe = recipesManager.SelectOptimalRecipe(ref this.recipesList);
					}

					bool bClickable = (totalPresentAmount < totalRequiredAmount);
					this.addFuelShortcut((int) state, bClickable, ingrItem.IconName, totalText, string.Empty, new HUD.IngredientData(ingrItem.ID, optimalRecipe));

					if (totalPresentAmount < totalRequiredAmount)
						bCompleted = false;

					// Example: 2 placed plus 2 in inventory is less than 5 required, so the
					// construction cannot be built.
					if ((totalPresentAmount + inventoryAmount) < totalRequiredAmount)
						this.bConstructionCanBeBuilt = false;
				}
				else
				{
					// An ingredient ID unknown to both catalogues blocks both completion and
					// building.
					bCompleted = false;
					this.bConstructionCanBeBuilt = false;
				}
			}

			if (bCompleted)
			{
				// Once everything is placed, building is deferred to after the close animation and
				// the window closes during this fill. This can happen right after an ingredient
				// click that supplied the last unit.
				InteractionWindow.OnClosed = delegate()
				{
					ConstructionPlaceholderTrigger.NearestPlaceholder = null;
					Item resultItem = shopManager.GetAnyShopItem(placeholder.Recipe.ResultingItemID);
					player.StartBuildingConstruction(placeholder, resultItem, placeholder.Recipe);
				};
				Close(AnimationTypes.FADE_AND_SCALE);
			}
		}
		else if (this.compatibleRecipeTypes.Contains(RecipeData.Types.CAMPFIRE))
		{
			// Sums the amounts of every stack with positive thermal power, walking item types in
			// HUD.CampfireFuelTypesOrder. Items of other types keep a power of 0 and are skipped.
			this.campfireIngredientsMap.Clear();

			for (int i=0;i<HUD.CampfireFuelTypesOrder.Length;++i)
			{
				Item.Types itemType = HUD.CampfireFuelTypesOrder[i];

				List<Item> itemsList = player.Inventory.GetItemsByType(itemType);
				if (itemsList == null)
					continue;

				for (int j=0;j<itemsList.Count;++j)
				{
					Item item = itemsList[j];

					float thermalPower = 0f;
					if (item.Type == Item.Types.FIREWOOD)
					{
						FirewoodItem firewoodItem = (FirewoodItem) item;
						thermalPower = firewoodItem.ThermalPower;
					}
					else if (item.Type == Item.Types.WEAPON)
					{
						WeaponItem weaponItem = (WeaponItem) item;
						thermalPower = weaponItem.ThermalPower;
					}

					if (thermalPower <= 0f)
						continue;

					if (this.campfireIngredientsMap.ContainsKey(item.ID))
						this.campfireIngredientsMap[item.ID] += item.Amount;
					else
						this.campfireIngredientsMap.Add(item.ID, item.Amount);
				}
			}

			foreach (KeyValuePair<int, int> pair in this.campfireIngredientsMap)
			{
				Item ingrItem = shopManager.GetAnyShopItem(pair.Key);
				if (ingrItem == null)
					ingrItem = artifactsDescr.GetItemByID(pair.Key);

				// Calc real increment
				float thermalPowerDelta = 0f;
				if (ingrItem.Type == Item.Types.FIREWOOD)
				{
					FirewoodItem firewoodItem = (FirewoodItem) ingrItem;
					thermalPowerDelta = firewoodItem.RealThermalPower;
				}
				else if (ingrItem.Type == Item.Types.WEAPON)
				{
					WeaponItem weaponItem = (WeaponItem) ingrItem;
					thermalPowerDelta = weaponItem.RealThermalPower;
				}

				string totalText = "+" + DayController.GHoursToString(thermalPowerDelta);
				string overlayText = "1 / " + pair.Value;

				// In campfire mode the user data is the boxed item ID, which the fuel click
				// handlers cast back to int.
				this.addFuelShortcut(0, true, ingrItem.IconName, totalText, overlayText, pair.Key);
			}
		}

		if (bSaveScrolling)
			this.fuelShortcutsList.RestoreScrollingPosition();

		this.fuelShortcutsList.IsLocked = false;
		this.NoFuelShortcutsLabel.Visible = (this.fuelShortcutsList.ItemsCount == 0);
	}

	private void addFuelShortcut(int phase, bool bClickable, string iconName, string text, string overlayText, object userData)
	{
		FuelShorcutConfigurator config = new FuelShorcutConfigurator();
		// The user data also serves as the unique ID. In placeholder mode each fill creates new
		// IngredientData objects.
		config.UniqueID       = userData;
		config.Phase          = phase;
		config.IsClickable    = bClickable;
		config.IconName       = iconName;
		config.Text           = text;
		config.OverlayText    = overlayText;
		config.UserData       = userData;

		this.fuelShortcutsList.Add(config);
	}

	/// <summary>
	/// Dispatches on the button's special type. Build and cancel act on PlaceholderTrigger, NONE
	/// crafts or places a recipe, and PUDDLE_SHORTCUT converts puddle source items.
	/// </summary>
	private void onCraftShortcutButtonClick(UICustomButton button)
	{
		UICraftShortcutButton craftShortcutButton = (UICraftShortcutButton) button;
		switch (craftShortcutButton.SpecialType)
		{
			case UICraftShortcutButton.SpecialTypes.BUILD_BUTTON:
			{
	          	// A successful build closes the window. Otherwise the ingredient list is refreshed
	          	// in place.
	          	if (HUD.Instance.BuildPlaceholder(InteractionWindow.PlaceholderTrigger))
	          		Close(AnimationTypes.FADE_AND_SCALE);
	          	else
	          		this.fillFuelList(true);
				break;
			}

			case UICraftShortcutButton.SpecialTypes.BUILD_CANCEL_BUTTON:
			{
				HUD.Instance.CancelConstructionBulding(InteractionWindow.PlaceholderTrigger);
          		Close(AnimationTypes.FADE_AND_SCALE);
				break;
			}

			case UICraftShortcutButton.SpecialTypes.NONE:
			{
				RecipeData recipe = craftShortcutButton.CurrentRecipe;
				Item item         = craftShortcutButton.CurrentItem;

				// Mark as viewed
				GameClient.player.PlayerData.MarkRecipeAsViewed(recipe.ID);

				// Is item (not construction)?
				bool bIsItem = (recipe.Type != RecipeData.Types.CONSTRUCTION);

				// Is ingredient unavailable?
				bool bIsIngredientAvailable = false;
				bool bIsCraftedItem         = (recipe.Type != RecipeData.Types.CONSTRUCTION && GameClient.player.CraftedItemsMap.ContainsKey(recipe.ID));

				// If any requirement fails (collectibles for a shop item, an existing crafted
				// entry, craftability or being near the required construction), the store button
				// is checked instead and nothing is crafted.
				if ((item.ShopInfo != null && bIsItem && !GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(item, recipe, out bIsIngredientAvailable)) ||
					bIsCraftedItem ||
					!GameClient.player.CanRecipeBeCrafted(recipe) ||
					!GameClient.player.IsPlayerNearRequiredConstruction(recipe))
				{
					HUD.Instance.StoreButton.IsChecked = true;
					break;
				}

				// Start crafting/building
				if (bIsItem)
				{
					// Blocking craft types start only after the window has finished closing. Other
					// items start crafting at once and the window stays open with refreshed lists.
					if (RecipeData.IsBlockingCraftType(recipe.Type))
					{
						InteractionWindow.OnClosed = delegate()
						{
							HUD.Instance.StartItemCrafting(recipe, item);
						};

						Close(AnimationTypes.FADE_AND_SCALE);
					}
					else
						HUD.Instance.StartItemCrafting(recipe, item);
				}
				else
				{
					// Placement is refused inside a house with an OK message box, and the lists
					// are not refreshed.
					if (FPSPlayer.Instance != null && FPSPlayer.Instance.IsInsideTheHouse)
					{
						UIMessageBox.Show(new UIMessageBoxSettings() { Mode = UIMessageBox.Modes.OK, Message = Locale.Instance.Get("UI/CantBuildInsideAHouse"), LeftButtonText = Locale.Instance.Get("UI/Global/Ok") });
						break;
					}

					GameClient.player.BuildConstructionPlaceholder(item, recipe, true);
				}

				// Rebuilds with the scroll kept so the lists reflect the items just consumed or
				// placed.
				this.fillCraftList(true);
				if (this.fuelShortcutsList.Visible)
					this.fillFuelList(true);

				break;
			}
			case UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT:
			{
				Dictionary<int, int> map = null;
				switch (FPSPlayer.Instance.PuddleZoneType)
				{
					case WaterFreeZoneTrigger.ZoneTypes.ACID:  { map = GameSettings.S.AcidPuddleExchangeMap; break; }
					case WaterFreeZoneTrigger.ZoneTypes.WATER: { map = GameSettings.S.WaterPuddleExhchangeMap; break; }
				}

				int totalAmount = GameClient.player.Inventory.GetTotalAmount(craftShortcutButton.CurrentItem.ID);
				// With more than one unit the player picks an amount from 1 to the total with no
				// weight cap. Choosing 0 leaves the window open. A single unit is converted
				// straight away.
				if (totalAmount > 1)
				{
					UI.ShowAmountSelectorWindow(1, totalAmount, 1, craftShortcutButton.CurrentItem.Weight, int.MaxValue, -1f, null, delegate
					{
						if (AmountSelectorWindow.Amount > 0)
						{
							this.grabWater(map, craftShortcutButton.CurrentItem, AmountSelectorWindow.Amount);
							Close(AnimationTypes.FADE_AND_SCALE);
						}
					});
				}
				else
				{
					this.grabWater(map, craftShortcutButton.CurrentItem, 1);
					Close(AnimationTypes.FADE_AND_SCALE);
				}

				break;
			}
		}
	}

	/// <summary>
	/// Converts amount units of the source item into the item mapped to its ID. Nothing happens
	/// when the ID is not in the map or the result is not a shop item.
	/// </summary>
	private void grabWater(Dictionary<int, int> map, Item item, int amount)
	{
		// Check if there are converted items
		int resultId = -1;
		if (map.TryGetValue(item.ID, out resultId))
		{
			Item resultItem = ShopsManager.S.GetAnyShopItem(resultId);
			if (resultItem != null)
			{
				// Save local variables, because they can be destoryed by system messages
				string itemIcon = item.IconName;
				string itemTitle = item.Title;

				int itemCount = amount;
				// The result is added only when itemCount comes back 0, meaning every requested
				// unit was taken. The clone then receives the full requested amount, so 3 source
				// units give 3 result units.
				GameClient.player.TakePlayerItems(item.ID, RecipeData.InteractionTypes.DEFAULT, ref this.tempItemsList, ref itemCount);
				if (itemCount == 0)
				{
					resultItem = resultItem.Clone();
					resultItem.Amount = amount;

					HUD.Instance.ShowPopupMessage(itemTitle + " -" + amount, 1f, UIColors.Instance.ExpiredItemMessageColor, "Items", itemIcon);

					string pickupMessage = resultItem.Title;
					if (amount > 1)
						pickupMessage += " x" + amount;
					HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, pickupMessage, 1f, UIColors.Instance.ItemPickupMessageColor, "Items", resultItem.IconName);

					GameClient.player.Inventory.AddItem(resultItem);
					GameClient.player.AutoEquipItem(resultItem);
				}
			}
		}
	}

	/// <summary>
	/// Left click on a fuel list entry. In placeholder mode it adds one unit of the ingredient, or
	/// offers its recipe or info. In campfire mode it burns one or more units of the clicked fuel.
	/// </summary>
	private void onCampfireFuelButtonClick(UICustomButton button)
	{
		Player player = GameClient.player;

		if (InteractionWindow.PlaceholderTrigger != null)
		{
			HUD.IngredientData ingrData = (HUD.IngredientData) button.UserData;

			List<Item> itemsList = player.Inventory.GetItemsByID(ingrData.ItemID);
            if (itemsList != null && itemsList.Count > 0)
            {
            	// Moves one unit from the first inventory stack into the placeholder as a clone of
            	// amount 1, decrements the original by hand, then refills the list. The refill may
            	// trigger completion and close the window.
            	Item originalItem = itemsList[0];

          		Item copyItem = originalItem.Clone();
          		copyItem.Amount = 1;
          		InteractionWindow.PlaceholderTrigger.Placeholder.AddItem(copyItem, true);

          		--originalItem.Amount;

          		this.fillFuelList(true);
            }
			else if (ingrData.Recipe != null)
			{
				Item ingrItem = ShopsManager.S.GetAnyShopItem(ingrData.ItemID);
				if (ingrItem == null)
					ingrItem = ArtifactsDescriptions.S.GetItemByID(ingrData.ItemID);

				bool bIsIngredientAvailable = false;
				// When no stock is held but a recipe exists, the item window is forced to show the
				// recipe only if the required construction is built and nearby and collectibles
				// suffice. Otherwise the missing ingredients box is shown.
				bool bHasEnoughIngredients  = GameClient.player.HasPlayerBuiltRequiredConstruction(ingrData.Recipe, false);
				bool bIsNerbyIngredients    = bHasEnoughIngredients && GameClient.player.IsPlayerNearRequiredConstruction(ingrData.Recipe);
				bool bHasEnoughCollectibles = GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(ingrItem, ingrData.Recipe, out bIsIngredientAvailable);

				if (!bHasEnoughIngredients || !bIsNerbyIngredients || !bHasEnoughCollectibles)
				{
					UI.ShowNotEnoughIngredientsMessageBox(ingrData.Recipe.RequiredIngredientsMap, ingrData.ItemID, ingrData.Recipe);
					return;
				}

				ItemInfoWindow.ForceRecipe        = true;
				ItemInfoWindow.CurrentItemRecipe  = ingrData.Recipe;

				UI.ShowItemInformationWindow(ingrItem);
			}
			else
			{
				Item ingrItem = ShopsManager.S.GetAnyShopItem(ingrData.ItemID);
				if (ingrItem == null)
					ingrItem = ArtifactsDescriptions.S.GetItemByID(ingrData.ItemID);

                ItemInfoWindow.ForceRecipe = true;
                ItemInfoWindow.CurrentItemRecipe = null;

                UI.ShowItemInformationWindow(ingrItem);
			}
		}
		else
		{
            // Campfire mode stores the item ID as user data.
            int itemID = (int) button.UserData;

            List<Item> itemsList = player.Inventory.GetItemsByID(itemID);
            if (itemsList != null && itemsList.Count > 0)
            {
                Item item = itemsList[0];

				// Remaining carry capacity is strength times 1000 minus current weight. For
				// example, strength 25.5 with weight 20000 leaves 5500.
				int weightLeft = Mathf.RoundToInt(GameClient.player.PlayerData.StrengthValue * 1000f) - GameClient.player.Inventory.CurrentWeight;
				int totalAmount = GameClient.player.Inventory.GetTotalAmount(itemID);

				if (totalAmount > 1)
				{
					float thermalPowerDelta = 0f;
					if (item.Type == Item.Types.FIREWOOD)
					{
						FirewoodItem firewoodItem = (FirewoodItem) item;
						thermalPowerDelta = firewoodItem.RealThermalPower;
					}
					else if (item.Type == Item.Types.WEAPON)
					{
						WeaponItem weaponItem = (WeaponItem) item;
						thermalPowerDelta = weaponItem.RealThermalPower;
					}

					UI.ShowAmountSelectorWindow(1, totalAmount, 1, item.Weight, weightLeft, thermalPowerDelta, null, delegate()
					{
						// Copies the stack list when the selection is confirmed, so the loops walk
						// a fixed snapshot while UseItem runs.
						List<Item> localItemsList = new List<Item>(itemsList);

						int amountSelected = AmountSelectorWindow.Amount;
						int totalRemoved = 0;
						if (amountSelected > 0)
						{
							// Use, keeping one item in each slot
							for (int i=0; i<localItemsList.Count; ++i)
							{
								Item localItem = localItemsList[i];

								int localAmount = Mathf.Min(localItem.Amount, amountSelected);
								if (localItem.SlotID > 0)
								{
									if (localItem.Amount <= 1)
										continue;

									if (localAmount >= localItem.Amount)
										--localAmount;
								}

								for (int j=0;j<localAmount;++j)
								{
									// Use
									GameClient.player.UseItem(localItem, null, 1, false);
									--amountSelected;
									++totalRemoved;
								}

								if (amountSelected <= 0)
									break;
							}

							// Second pass, only when units are still owed: takes from the stacks
							// in the same order, now including the kept units.
							if (amountSelected > 0)
							{
								for (int i=0; i<localItemsList.Count; ++i)
								{
									Item localItem = localItemsList[i];

									for (int j=Mathf.Min(localItem.Amount, amountSelected);j>0;--j)
									{
										// Use
										GameClient.player.UseItem(localItem, null, 1, false);
										--amountSelected;
										++totalRemoved;
									}

									if (amountSelected <= 0)
										break;
								}
							}

							// Reposition
							this.fillCraftList(true);
							this.fillFuelList(true);
						}
					});
				}
				else
				{
					// Get non-slot item
					if (item.SlotID > 0)
					{
						for (int i=1;i<itemsList.Count;++i)
						{
							Item testItem = itemsList[i];
							if (testItem.SlotID == 0)
							{
								item = testItem;
								break;
							}
						}
					}

					// Use
					GameClient.player.UseItem(item, null, 1, true);

					// Reposition
					this.fillCraftList(true);
					this.fillFuelList(true);
				}
            }
		}
	}

	private void onCampfireFuelRightButtonClick(UICustomButton button)
	{
		// Right click: in placeholder mode it opens the ingredient's info window with its recipe
		// shown and marked available. In campfire mode it shows the item's catalogue entry when
		// one exists.
		ShopsManager shopManager = ShopsManager.S;

		if (InteractionWindow.PlaceholderTrigger != null)
		{
			HUD.IngredientData ingrData = (HUD.IngredientData) button.UserData;

			Item ingrItem = shopManager.GetAnyShopItem(ingrData.ItemID);
			if (ingrItem == null)
				ingrItem = ArtifactsDescriptions.S.GetItemByID(ingrData.ItemID);

			ItemInfoWindow.CurrentItemRecipe = ingrData.Recipe;
			ItemInfoWindow.IsRecipeUnavailable = false;
			ItemInfoWindow.ForceRecipe = true;

			UI.ShowItemInformationWindow(ingrItem);
		}
		else
		{
            int itemID = (int) button.UserData;

			Item itemPattern = shopManager.GetAnyShopItem(itemID);
			if (itemPattern == null)
				itemPattern = ArtifactsDescriptions.S.GetItemByID(itemID);

			if (itemPattern != null)
				UI.ShowItemInformationWindow(itemPattern);
		}
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onActionButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	public override void Close(AnimationTypes animationType)
	{
		// Moves the pending action to the manager so it runs once, after the close animation ends.
		// Clearing it here stops a later Close from scheduling it again.
		if (InteractionWindow.OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = InteractionWindow.OnClosed;
			InteractionWindow.OnClosed = null;
		}

		base.Close(animationType);
	}
}
