/*
 * Renders one entry of a shop list in one of three modes: a shop item with an optional craft
 * recipe, a blueprint, or an IAP container. A mode is entered by assigning CurrentItem,
 * CurrentBlueprint or CurrentIAPContainer. Each setter clears the other two modes and rebinds
 * every widget, but skips all work when the same value is assigned again unless ForcedUpdate is
 * set. Recipe and IAPProductData are read inside the setters, so they must be assigned before the
 * matching setter runs. Awake builds three reusable collectible widgets and routes the action
 * button to Owner.PurchaseItem, the Visible setter recomputes widget visibility from the flags the
 * last setter left, and onClick opens an info or purchase window for the current mode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Soomla.Store;
using CommonNetwork;

/// <summary>
/// Компонент для отображения элемента магазина (предмета, рецепта, IAP-контейнера) или блупринта в окне магазина.
/// </summary>
public class UIShopItem : UIControl
{
    /// <summary>
    /// Item bound in item mode. Null when the control is in blueprint or IAP mode.
    /// </summary>
    private Item currentItem;
    /// <summary>
    /// Copy of the public Recipe field taken when CurrentItem was last bound. Comparing it with
    /// Recipe lets a recipe change alone trigger a rebind of the same item.
    /// </summary>
    private RecipeData currentRecipe;
    private BlueprintData currentBlueprint;
    /// <summary>
    /// Bound container in IAP mode. The Visible setter also uses it to show SpecialAmountLabel and
    /// hide InfoLabel and the favourites toggle.
    /// </summary>
    private IAPContainer currentIAPContainer;
    /// <summary>
    /// Refers to the player's list in CraftedItemsMap when crafts of the current recipe are under
    /// way, and is null otherwise. While it is non-null the action button is replaced by the
    /// progress bar and the time label.
    /// </summary>
    private BetterList<CraftedItemData> craftedItemsList;

    /// <summary>
    /// Pool of collectible widgets, filled with three in Awake and never resized. Setters write
    /// ingredients or components into it by index and hide the slots they do not use, so at most
    /// three requirements are ever shown.
    /// </summary>
    private BetterList<UICollectible> collectiblesList = new BetterList<UICollectible>();

    /// <summary>
    /// Local X of the action button's first label, captured in Awake before any setter moves it. It
    /// is applied again for containers priced in virtual currency.
    /// </summary>
    private float defaultActionButtonTextLabelXPos;

    /// <summary>
    /// Count of slots the last binding made visible. The Visible setter shows exactly the slots
    /// with an index below this count, and IAP mode sets it to 0.
    /// </summary>
    private int visibleCollectibles;

    /// <summary>
    /// Set by each setter and then read by the Visible setter. It drives the unavailable overlay,
    /// the UNAVAILABLE background and the collectible depth.
    /// </summary>
    private bool bItemIsUnavailable;
    /// <summary>
    /// True only when the item is a BookItem with IsVirtual. In that case the amount, subtitle and
    /// weight are hidden, and clicking opens no info window.
    /// </summary>
    private bool bVirtualBook;
    /// <summary>
    /// True when a recipe exists but the construction or lab check fails. It makes the action
    /// button unclickable and hides the favourites toggle.
    /// </summary>
    private bool bRecipeIsUnavailable;
    /// <summary>
    /// Decided once in Awake. It selects font size 28 over 22 for the action label and a compact
    /// subtitle format.
    /// </summary>
    private bool bPhonesResolution;

    /// <summary>
    /// Константы, обозначающие фазы фона для инвентарного айтема.
    /// </summary>
    public enum BackgroundPhases
    {
        /// <summary>
        /// Values are written to Background.Phase as ints, so their order has to match the sprite
        /// phases configured on Background. DEFAULT is for ordinary entries, SPECIAL for bonus
        /// recipes and requested containers, UNAVAILABLE for blocked entries, and BLUEPRINT for
        /// blueprints that can be assembled.
        /// </summary>
        DEFAULT,
        SPECIAL,
        UNAVAILABLE,
        BLUEPRINT
    }

    /// <summary>
    /// Used when no BaseModeController instance exists, for already purchased items and for
    /// assemblable blueprints. In other item cases the phase is the integer value of the purchase
    /// currency, so these constants share a number space with Item.CurrencyTypes.
    /// </summary>
    private const int BankModeActionButtonPhase = 2;
    /// <summary>
    /// Shared blocked state for recipes that cannot be crafted, blueprints that cannot be assembled
    /// and disabled ad containers.
    /// </summary>
    private const int ImpossibleCraftActionButtonPhase = 3;
    /// <summary>
    /// Phase for real-money and ad containers. Each virtual currency below has a can-afford and a
    /// cannot-afford pair, picked by comparing the player's balance with CostInVirtualCurrency.
    /// </summary>
    private const int IAPDefaultActionButtonPhase = 4;
    private const int IAPSkillPointsCanAffordPhase = 5;
    private const int IAPSkillPointsCanNotAffordPhase = 6;
    private const int IAPGoldTokensCanAffordPhase = 7;
    private const int IAPGoldTokensCanNotAffordPhase = 8;
    private const int IAPCrystalsCanAffordPhase = 9;
    private const int IAPCrystalsCanNotAffordPhase = 10;

    /// <summary>
    /// Collectible widget depth for normal entries. When the entry is unavailable or the blueprint
    /// cannot be assembled, the depth is raised to UnavailableStateCollectibleDepth instead.
    /// </summary>
    private const int DefaultCollectibleDepth = 4;
    private const int UnavailableStateCollectibleDepth = 6;

    /// <summary>
    /// UnityEngine.Transform точки начала анимации
    /// </summary>
    [Tooltip("UnityEngine.Transform точки начала анимации")]
    public Transform AnimationStartPoint;

    /// <summary>
    /// Контрол группы ресурсов для крафта предмета
    /// </summary>
    [Tooltip("Контрол группы ресурсов для крафта предмета")]
    public UIControlsGroup CollectiblesGroup;

    /// <summary>
    /// Shown only while craftedItemsList is non-null. Its progress is the remaining craft time
    /// divided by one craft's duration.
    /// </summary>
    [Tooltip("Контрол прогресса крафта предмета")]
    public UICustomProgressBar CraftProgressBar;

    //Визуал
    [NonSerialized, HideInInspector]
    public ShopData Shop;
    /// <summary>
    /// Данные рецепта крафта отображаемого предмета.
    /// </summary>
    [NonSerialized, HideInInspector]
    public RecipeData Recipe;
    /// <summary>
    /// Данные IAP-продукта отображаемого контейнера.
    /// </summary>
    [NonSerialized, HideInInspector]
    public VirtualGood IAPProductData;
    /// <summary>
    /// Значение, обозначающее что вызов свойств класса CurrentItem или CurrentBlueprint произведет активную перепривязку данных без проверки.
    /// </summary>
    [NonSerialized, HideInInspector]
    public bool ForcedUpdate;

    /// <summary>
    /// Владелец магазина, обрабатывающий покупку.
    /// </summary>
    [HideInInspector]
    public IShopOwner Owner;

    /// <summary>
    /// Задний фон.
    /// </summary>
    [Tooltip("Задний фон")]
    public UISprite Background;
    /// <summary>
    /// Оверлей.
    /// </summary>
    [Tooltip("Оверлей")]
    public UISprite Overlay;
    /// <summary>
    /// Подпись на оверлее.
    /// </summary>
    [Tooltip("Подпись на оверлее")]
    public UILabel OverlayLabel;
    /// <summary>
    /// Изображение состояния недоступности.
    /// </summary>
    [Tooltip("Изображение состояния недоступности")]
    public UISprite UnavailableStateOverlay;
    /// <summary>
    /// Динамическая текстура.
    /// </summary>
    [Tooltip("Динамическая текстура")]
    public UITexture DynamicTexture;

    /// <summary>
    /// Количество отображаемого предмета.
    /// </summary>
    [Tooltip("Количество отображаемого предмета.")]
    public UILabel AmountLabel;
    /// <summary>
    /// Описание отображаемого предмета.
    /// </summary>
    [Tooltip("Описание отображаемого предмета")]
    public UILabel InfoLabel;
    /// <summary>
    /// Название отображаемого предмета.
    /// </summary>
    [Tooltip("Название отображаемого предмета")]
    public UILabel TitleLabel;
    /// <summary>
    /// Дополнительная информация.
    /// </summary>
    [Tooltip("Дополнительная информация")]
    public UILabel SubTitleLabel;
    /// <summary>
    /// Требуемый уровень игрока для крафта предмета.
    /// </summary>
    [Tooltip("Требуемый уровень игрока для крафта предмета")]
    public UILabel RequiredLevelLabel;
    /// <summary>
    /// Масса отображаемого предмета.
    /// </summary>
    [Tooltip("Масса отображаемого предмета")]
    public UILabel WeightLabel;
    /// <summary>
    /// Время крафта отображаемого предмета.
    /// </summary>
    [Tooltip("Время крафта отображаемого предмета")]
    public UILabel CraftTimeLabel;
    /// <summary>
    /// Дополнительное значение. Показывает количество доступных экстеншенов к детектору/плазмоколлектору.
    /// </summary>
    [Tooltip("Дополнительное значение")]
    public UILabel SpecialAmountLabel;
    /// <summary>
    /// Кнопка действия для покупки/крафта предмета.
    /// </summary>
    [Tooltip("Кнопка действия для покупки/крафта предмета")]
    public UICustomButton ActionButton;
    /// <summary>
    /// Кнопка-переключатель избранности ремесленного рецепта.
    /// </summary>
    [Tooltip("Кнопка-переключатель избранности ремесленного рецепта")]
    public UICheckButton FavouritesButton;
    /// <summary>
    /// Префаб ресурса.
    /// </summary>
    [Tooltip("Префаб ресурса")]
    public GameObject CollectiblePrefab;

    /// <summary>
    /// Значение, обозначающее виден ли управляющий объект или нет.
    /// </summary>
    public override bool Visible
    {
        get
        {
            return bVisible;
        }
        set
        {
            // The setter returns at once when the value is unchanged, so setting the current value
            // again does not re-apply visibility after a rebind.
            if (bVisible != value)
            {
                bVisible = value;

                Background.Visible = bVisible;
                // These visibility rules combine the new state with the flags and mode fields left
                // by the last CurrentItem, CurrentBlueprint or CurrentIAPContainer assignment.
                UnavailableStateOverlay.Visible = bVisible && bItemIsUnavailable;
                DynamicTexture.Visible = bVisible;
                // Queries player data on every change, so a recipe marked as viewed stays without
                // its overlay when the control is shown again.
                bool bRecipeIsNew = Recipe != null && GameClient.player.PlayerData.IsRecipeNew(Recipe.ID);
                Overlay.Visible = bVisible && bRecipeIsNew;
                OverlayLabel.Visible = bVisible && bRecipeIsNew;
                AmountLabel.Visible = bVisible;
                InfoLabel.Visible = bVisible && currentIAPContainer == null;
                TitleLabel.Visible = bVisible;
                SubTitleLabel.Visible = bVisible && !bVirtualBook;
                // RequiredLevelLabel is hidden in every path of this class.
                RequiredLevelLabel.Visible = false;
                WeightLabel.Visible = bVisible;
                SpecialAmountLabel.Visible = bVisible && currentIAPContainer != null;

                // While crafts are in progress the action button is hidden, and the progress bar
                // and time label take its place.
                ActionButton.Visible = bVisible && craftedItemsList == null; 
                // The toggle appears in item mode only, for available non-bonus recipes and for
                // plain items without a recipe.
                FavouritesButton.Visible = bVisible && !bRecipeIsUnavailable && (Recipe == null || !Recipe.IsBonusRecipe) && currentIAPContainer == null && currentBlueprint == null;

                CraftProgressBar.Visible = bVisible && craftedItemsList != null;
                CraftTimeLabel.Visible = bVisible && craftedItemsList != null;

                BoxCollider2D boxCollider = BoxCollision;

                // Turning the collider off together with the visuals stops a hidden entry from
                // receiving clicks.
                boxCollider.enabled = bVisible;

                for (int i = 0; i < collectiblesList.size; i++)
                {
                    // Example: with two ingredients bound, slots 0 and 1 become visible and slot 2
                    // stays hidden.
                    collectiblesList[i].Visible = bVisible ? i < visibleCollectibles : false;
                }

                // Called only when the value actually changed.
                onVisibilityChange();
            }
        }
    }

    /// <summary>
    /// Отображаемый предмет.
    /// </summary>
    public Item CurrentItem
    {
        get
        {
            return currentItem;
        }
        set
        {
            // Rebinds when the item differs, when Recipe was reassigned since the last bind, or
            // when ForcedUpdate is set. Example: assigning the same item after pointing Recipe at
            // another recipe still rebuilds the entry.
            if (currentItem != value || currentRecipe != Recipe || ForcedUpdate)
            {
                currentItem = value;
                currentRecipe = Recipe;
                // Entering item mode clears the blueprint, the container and the crafted list.
                // That keeps the Visible setter and onClick on the item branch.
                currentBlueprint = null;
                currentIAPContainer = null;
                craftedItemsList = null;
                ForcedUpdate = false;

                // The icon is loaded from /Items/ plus IconName. A null item or an empty name
                // unloads the texture instead.
                if (currentItem != null && currentItem.IconName.Length > 0)
                {
                    UI.LoadDynamicTexture(DynamicTexture, "/Items/" + currentItem.IconName);
                }
                else
                {
                    UITexturesManager.Unload(DynamicTexture);
                }

                // The slot index advances for every resolved ingredient, while visibleCollectibles
                // counts only those actually shown. The two differ when the recipe is locked.
                int visibleCollectiblesIndex = 0;
                visibleCollectibles = 0;
                
                UILabel actionButtonLabel = ActionButton.GetLabel(0);

                actionButtonLabel.fontSize = bPhonesResolution ? 28 : 22;

                if (currentItem != null)
                {
                    // Uses the recipe's output amount when a recipe is bound. Example: amount 3
                    // shows "x3", and an amount of 1 or less leaves the label empty.
                    int amount = currentRecipe != null ? currentRecipe.Amount : currentItem.Amount;

                    AmountLabel.text = amount > 1 ? ("x" + amount) : string.Empty;
                    InfoLabel.text = CurrentItem.Information;

                    bVirtualBook = false;

                    if (currentItem.Type == Item.Types.BOOK)
                    {
                        BookItem book = (BookItem)currentItem;

                        if (book.IsVirtual)
                        {
                            bVirtualBook = true;
                            AmountLabel.text = string.Empty;
                        }
                    }

                    SubTitleLabel.Visible = !bVirtualBook;
                    
                    if (bVirtualBook)
                    {
                        WeightLabel.text = string.Empty;
                    }
                    else if (currentItem.Type == Item.Types.VIP)
                    {
                        // For a VIP item the player owns, the inventory copy supplies the
                        // remaining time. Otherwise the shop item itself is used.
                        List<Item> vipItems = GameClient.player.Inventory.GetItemsByID(currentItem.ID);

                        VIPItem vipItem = (VIPItem)(vipItems != null && vipItems.Count > 0 ? vipItems[0] : currentItem);

                        WeightLabel.text = vipItem.TimeBeforeExpiration;
                    }
                    else
                    {
                        // Weight is divided by 1000 and printed with two decimals before the
                        // localized kg suffix. For example, 1250 becomes "1.25". Special items and
                        // zero weight show nothing.
                        WeightLabel.text = currentItem.Type != Item.Types.SPECIAL && currentItem.Weight > 0 ? ((((float)currentItem.Weight) / 1000).ToString("0.00") + " " + Locale.Instance.Get("UI/Characteristics/Kg")) : string.Empty;
                    }

                    //Определим отображаемое имя предмета.
                    string localeTitleKey = string.Empty;

                    // Activation and recharge recipes use a fixed title key. Other recipes look up
                    // a per-item key built from the ItemIdentifiers value for the item ID.
                    if (currentRecipe != null)
                    {
                        switch (currentRecipe.InteractionType)
                        {
                            case RecipeData.InteractionTypes.ACTIVATION:
                                localeTitleKey = "UI/ActivationRecipe";
                                break;
                            case RecipeData.InteractionTypes.RECHARGE:
                                localeTitleKey = "UI/RechargeRecipe";
                                break;
                            default:
                                localeTitleKey = "Recipes/" + ItemIdentifiers.S.GetValue(CurrentItem.ID);
                                break;
                        }
                    }

                    // The recipe key is used only if the locale contains it. Otherwise the title
                    // falls back to the item's own Title, then to an ID-based locale key for
                    // non-negative IDs, and finally to an empty string.
                    if (localeTitleKey.Length > 0 && currentRecipe != null && Locale.Instance.ContainsKey(localeTitleKey))
                    {
                        TitleLabel.text = Locale.Instance.Get(localeTitleKey);
                    }
                    else if(currentItem.Title.Length > 0)
                    {
                        TitleLabel.text = currentItem.Title;
                    }
                    else if (currentItem.ID >= 0)
                    {
                        TitleLabel.text = Locale.Instance.Get(("ID/" + ItemIdentifiers.S.GetValue(currentItem.ID)));
                    }
                    else
                    {
                        TitleLabel.text = string.Empty;
                    }

                    TitleLabel.color = Color.white;

                    // Non-construction recipes show how many of the item the inventory holds. The
                    // else branch also runs for items without a recipe, so the weight text set
                    // above is cleared for them as well.
                    if (Recipe != null && Recipe.Type != RecipeData.Types.CONSTRUCTION)
                    {
                        if (bPhonesResolution)
                        {
                            // The phone layout fills a shorter format string through
                            // string.Format. Other resolutions replace the "{x}" placeholder
                            // instead.
                            SubTitleLabel.text = string.Format(Locale.Instance.Get("UI/Craft/AmountInInventoryShort"), GameClient.player.Inventory.GetTotalAmount(currentItem.ID));
                        }
                        else
                        {
                            SubTitleLabel.text = Locale.Instance.Get("UI/Craft/AmountInInventory").Replace("{x}", GameClient.player.Inventory.GetTotalAmount(currentItem.ID).ToString());
                        }
                    }
                    else
                    {
                        SubTitleLabel.text = string.Empty;
                        WeightLabel.text = string.Empty;
                    }

                    // An item counts as already purchased when the player owns the VIP item, or
                    // when the item is a detector or collector extension that is already
                    // installed.
                    bool bIsAlreadyPurchased = false;

                    //Если это subscription kind предмет, то определим, не был ли он уже куплен раньше.
                    if (CurrentItem.Type == Item.Types.VIP)
                    {
                        List<Item> vipItems = GameClient.player.Inventory.GetItemsByID(CurrentItem.ID);

                        if (vipItems != null && vipItems.Count > 0)
                        {
                            bIsAlreadyPurchased = true;
                        }
                    }
                    else if (CurrentItem.Type == Item.Types.SPECIAL)
                    {
                        SpecialItem specialItem = (SpecialItem)CurrentItem;

                        if (specialItem.SpecialType == SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION|| specialItem.SpecialType == SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION)
                        {
                            bIsAlreadyPurchased = GameClient.player.PlayerData.IsExtensionInstalled(specialItem.ID);
                        }
                    }

                    // The initial currency is overwritten by the out parameter of
                    // GetOperationPrice, which decides the button phase below.
                    Item.CurrencyTypes currencyType = CurrentItem.CurrencyType;

					// The unit price is multiplied by the item amount, except for special items,
					// which are priced once. Example: price 50 and amount 3 give 150.
					long cost = GameClient.player.GetOperationPrice(ServiceOperations.BUY_ITEM, currentItem, out currencyType) * (currentItem.Type == Item.Types.SPECIAL ? 1 : CurrentItem.Amount);

                    ActionButton.IsClickable = !bIsAlreadyPurchased;
                    // An already purchased item, or a missing BaseModeController, uses the bank
                    // phase. Otherwise the phase is the numeric value of the currency.
                    ActionButton.Phase = BaseModeController.Instance == null || bIsAlreadyPurchased ? BankModeActionButtonPhase : (int)currencyType;
                    ActionButton.Text = bIsAlreadyPurchased ? Locale.Instance.Get("UI/Shop/PurchasedItem") : string.Empty;
                    ActionButton.OverlayText = bIsAlreadyPurchased ? string.Empty : cost.ToString();

                    // Without a BaseModeController the button shows a research, build or craft
                    // caption instead of a price, and the price overlay is cleared.
                    if (BaseModeController.Instance == null)
                    {
                        if (bVirtualBook)
                        {
                            ActionButton.Text = Locale.Instance.Get("UI/Research");
                        }
                        else if (Recipe != null && Recipe.Type == RecipeData.Types.CONSTRUCTION)
                        {
                            ActionButton.Text = Locale.Instance.Get("UI/Build");
                        }
                        else
                        {
                            // With a recipe amount of 5, the plural key is used and "{x}" becomes
                            // 5. An amount of 1 uses the single-item key.
                            ActionButton.Text = Locale.Instance.Get(Recipe.Amount > 1 ? "UI/CraftItem" : "UI/CraftSingleItem").Replace("{x}", Recipe.Amount.ToString());
                        }

                        ActionButton.OverlayText = string.Empty;

                        UI.RepositionX(actionButtonLabel, 0, true);
                    }

                    bool bIsBonusRecipe = Recipe != null && Recipe.IsBonusRecipe;

                    Background.Phase = bIsBonusRecipe ? (int)BackgroundPhases.SPECIAL : (int)BackgroundPhases.DEFAULT;

                    bool bIsRecipeLocked = false;
                    // The lab proximity check runs only after the required construction is
                    // confirmed built. Both checks default to true when there is no recipe.
                    bool bIsPlayerNearRequiredConstruction = Recipe == null || GameClient.player.HasPlayerBuiltRequiredConstruction(Recipe);
                    bool bIsPlayerNearRequiredLab = bIsPlayerNearRequiredConstruction && (Recipe == null || GameClient.player.IsPlayerNearRequiredConstruction(Recipe));

                    // Without a recipe both proximity flags are true, so availability of plain
                    // shop items depends only on the collectibles check.
                    bItemIsUnavailable = !bIsPlayerNearRequiredLab || !GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(currentItem, Recipe, out bIsRecipeLocked);
                    bRecipeIsUnavailable = false;

                    // Both branches set the same flag, so in effect the recipe is unavailable
                    // whenever a recipe is bound and the lab check failed.
                    if (Recipe != null)
                    {
                        if (!bIsPlayerNearRequiredConstruction)
                        {
                            bRecipeIsUnavailable = true;
                        }
                        else if (!bIsPlayerNearRequiredLab)
                        {
                            bRecipeIsUnavailable = true;
                        }
                    }

                    if (bRecipeIsUnavailable)
                    {
                        ActionButton.Text = Locale.Instance.Get("UI/CraftUnavailable");
                    }

                    // The toggle is hidden for bonus recipes and unavailable recipes. For an item
                    // without a recipe it is shown unchecked.
                    if (bIsBonusRecipe || bRecipeIsUnavailable)
                    {
                        FavouritesButton.Visible = false;
                    }
                    else
                    {
                        FavouritesButton.IsChecked = Recipe != null && GameClient.player.PlayerData.IsRecipeBeingFavourite(Recipe.ID);
                        FavouritesButton.Visible = true;
                    }
                    
                    // Requirements come from the recipe ingredients when a recipe is bound, and
                    // from the shop info otherwise.
                    Dictionary<int, int> collectiblesMap = Recipe != null ? Recipe.RequiredIngredientsMap : currentItem.ShopInfo.RequiredCollectiblesMap;
                    
                    // Requirement IDs that resolve to no item in the shops or artifact
                    // descriptions are skipped without taking a slot.
                    foreach(KeyValuePair<int, int> map in collectiblesMap)
                    {
                        UICollectible item = collectiblesList[visibleCollectiblesIndex];
                        Item cItem = ShopsManager.S.GetAnyShopItem(map.Key);

                        if (cItem == null)
                        {
                           cItem = ArtifactsDescriptions.S.GetItemByID(map.Key);
                        }

                        if (cItem != null)
                        {
                            // The clone, not the looked-up item, receives the inventory amount,
                            // and it is what the slot displays.
                            cItem = cItem.Clone();

                            int requiredCollectibleAmount = map.Value;
                            int collectibleAmount = 0;

                            // For a locked recipe the inventory is not read, so the owned count
                            // stays 0 and the slot is hidden with an empty label.
                            if (!bIsRecipeLocked)
                            {
                                 collectibleAmount = GameClient.player.Inventory.GetTotalAmount(map.Key);
                                 cItem.Amount = collectibleAmount;
                            }

                            UI.LoadDynamicTexture(item.DynamicTexture, "/Items/" + cItem.IconName);
                            item.CurrentItem = cItem;

                            // Example: 3 owned of 5 required shows "3/5" in the insufficient
                            // color. Owning 5 or more shows it in white.
                            item.Label.text = !bIsRecipeLocked ? (collectibleAmount + "/" + requiredCollectibleAmount) : string.Empty;
                            item.Label.color = collectibleAmount < requiredCollectibleAmount ? UIColors.Instance.InsufficientCollectiblesColor : Color.white;

                            item.ActualDepth = bItemIsUnavailable ? UnavailableStateCollectibleDepth : DefaultCollectibleDepth;

                            item.Visible = !bIsRecipeLocked;

                            visibleCollectiblesIndex++;

                            if (!bIsRecipeLocked)
                            {
                                visibleCollectibles++;
                            }

                            // Stops once all three slots are filled, so any further requirements
                            // are not shown.
                            if (visibleCollectiblesIndex >= collectiblesList.size)
                            {
                                break;
                            }
                        }
                    }

                    // CraftedItemsMap holds lists of crafts in progress keyed by recipe ID. A
                    // missing entry leaves the control in purchase mode.
                    if (Recipe != null)
                    {
                        //Получим количество собранных предметов этого рецепта.
                        if (!GameClient.player.CraftedItemsMap.TryGetValue(Recipe.ID, out craftedItemsList))
                        {
                            craftedItemsList = null;
                        }
                        else
                        {
                            // Remaining time for each queued craft is its start time plus the
                            // actual craft time at its speed multiplier, minus Time.time. Example:
                            // two crafts with 10 s and 30 s left sum to 40 s.
                            float craftTimeLeftSumm = 0;
                            float actualCraftSpeedMultiplier = 1;

                            for (int i = 0; i < craftedItemsList.size; i++)
                            {
                                CraftedItemData craftedData = craftedItemsList[i];
                                craftTimeLeftSumm += craftedData.CraftStartTime + Recipe.GetActualCraftTime(craftedData.CraftSpeeMultiplier) - Time.time;

                                if (i == 0)
                                {
                                    actualCraftSpeedMultiplier = craftedData.CraftSpeeMultiplier;
                                }
                            }

                            // Once every craft has finished, the sum can be negative, so it is
                            // clamped to 0 before formatting.
                            if (craftTimeLeftSumm < 0)
                            {
                                craftTimeLeftSumm = 0;
                            }

                            CraftTimeLabel.text = Locale.Instance.Get("UI/Craft/TimeLeft") + " " + DayController.RSecondsToString(craftTimeLeftSumm);
                            // Progress is the summed remaining time over one craft's duration at
                            // the first entry's multiplier. Example: 40 s over a 60 s craft gives
                            // about 0.67.
                            CraftProgressBar.SetProgress(craftTimeLeftSumm / Recipe.GetActualCraftTime(actualCraftSpeedMultiplier));
                        }
                    }
                }
                else
                {
                    // A null item leaves the entry available and the earlier setup untouched, so
                    // only the shared steps below apply.
                    bItemIsUnavailable = false;
                }

                RequiredLevelLabel.Visible = false;

                //Для рецептов строительства игнорируем возможность крафта.
                if (Recipe != null && Recipe.Type == RecipeData.Types.CONSTRUCTION)
                {
                    bItemIsUnavailable = false;
                }

                // These three visibilities are applied here directly, using the craftedItemsList
                // just resolved.
                ActionButton.Visible = craftedItemsList == null;
                CraftTimeLabel.Visible = craftedItemsList != null;
                CraftProgressBar.Visible = craftedItemsList != null;
                SpecialAmountLabel.Visible = false;

                bool bIsRecipeNew = Recipe != null && GameClient.player.PlayerData.IsRecipeNew(Recipe.ID);
			
                Overlay.Visible = bIsRecipeNew;
                OverlayLabel.Visible = bIsRecipeNew;
                UnavailableStateOverlay.Visible = bItemIsUnavailable;

                // This replaces the DEFAULT or SPECIAL background chosen above whenever the item
                // or the recipe is unavailable.
                if (bItemIsUnavailable || bRecipeIsUnavailable)
                {
                    Background.Phase = (int)BackgroundPhases.UNAVAILABLE;
                }

                // Crafting is impossible when the recipe is unavailable, or when the collectibles
                // are missing for a non-construction recipe. A plain shop item missing
                // collectibles keeps its currency phase and shows only the overlay.
                bool bIsCraftImpossible = bRecipeIsUnavailable || (bItemIsUnavailable &&  Recipe != null && Recipe.Type != RecipeData.Types.CONSTRUCTION);
                
                actionButtonLabel.color = bIsCraftImpossible ? Color.red : Color.white;
                // Clickability now depends only on bRecipeIsUnavailable, and the value set earlier
                // from the purchase check is replaced here.
                ActionButton.IsClickable = !bRecipeIsUnavailable;
                // Otherwise the phase chosen earlier from currency or purchase state is kept.
                ActionButton.Phase = bIsCraftImpossible ? ImpossibleCraftActionButtonPhase : ActionButton.Phase;

                //Скроем все коллектиблы, которые не используются.
                for (int i = visibleCollectiblesIndex; i < collectiblesList.size; i++)
                {
                    collectiblesList[i].Visible = false;
                }
            }
        }
    }

    /// <summary>
    /// Чертеж текущего отображаемого предмета
    /// </summary>
    public BlueprintData CurrentBlueprint
    {
        get
        {
            return currentBlueprint;
        }
        set
        {
            // No recipe comparison is made here, because blueprint mode drops the recipe
            // altogether.
            if (currentBlueprint != value || ForcedUpdate)
            {
                // Entering blueprint mode clears the item, the recipe, the container and the
                // crafted list, so the Visible setter treats the control as a blueprint.
                currentBlueprint = value;
                currentItem = null;
                currentRecipe = null;
                currentIAPContainer = null;
                craftedItemsList = null;
                ForcedUpdate = false;

                if (currentBlueprint != null && currentBlueprint.IconName.Length > 0)
                {
                    UI.LoadDynamicTexture(DynamicTexture, "/Items/" + currentBlueprint.IconName);
                }
                else
                {
                    UITexturesManager.Unload(DynamicTexture);
                }

                TitleLabel.text = currentBlueprint.Title;
                TitleLabel.color = Color.white;
                AmountLabel.text = string.Empty;
                WeightLabel.text = string.Empty;

                // This single result decides the background, clickability, button phase, label
                // color, collectible depth and the unavailable overlay.
                bool bCanBeAssembled = currentBlueprint.CanBeAssembled();

                Background.Phase = bCanBeAssembled ? (int)BackgroundPhases.BLUEPRINT : (int)BackgroundPhases.UNAVAILABLE; 

                ActionButton.IsClickable = bCanBeAssembled;
                ActionButton.Phase = bCanBeAssembled ? BankModeActionButtonPhase : ImpossibleCraftActionButtonPhase;
                ActionButton.Text = Locale.Instance.Get("UI/BlueprintWindow/Assemble");
                ActionButton.OverlayText = string.Empty;

                UILabel actionButtonLabel = ActionButton.GetLabel(0);

                // A blueprint that cannot be assembled greys the caption, while blocked craft
                // recipes use red.
                actionButtonLabel.color = bCanBeAssembled ? Color.white : Color.grey;

                actionButtonLabel.fontSize = bPhonesResolution ? 28 : 22;
                UI.RepositionX(actionButtonLabel, 0, true);

                //Отобразим компоненты блупринта.
                int visibleCollectiblesIndex = 0;
                visibleCollectibles = 0;

                // Unlike item mode, the owned counts are always read and shown, because blueprints
                // have no locked state.
                foreach (KeyValuePair<int, int> map in currentBlueprint.RequiredComponentsMap)
                {
                    UICollectible item = collectiblesList[visibleCollectiblesIndex];
                    Item cItem = ShopsManager.S.GetAnyShopItem(map.Key);

                    if (cItem == null)
                    {
                        cItem = ArtifactsDescriptions.S.GetItemByID(map.Key);
                    }

                    if (cItem != null)
                    {
                        cItem = cItem.Clone();

                        int requiredCollectibleAmount = map.Value;
                        int collectibleAmount = GameClient.player.Inventory.GetTotalAmount(map.Key);
                        
                        cItem.Amount = collectibleAmount;
                        
                        UI.LoadDynamicTexture(item.DynamicTexture, "/Items/" + cItem.IconName);
                        item.CurrentItem = cItem;

                        item.Label.text = collectibleAmount + "/" + requiredCollectibleAmount;
                        item.Label.color = collectibleAmount < requiredCollectibleAmount ? UIColors.Instance.InsufficientCollectiblesColor : Color.white;
                        // Assemblable blueprints keep the default depth. The others use the raised
                        // depth that goes with the unavailable overlay.
                        item.ActualDepth = bCanBeAssembled ? DefaultCollectibleDepth : UnavailableStateCollectibleDepth;

                        item.Visible = true;

                        visibleCollectiblesIndex++;
                        visibleCollectibles++;

                        if (visibleCollectiblesIndex >= collectiblesList.size)
                        {
                            break;
                        }
                    }
                }

                //Скроем все коллектиблы, которые не используются.
                for (int i = visibleCollectiblesIndex; i < collectiblesList.size; i++)
                {
                    collectiblesList[i].Visible = false;
                }

                FavouritesButton.Visible = false;
                InfoLabel.Visible = false;
                RequiredLevelLabel.Visible = false;
                SubTitleLabel.Visible = false;
                CraftTimeLabel.Visible = false;
                CraftProgressBar.Visible = false;
                Overlay.Visible = false;
                OverlayLabel.Visible = false;
                SpecialAmountLabel.Visible = false;
                UnavailableStateOverlay.Visible = !bCanBeAssembled;

                // Stored so that a later Visible change shows the overlay consistently with the
                // state just set.
                bItemIsUnavailable = !bCanBeAssembled;
            }
        }
    }

    /// <summary>
    /// IAP-контейнер, отображаемый контролом.
    /// </summary>
    public IAPContainer CurrentIAPContainer
    {
        get
        {
            return currentIAPContainer;
        }
        set
        {
            // Rebinds only for a different container or a forced update. IAPProductData is read
            // only inside this branch.
            if (currentIAPContainer != value || ForcedUpdate)
            {
                currentIAPContainer = value;
                currentItem = null;
                currentRecipe = null;
                currentBlueprint = null;
                craftedItemsList = null;
                ForcedUpdate = false;
                // IAP entries are never marked unavailable. Disabled ad containers use the
                // UNAVAILABLE background and phase instead.
                bItemIsUnavailable = false;

                if (currentIAPContainer != null && currentIAPContainer.IconName.Length > 0)
                {
                    UI.LoadDynamicTexture(DynamicTexture, "/Items/" + currentIAPContainer.IconName);
                }
                else
                {
                    UITexturesManager.Unload(DynamicTexture);
                }

                bool bIsAdContainerDisabled = false;

                if (currentIAPContainer != null)
                {
                    Item item = null;

                    // Only ITEM containers resolve an item, from the shops first and then the
                    // artifact descriptions. SET containers keep item null.
                    if (currentIAPContainer.Type == IAPContainer.EntityTypes.ITEM)
                    {
                        item = ShopsManager.S.GetAnyShopItem(currentIAPContainer.EntityID);

                        if (item == null)
                        {
                            item = ArtifactsDescriptions.S.GetItemByID(currentIAPContainer.EntityID);
                        }
                    }

                    // For a special item the count goes to SpecialAmountLabel. Example: amount 5
                    // shows "x5" there, and AmountLabel stays empty.
                    SpecialAmountLabel.text = item != null && item.Type == Item.Types.SPECIAL ? ("x" + currentIAPContainer.Amount) : string.Empty; 
                    SpecialAmountLabel.Visible = true;

                    // Other containers put the count on AmountLabel only when it exceeds 1.
                    AmountLabel.text = (item == null || item.Type != Item.Types.SPECIAL) && currentIAPContainer.Amount > 1 ? ("x" + currentIAPContainer.Amount) : string.Empty;

                    bVirtualBook = false;
                    SubTitleLabel.Visible = !bVirtualBook;

                    WeightLabel.text = string.Empty;
                    int weight = currentIAPContainer.TotalWeight;
                    // Uses the container's total weight with the same divide-by-1000 formatting as
                    // item mode.
                    WeightLabel.text = weight > 0 ? ((((float)weight) / 1000).ToString("0.00") + " " + Locale.Instance.Get("UI/Characteristics/Kg")) : string.Empty;

                    // A special item supplies the title. Every other container uses its own title,
                    // shown in the premium color.
                    TitleLabel.text = item != null && item.Type == Item.Types.SPECIAL ? item.Title : currentIAPContainer.Title;
                    TitleLabel.color = UIColors.Instance.PremiumItemColor;

                    SubTitleLabel.text = string.Empty;

                    UILabel txtLabel = ActionButton.GetLabel(0);
                    UILabel valueLabel = ActionButton.GetLabel(2);
                    UISprite valueSprite = ActionButton.GetSprite(1);

                    txtLabel.color = Color.white;
                    // IAP captions use size 28 regardless of resolution.
                    txtLabel.fontSize = 28;

					// Only real-money containers are bought through the store, so only they can be
					// subscriptions.
					bool bCanBePurchased = currentIAPContainer.CurrencyType == CommonNetwork.CurrencyType.REAL_MONEY;

					bool bIsSubscriptionContainer = bCanBePurchased && IAPProductData is LifetimeVG;
					// A subscription counts as owned when the product is a LifetimeVG with a
					// positive balance. Owned subscriptions show the purchased caption and cannot
					// be clicked.
					bool bIsSubscriptionPurchased = bCanBePurchased && bIsSubscriptionContainer && IAPProductData.GetBalance() > 0;
					// Real-money and ad containers start as affordable. The switch below
					// re-evaluates only the three virtual currencies against the player's balance.
					bool bCanAfford = bCanBePurchased || currentIAPContainer.CurrencyType == CommonNetwork.CurrencyType.AD;
                    int buyActionButtonPhase = IAPDefaultActionButtonPhase;

					// AD has no case here, so its phase stays the IAP default unless the ad checks
					// below disable it.
					switch (currentIAPContainer.CurrencyType)
                    {
						case CommonNetwork.CurrencyType.CRYSTALS:
							bCanAfford = GlobalPlayerData.S.Crystals >= currentIAPContainer.CostInVirtualCurrency;
                            buyActionButtonPhase = bCanAfford ? IAPCrystalsCanAffordPhase : IAPCrystalsCanNotAffordPhase;
                            break;
                        case CommonNetwork.CurrencyType.GOLD_TOKENS:
							bCanAfford = GlobalPlayerData.S.GoldTokens >= currentIAPContainer.CostInVirtualCurrency;
                            buyActionButtonPhase = bCanAfford ? IAPGoldTokensCanAffordPhase : IAPGoldTokensCanNotAffordPhase;
                            break;
                        case CommonNetwork.CurrencyType.REAL_MONEY:
                            buyActionButtonPhase = bCanAfford ? IAPDefaultActionButtonPhase : ImpossibleCraftActionButtonPhase;
                            break;
                        case CommonNetwork.CurrencyType.SKILL_POINTS:
							bCanAfford = GlobalPlayerData.S.SkillPoints >= currentIAPContainer.CostInVirtualCurrency;
                            buyActionButtonPhase = bCanAfford ? IAPSkillPointsCanAffordPhase : IAPSkillPointsCanNotAffordPhase;
                            break;
                    }

                    string txtLabelTXT = string.Empty;

					if (currentIAPContainer.CurrencyType == CommonNetwork.CurrencyType.REAL_MONEY)
                    {
                        UI.RepositionX(txtLabel, 0f, true);

                        if (bIsSubscriptionPurchased)
                        {
                            txtLabelTXT = Locale.Instance.Get("UI/Shop/PurchasedItem");
                        }
                        else
                        {
                            // Unowned real-money containers show the price and currency returned
                            // by Useful.GetVirtualGoodPriceAndCurrency.
                            txtLabelTXT = Useful.GetVirtualGoodPriceAndCurrency(currentIAPContainer, IAPProductData);
                        }
                    }
					else if(currentIAPContainer.CurrencyType == CommonNetwork.CurrencyType.AD)
                    {
                        UI.RepositionX(txtLabel, 0f, true);

                        bool bCanShowAdvert = false;
                        TimeSpan left = TimeSpan.Zero;

                        if (GameClient.AreAdsAllowed)
                        {
                            // An advert can be offered only when ads are allowed, server time has
                            // synced, Unity Ads is initialized and the client reports that it can
                            // show one.
                            bCanShowAdvert = Useful.WasServerTimeEverSyncked() && GameLauncher.IsUnityAdsInitialized && GameClient.S.CanShowAdvertisement(true);
                        }
                        
                        if (!bCanShowAdvert)
                        {
                            txtLabelTXT = Locale.Instance.Get("UI/CraftUnavailable");
                            bIsAdContainerDisabled = true;
                        }
                        else if (GlobalPlayerData.S.CanPurchaseAdContainer(currentIAPContainer, out left))
                        {
                            txtLabelTXT = Locale.Instance.Get("UI/Shop/PurchaseForAd");
                        }
                        else
                        {
                            // TimeSpan.Hours excludes whole days, so 26 hours left passes 2 as the
                            // hour value.
                            txtLabelTXT = string.Format(Locale.Instance.Get("UI/OfferTTL"), UI.ConvertTime(left.Hours), UI.ConvertTime(left.Minutes));
                            bIsAdContainerDisabled = true;
                        }
                    }
                    else
                    {
                        UI.RepositionX(txtLabel, defaultActionButtonTextLabelXPos, true);
                        // Virtual-currency containers show the bare cost number next to the
                        // currency icon.
                        txtLabelTXT = currentIAPContainer.CostInVirtualCurrency.ToString();
                    }

                    ActionButton.Text = txtLabelTXT;
                    ActionButton.OverlayText = string.Empty;

					if (currentIAPContainer.CurrencyType != CommonNetwork.CurrencyType.REAL_MONEY && currentIAPContainer.CurrencyType != CommonNetwork.CurrencyType.AD)
                    {
                        //Выстроим надпись и картинку-иконку так, чтобы они были по центру кнопки, вместе и не налазили друг на друга.
                        float txtAndIconSeparation = 6;

                        UI.RepositionX(txtLabel, -((valueSprite.width + txtAndIconSeparation) * 0.5f), true);
                        UI.RepositionX(valueSprite, txtLabel.cachedTransform.localPosition.x + txtAndIconSeparation + (valueSprite.width + txtLabel.printedSize.x) * 0.5f, true);
                    }

                    // A disabled ad container overrides the currency phase with the impossible
                    // phase.
                    if (bIsAdContainerDisabled)
                    {
                        buyActionButtonPhase = ImpossibleCraftActionButtonPhase;
                    }

                    ActionButton.IsClickable = !bIsSubscriptionPurchased && !bIsAdContainerDisabled;
                    ActionButton.Phase = buyActionButtonPhase;

					// Containers in ShopWindow.RequestedIAPContainersList get the SPECIAL
					// background unless they are disabled ad containers.
					bool bIsMagicBoxAdContainer = ShopWindow.RequestedIAPContainersList != null && ShopWindow.RequestedIAPContainersList.Contains(currentIAPContainer);

					Background.Phase = bIsAdContainerDisabled ? (int)BackgroundPhases.UNAVAILABLE : (bIsMagicBoxAdContainer ? (int)BackgroundPhases.SPECIAL : (int)BackgroundPhases.DEFAULT); 

                    FavouritesButton.Visible = false;
                }

                // These hides apply even when the container is null, which leaves a blank entry
                // with only the action button.
                RequiredLevelLabel.Visible = false;

                ActionButton.Visible = true;
                CraftTimeLabel.Visible = false;
                CraftProgressBar.Visible = false;
                Overlay.Visible = false;
                OverlayLabel.Visible = false;
                UnavailableStateOverlay.Visible = false;

                //Скроем все коллектиблы.
                visibleCollectibles = 0;
                InfoLabel.Visible = false;

                for (int i = 0; i < collectiblesList.size; i++)
                {
                    collectiblesList[i].Visible = false;
                }
            }
        }
    }

    /// <summary>
    /// Метод, вызываемый при пробуждении скрипта and before any of the Start functions (Unity Docs).
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        bool bIsPhoneAspectRatio;
        // The aspect-ratio output is not used here. Only the resolution result is stored.
        bPhonesResolution = Useful.IsPhoneResolution(out bIsPhoneAspectRatio);

        if (bPhonesResolution)
        {
            // The phone layout shrinks the text labels to 26 and right-aligns the subtitle at
            // (120, 26).
            AmountLabel.fontSize = 26;
            SubTitleLabel.fontSize = 26;
            TitleLabel.fontSize = 26;
            WeightLabel.fontSize = 26;

            SubTitleLabel.pivot = UIWidget.Pivot.Right;
            UI.RepositionXY(SubTitleLabel, 120, 26);
        }

        UILabel actionButtonLabel = ActionButton.GetLabel(0);

        // Captured before any setter repositions the label, so it holds the prefab's own position.
        defaultActionButtonTextLabelXPos = actionButtonLabel.cachedTransform.localPosition.x;

        // The handler marks the recipe as viewed, then passes every current binding to Owner,
        // which must be assigned before the first click.
        ActionButton.onClickAction = delegate(UICustomButton button)
        {   
            markRecipeAsViewed();
            Owner.PurchaseItem(Shop, CurrentItem, Recipe, currentBlueprint, currentIAPContainer, IAPProductData);
        };

        FavouritesButton.onCheckAction = onFavouritesButtonCheck;

        // Three slots are created under CollectiblesGroup, and this count caps how many
        // requirements any binding can show.
        for (int i = 0; i < 3; i++)
        {
            UICollectible item = UI.AddUIObject<UICollectible>(CollectiblesGroup.CachedGameObject, CollectiblePrefab);
            // Clicking a requirement only marks the recipe as viewed.
            item.OnClick = delegate
            {
                markRecipeAsViewed();
            };

            collectiblesList.Add(item);
        }

        // The group is laid out once here, and all slots start hidden until a setter binds them.
        CollectiblesGroup.Reposition(true);
        
        for(int i = 0; i < collectiblesList.size; i++)
        {
            collectiblesList[i].Visible = false;
        }
    }

    /// <summary>
    /// Метод, вызываемый перед первым обновлением фрэйма после включения компонента (Unity Docs).
    /// </summary>
    private void Start()
    {
        if (!bPhonesResolution)
        {
            //Установим корректный размер шрифата - он изначально может быть переопределен с других префабов.
            UILabel txtLabel = ActionButton.GetLabel(0);
            txtLabel.fontSize = 22;
        }

        // The new-recipe caption is localized once, and its visibility is toggled later.
        OverlayLabel.text = Locale.Instance.Get("UI/Inventory/NewItem");
    }

    /// <summary>
    /// Отметить рецепт как просмотренный.
    /// </summary>
    private void markRecipeAsViewed()
    {
        // Acts only on new recipes. It hides the overlay now and records the view so later Visible
        // changes keep it hidden.
        if (Recipe != null && GameClient.player.PlayerData.IsRecipeNew(Recipe.ID))
        {
            Overlay.Visible = false;
            OverlayLabel.Visible = false;

            GameClient.player.PlayerData.MarkRecipeAsViewed(Recipe.ID);
        }
    }
		
    /// <summary>
    /// Событие клика по управляющему элементу.
    /// </summary>
    public override void onClick()
    {
        // Any click on the entry clears the new-recipe marker before a window opens.
        markRecipeAsViewed();

        // Item mode opens the item info window with the recipe context and its availability.
        // Virtual books open nothing.
        if (currentItem != null && !bVirtualBook)
        {
            ItemInfoWindow.CurrentItemRecipe = Recipe;
            ItemInfoWindow.IsRecipeUnavailable = bRecipeIsUnavailable;
            UI.ShowItemInformationWindow(currentItem);
        }
        else if (currentBlueprint != null && currentBlueprint.EntityType == BlueprintData.EntityTypes.RECIPE)
        {
            // Only RECIPE blueprints respond: the recipe's resulting item is looked up and shown
            // without a recipe context.
            RecipeData recipeData = (RecipesManager.S[currentBlueprint.EntityID]);
            Item item = ShopsManager.S.GetAnyShopItem((recipeData).ResultingItemID);

            ItemInfoWindow.CurrentItemRecipe = null;
            UI.ShowItemInformationWindow(item);
        } 
        else if (currentIAPContainer != null && !bVirtualBook)
        {
            switch (currentIAPContainer.Type)
            {
                case IAPContainer.EntityTypes.ITEM:
                    Item item = ShopsManager.S.GetAnyShopItem(currentIAPContainer.EntityID);

                    if (item == null)
                    {
                        item = ArtifactsDescriptions.S.GetItemByID(currentIAPContainer.EntityID);
                    }

                    if (item != null)
                    {
                        // Openable quest items open MagicBoxWindow, whose static fields are set
                        // before the window opens. Other items open the item info window.
                        if (item.Type == Item.Types.OPENABLE_QUEST_ITEM)
                        {
                            MagicBoxWindow.CurrentItem = item;
                            MagicBoxWindow.Container = currentIAPContainer;
                            MagicBoxWindow.ProductData = IAPProductData;
                            // The lambda reads the fields when it is invoked, so it uses whatever
                            // this control is bound to at purchase time.
                            MagicBoxWindow.PurchaseCallback = () => { onProcessMagicBoxPurchase(currentIAPContainer, IAPProductData); };
                            UIWindowsManager.OpenWindow<MagicBoxWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, null);
                        }
                        else
                        {
                            UI.ShowItemInformationWindow(item);
                        }
                    }

                    break;
                case IAPContainer.EntityTypes.SET:
                    // Set containers open SetInfoWindow for the container.
                    SetInfoWindow.Show(null, currentIAPContainer);
                    break;
            }
        }
    }

    /// <summary>
    /// Обрабатывает покупку для идентификаторов MagicBox.
    /// </summary>
    /// <param name="container"></param>
    /// <param name="productData"></param>
    private void onProcessMagicBoxPurchase(IAPContainer container, VirtualGood productData)
    {
        // With the shop window open, the purchase goes through Owner using this control's current
        // fields rather than the parameters. Otherwise the parameters go to UI.ProcessIAPPurchase.
        if (ShopWindow.Instance != null)
        {
            Owner.PurchaseItem(Shop, CurrentItem, Recipe, currentBlueprint, currentIAPContainer, IAPProductData);         
        }
        else
        {
            UI.ProcessIAPPurchase(container, productData);
        }
    }

    private void onInfoButtonClick(UICustomButton button)
    {
        if (currentItem != null)
        {
            markRecipeAsViewed();

            ItemInfoWindow.CurrentItemRecipe = Recipe;
            ItemInfoWindow.IsRecipeUnavailable = bRecipeIsUnavailable;
            UI.ShowItemInformationWindow(currentItem);
        }
    }

    private void onFavouritesButtonCheck(UICheckButton button)
    {
        if (Recipe != null)
        {
            markRecipeAsViewed();

            // Stores the toggle state as the recipe's favourite flag in player data.
            GameClient.player.PlayerData.ChangeRecipeState(Recipe.ID, button.IsChecked);

            // Under the favourites filter the list is rebuilt so that an unfavourited recipe drops
            // out.
            if (ShopWindow.Instance.Filter == ShopWindow.Filters.FAVOURITES)
            {
                ShopWindow.Instance.RefreshList();
            }
        }
    }

    /// <summary>
    /// Метод вызывается перед окончательным разрушением объекта (Unity Docs).
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Releases the main dynamic texture once the control is destroyed.
        UITexturesManager.Unload(DynamicTexture);
    }
}
