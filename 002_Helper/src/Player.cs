/*
 * Keeps one player's game state (storages, statistics, tasks, equipment slots and the queue of
 * crafts in progress) and carries out item actions: using, buying, crafting, refunding, throwing
 * away, equipping and moving items to and from warehouses. A timed craft starts in BuyItem, which
 * takes ingredients through TakePlayerItems and queues a CraftedItemData under its recipe ID;
 * UpdateCraftedItemsProgress later hands finished entries to a station or to CompleteItemCraft,
 * and CancelItemCraft unwinds a whole queue. Constructions go from BuildConstructionPlaceholder
 * through StartBuildingConstruction to BuildConstruction. Scratch collections such as
 * tempItemsList are shared and overwritten by each call.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Pathfinding;
using Debuffs;

/// <summary>
/// Several methods reach the inventory, slots and craft queue through GameClient.player rather than
/// through this instance, so they act on whichever player that static field holds.
/// </summary>
public class Player {
    /// <summary>
    /// Target of ExchangePlasm: EXPERIENCE adds PlayerData.PlasmaToExperienceExchangeValue
    /// experience, SOFT_CURRENCY adds PlayerData.PlasmaToSoftCurrencyExchangeValue in-game money;
    /// either way current plasm drops to zero.
    /// </summary>
    public enum PlasmExchangeTypes {
        EXPERIENCE,
        SOFT_CURRENCY
    }

    /// <summary>
    /// Stat that UseOptimalItem restores. Each value matches buff types: HEALTH_RECOVERY to
    /// PERIODICHEAL or DOTHEAL, MORALE_RECOVERY to MORALE, SATIATION_RECOVERY to SATIATION and
    /// VIRUS_RECOVERY to RADIATION.
    /// </summary>
    public enum OptimalItemTypes {
        SATIATION_RECOVERY,
        MORALE_RECOVERY,
        HEALTH_RECOVERY,
        VIRUS_RECOVERY
    }

    public const int PlacedTrapsInitialServerID = 1000;
    public const int PlacedWarehousesInitialServerID = 10000;
    /// <summary>
    /// Base for placeholder server IDs: BuildConstructionPlaceholder adds the current number of
    /// placeholders, so with three placeholders present the next one gets 100003.
    /// </summary>
    public const int ConstructionPlaceholdersInitialServerID = 100000;
    
    /// <summary>
    /// Inventory and Warehouse get int.MaxValue as weight limit in the constructor. The Warehouse
    /// has its own ExpirationRateMultiplicator, which ActivateArtifact and TransmuteArtifact apply
    /// to the artifacts they store there.
    /// </summary>
    public ItemsStorage Inventory;
    public ItemsStorage Warehouse;
    public PlayerData PlayerData;
    public PlayerStats PlayerStatistics;
    public SpecialOffersContoller PlayerOffers;
    public AccountData Account;
    public TasksManager tasksManager;

    /// <summary>
    /// Spawned scene objects persisted by SaveSpecialObjects and LoadSpecialObjects; entries whose
    /// GameObject was destroyed are pruned by FlushSpecialObjects before saving.
    /// </summary>
    public BetterList<SpecialObject> SpecialObjects = new BetterList<SpecialObject>();

    public bool IsBuilding = false;
    public InventorySlots InventorySlots;

    /// <summary>
    /// Recipe ID to queued craft batches. BuyItem appends one entry per timed craft,
    /// UpdateCraftedItemsProgress removes finished entries and empty keys, CancelItemCraft drops a
    /// whole key, GetCraftTime sums the remaining time and OnSkippedHours moves start times back.
    /// </summary>
    public Dictionary<int, BetterList<CraftedItemData>> CraftedItemsMap = new Dictionary<int, BetterList<CraftedItemData>>();

    /// <summary>
    /// Pending extra loot per spawn zone, filled by AddExtraItemSpawn and consumed by
    /// GetExtraItems; the NonSerialized attribute keeps it out of .NET serialization of this
    /// object.
    /// </summary>
    [NonSerialized]
    public List<ExtraItemSpawn> ExtraItems = new List<ExtraItemSpawn>();

    /// <summary>
    /// Map from an int key to a world position; RestartGame empties it.
    /// </summary>
    public Dictionary<int, Vector3> DroppedStorages = new Dictionary<int, Vector3>();
    /// <summary>
    /// Scratch list reused by MoveItemToWarehouse, WithdrawItemFromWarehouse, AutoEquipArtifact
    /// and, passed by ref, by TakePlayerItems from ReportCompletedQuestTask. Each call clears and
    /// refills it, so its contents are only valid inside the call that filled them.
    /// </summary>
    private BetterList<Item> tempItemsList = new BetterList<Item>();
    /// <summary>
    /// Item ID to unit count, built up while IAP grants run with aggregation on and flushed by
    /// ShowAgregatedIAPPopupMessages.
    /// </summary>
    private Dictionary<int, int> agregatedIAPItemsMap = new Dictionary<int, int>();
    /// <summary>
    /// Item ID to number of ingredient units lost during CancelItemCraft; filled and emptied within
    /// that call.
    /// </summary>
    private Dictionary<int, int> tempRemovedItemsMap = new Dictionary<int, int>();
    /// <summary>
    /// Recipe IDs whose queue emptied during UpdateCraftedItemsProgress, removed from
    /// CraftedItemsMap only after the dictionary enumeration has finished.
    /// </summary>
    private BetterList<int> tempIDsList = new BetterList<int>();

	/// <summary>
	/// Raised at the end of CompleteItemCraft with the item description, which is a clone when
	/// activation or a craft mastery boost changed it.
	/// </summary>
	public Action<Item> OnItemCraftCompleted;
    public Action<int> OnItemConstructionCompleted;

    /// <summary>
    /// Static, so every Player shares it; StartNextDay raises it as its last step.
    /// </summary>
    public static event Action InvokeStartupSync;

    /// <summary>
    /// Written as the first byte of the special objects block by SaveSpecialObjects;
    /// LoadSpecialObjects reads that byte back without branching on it.
    /// </summary>
    private byte specialObjectsDataVersion = 0;

    /// <summary>
    /// PlayerData, the offers controller and the tasks manager are handed this instance while it is
    /// still being constructed; Account, Inventory and Warehouse already exist at that point.
    /// </summary>
    public Player() {
		Account = new AccountData();
		Inventory = new ItemsStorage();
        Warehouse = new ItemsStorage();

        Inventory.WeightLimit = int.MaxValue;
        Warehouse.WeightLimit = int.MaxValue;

        PlayerData = new PlayerData(this);
        PlayerStatistics = new PlayerStats();
        PlayerOffers = new SpecialOffersContoller(this);

        tasksManager = new TasksManager(this);
		InventorySlots = new InventorySlots();
	}

    /// <summary>
    /// Re-checks that the skill is neither learned nor locked, then applies it, spends
    /// SkillPointsCost skill points, registers it globally and reports analytics. Returns false
    /// with no state change when the check fails, true otherwise.
    /// </summary>
    public bool LearnSkill(Skill skill)
    {
        // Secondary check
        if (GlobalPlayerData.S.IsSkillLearned(skill.ID) || skill.IsLocked(this))
        {
            Debug.LogError("Secondary check has failed - skill is already learned or locked!");
            return false;
        }

        skill.ApplySkill(this, true);
        GlobalPlayerData.S.SpendCurrency(CommonNetwork.CurrencyType.SKILL_POINTS, skill.SkillPointsCost, CommonNetwork.CurrencyChangeReason.SkillTreeUnlock);
        GlobalPlayerData.S.RegisterSkill(skill);

		string skillName = skill.GetShortName();

		// Both analytics calls carry the skill's short name as the value.
		AppsFlyer.TrackEvent("Skill purchase", skillName);

		// AppMetrica.TempMap is a shared static map reused by every report in this class, so it is
		// cleared before each event to drop keys left by an earlier one.
		AppMetrica.TempMap.Clear();
		AppMetrica.TempMap.Add("Name", skillName);
		AppMetrica.Instance.ReportEvent("Skill purchase", AppMetrica.TempMap);

        return true;
    }

    /// <summary>
    /// Uses an item through its own Use callback and, on success, applies inventory, task and
    /// statistics side effects; onUsed receives the outcome. Sleeping bags are refused up front
    /// while sleep is not yet possible, and onUsed then gets false without Use being called.
    /// </summary>
    public void UseItem(Item item, Action<bool> onUsed = null, int amount = 1, bool bShowPopupMessage = true)
    {
        SleepingBagItem sleepingBag = null;

        // Secondary check
        if (item.Type == Item.Types.SLEEPING_BAG)
        {
            sleepingBag = (SleepingBagItem)item;

            TimeSpan nextSleepTime;
            // IsSleepPossible reports the time left until the next sleep; its hours and minutes
            // fill the message, e.g. 2 h 30 min gives "2" and "30".
            if (!GameClient.player.PlayerData.IsSleepPossible(out nextSleepTime))
            {
                UIMessageBox.Show(new UIMessageBoxSettings()
                {
                    Mode = UIMessageBox.Modes.OK,
                    Message = string.Format(Locale.Instance.Get("UI/SleepingBagCanNotBeUsedMessage"), nextSleepTime.Hours.ToString(), nextSleepTime.Minutes.ToString()),
                    LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
                });

                if (onUsed != null)
                    onUsed(false);

                return;
            }
        }

        // bResult carries the value Use reports into the final onUsed call; the side effects below
        // only run when Use reports success.
        bool bResult = false;
        item.Use(bUsed =>
        {
			bResult = bUsed;

            if (bUsed)
            {
                // TaskManager part for Use
                tasksManager.OnPlayerUsedItem(item);
                // A pickup count of -amount tells the tasks manager that the player's holding of
                // this item shrank by amount units.
                tasksManager.OnItemPickup(item, -amount, false);

                // VIP items keep their amount when used; every other type loses amount units.
                if(item.Type != Item.Types.VIP)
				    item.Amount -= amount;

				// Exactly one usage counter rises per successful use: firewood and weapons with
				// positive ThermalPower count as campfire fuel, throwables have their own counter,
				// and anything else counts as a generic use.
				bool bUsedForFuel = item.Type == Item.Types.FIREWOOD;
				if (item.Type == Item.Types.WEAPON)
				{
					WeaponItem weaponItem = (WeaponItem)item;
					if (weaponItem.ThermalPower > 0.0f)
					{
						bUsedForFuel = true;
					}
				}

                if (bUsedForFuel)
                    PlayerStatistics.TotalItemsFedToCampfire++;
				else if (item.Type == Item.Types.THROWABLE)
					PlayerStatistics.ThrowableWeaponsUsageCount++;
                else
                    PlayerStatistics.TotalUsedItems++;

				// Recorded per item ID in addition to the counter above.
				PlayerStatistics.RegisterUsedItem(item.ID);
            }

            if (onUsed != null)
                onUsed(bResult);
        });
    }

    /// <summary>
    /// Only lowers the stack by one; unlike ThrowItemAway it does not unequip, reward or notify
    /// tasks.
    /// </summary>
    public void ThrowItem(Item item) {
        item.Amount -= 1;
    }

    /// <summary>
    /// Picks one remedy from the inventory that restores the given stat and uses it through
    /// UseItem. Remedies on cooldown are skipped; among suitable ones, the expiring remedy with the
    /// earliest ExpirationTime wins over any non-expiring one, and among non-expiring ones the
    /// first found is used. Does nothing when none qualifies.
    /// </summary>
    public void UseOptimalItem(OptimalItemTypes type, float neededAmount)
    {
        Item itemToUseExpired = null;
        Item itemToUseNonexpired = null;

        List<Item> consumables = Inventory.GetItemsByType(Item.Types.REMEDY);
        if (consumables != null)
        {
            for (int i = 0; i < consumables.Count; i++)
            {
                RemedyItem remItem = (RemedyItem)consumables[i];

                bool suits = false;
                // A negative cooldown end time means the remedy is free to use; zero or more means
                // it is on cooldown and is skipped.
                float itemCooldown = PlayerData.GetItemCooldownEndTime(remItem.ID);
                if (itemCooldown >= 0)
                {
                    continue;
                }
                // The scan below runs over a copy of the item's effect list.
                List<Debuffs.BaseDebuff> effectsList = new List<Debuffs.BaseDebuff>();
                effectsList.AddRange(remItem.MyEffects.DebuffsList);

                // Effects are read in list order and the first decisive one wins: a matching buff
                // with positive supply makes the remedy suitable, a DOTDAMAGE debuff rejects it.
                // So [heal, damage over time] qualifies for HEALTH_RECOVERY while [damage over
                // time, heal] does not.
                for (int j = 0; j < effectsList.Count; j++)
                {
                    BaseDebuff debuff = effectsList[j];
                    if (debuff.isBuff)
                    {
                        float supply = 0;
                        // The type tag picks the branch and the cast reads the amount, so a buff
                        // whose tag matches but whose class is neither heal class leaves supply at
                        // 0.
                        if (type == OptimalItemTypes.HEALTH_RECOVERY && (debuff.type == DebuffType.PERIODICHEAL || debuff.type == DebuffType.DOTHEAL))
                        {
                            PeriodicHeal healDebuff = debuff as PeriodicHeal;
                            if (healDebuff != null)
                                supply = healDebuff.HealAmount;
                            else
                            {
                                DotHeal dotHealDebuff = debuff as DotHeal;
                                if (dotHealDebuff != null)
                                    supply = dotHealDebuff.HealAmount;
                            }
                        }
                        else if (type == OptimalItemTypes.MORALE_RECOVERY && debuff.type == DebuffType.MORALE)
                        {
                            DotMoraleChange moralDebuff = debuff as Debuffs.DotMoraleChange;
                            if (moralDebuff != null)
                                supply = moralDebuff.moraleAmount;
                        }
                        else if (type == OptimalItemTypes.SATIATION_RECOVERY && debuff.type == DebuffType.SATIATION)
                        {
                            DotSatiationChange satDebuff = debuff as Debuffs.DotSatiationChange;
                            if (satDebuff != null)
                                supply = satDebuff.satiationAmount;
                        }
                        else if (type == OptimalItemTypes.VIRUS_RECOVERY && debuff.type == DebuffType.RADIATION)
                        {
                            RadiationDamage radDebuff = debuff as Debuffs.RadiationDamage;
                            if (radDebuff != null)
                                supply = radDebuff.sourceRadiation;
                        }

                        // A matching buff with zero or negative supply does not settle the
                        // question and the scan moves on to the next effect.
                        if (supply > 0)
                        {
                            suits = true;
                            break;
                        }
                    }
                    else if (debuff.type == DebuffType.DOTDAMAGE)
                    {
                        suits = false;
                        break;
                    }
                }

                // Among expiring remedies the one with the earliest ExpirationTime is kept, e.g.
                // expirations 50 and 20 keep the second.
                if (suits && remItem.Expires)
                {
                    if (itemToUseExpired == null || remItem.ExpirationTime < itemToUseExpired.ExpirationTime)
                    {
                        itemToUseExpired = remItem;
                    }
                }

                if (suits && !remItem.Expires)
                {
                    if (itemToUseNonexpired == null)
                        itemToUseNonexpired = remItem;
                }
            }
        }

        // An expiring remedy is preferred over a non-expiring one.
        Item itemToUse = itemToUseExpired != null ? itemToUseExpired : itemToUseNonexpired;
        if (itemToUse != null)
        {
            // The slot is captured before use; if the used stack then reaches zero, the first
            // other inventory copy with the same ID is put into that same slot.
            int requiredSlotID = -1;
            GameClient.player.InventorySlots.IsItemEquipped(itemToUse, out requiredSlotID);

            UseItem(itemToUse, bUsed => 
            {
                if (requiredSlotID != -1 && itemToUse.Amount == 0)
                {
                    consumables = GameClient.player.Inventory.GetItemsByID(itemToUse.ID);
                    if (consumables != null && consumables.Count > 0)
                        GameClient.player.AutoEquipItem(consumables[0], requiredSlotID);
                }
            });
        }
    }

    /// <summary>
    /// Starts activation of an unactivated artifact: only state NONE is accepted, the price is
    /// ActivationPrice in in-game currency, the artifact becomes BEING_ACTIVATED, is stored in
    /// Warehouse and the price is deducted. Returns the warehouse copy, or null on a wrong state or
    /// too little money.
    /// </summary>
    public Item ActivateArtifact(ArtifactItem artifact) {
        if(artifact.State != ArtifactItem.States.NONE) {
            Debug.LogError("Can't activate artifact - invalid artifact state " + artifact.State + "!");
            return null;
        }

        Item.CurrencyTypes priceCurrency = Item.CurrencyTypes.Ingame;
        long price = GetOperationPrice(ServiceOperations.ACTIVATE_ARTIFACT, artifact, out priceCurrency);

        if(!PlayerData.CanAffordPrice(priceCurrency, price)) {
            Debug.LogError("Secondary check has failed - not enough money for artifact activation!");
            return null;
        }

        artifact.State = ArtifactItem.States.BEING_ACTIVATED;
        // E.g. an ActivationPeriod of 3600 sets ActivationTime one hour after ServerTime.Now.
        artifact.ActivationTime = ServerTime.Now + TimeSpan.FromSeconds(artifact.ActivationPeriod);

        Item addedArtifact = null;
        Warehouse.AddItem(artifact, out addedArtifact, true);
        PlayerData.AddMoney(priceCurrency, -price);

        // The stored copy's expiration speed is scaled by the warehouse multiplier; withdrawing
        // later calls ChangeExpirationRate with false to undo it.
        if (addedArtifact != null && addedArtifact.Expires) {
            addedArtifact.ChangeExpirationRate(true, Warehouse.ExpirationRateMultiplicator);
        }

        return addedArtifact;
    }

    /// <summary>
    /// Finishes an artifact activation at once for the same ActivationPrice, charged in real
    /// currency for this operation; requires state BEING_ACTIVATED, sets ACTIVE and adds the
    /// artifact to the Inventory. Returns the inventory copy or null.
    /// </summary>
    public Item SpeedupArtifactActivation(ArtifactItem artifact) {
        if (artifact.State != ArtifactItem.States.BEING_ACTIVATED) {
            Debug.LogError("Can't speedup artifact activation - invalid artifact state " + artifact.State + "!");
            return null;
        }
        
        Item.CurrencyTypes priceCurrency = Item.CurrencyTypes.Ingame;
        long price = GetOperationPrice(ServiceOperations.SPEEDUP_ARTIFACT_ACTIVATION, artifact, out priceCurrency);
        
        if (!PlayerData.CanAffordPrice(priceCurrency, price)) {
            Debug.LogError("Secondary check has failed - not enough money for artifact activation!");
            return null;
        }
        
        artifact.State = ArtifactItem.States.ACTIVE;

        Item addedArtifact = null;
        Inventory.AddItem(artifact, out addedArtifact, true);
        PlayerData.AddMoney(priceCurrency, -price);

        return addedArtifact;
    }

    /// <summary>
    /// Combines two artifacts into the one returned by Transmutate, charging the sum of both
    /// BasePrice values in in-game currency. Both inputs are unequipped and lose one unit, and the
    /// result starts activation in the Warehouse like ActivateArtifact. Returns null, before any
    /// slot, amount or money change, when the price cannot be paid.
    /// </summary>
    public ArtifactItem TransmuteArtifact(ArtifactItem firstArtifact, ArtifactItem secondArtifact) {
        ArtifactItem resultArtifact = firstArtifact.Transmutate(secondArtifact);

        Item.CurrencyTypes priceCurrency = Item.CurrencyTypes.Ingame;
        long price = GetOperationPrice(ServiceOperations.TRANSMUTE_ARTIFACT, firstArtifact, secondArtifact, out priceCurrency);

        // SECONDARY CHECK
        if (!PlayerData.CanAffordPrice(priceCurrency, price)) {
            Debug.LogError("Secondary check has failed - not enough money for artifact transmutation!");
            return null;
        }

        // Both inputs leave their slots before their amounts drop.
        GameClient.player.InventorySlots.RemoveItem(firstArtifact);
        GameClient.player.InventorySlots.RemoveItem(secondArtifact);

        firstArtifact.Amount--;
        secondArtifact.Amount--;

        resultArtifact.State = ArtifactItem.States.BEING_ACTIVATED;
        resultArtifact.ActivationTime = ServerTime.Now + TimeSpan.FromSeconds(resultArtifact.ActivationPeriod);

        // A fresh server ID because the result is a new item, not one of the inputs.
        resultArtifact.ServerID = Account.GetNewItemServerID();

        Warehouse.AddItem(resultArtifact, true);
        PlayerData.AddMoney(priceCurrency, -price);

        if (resultArtifact.Expires) {
            resultArtifact.ChangeExpirationRate(true, Warehouse.ExpirationRateMultiplicator);
        }

        return resultArtifact;
    }

    /// <summary>
    /// True when at least one construction recipe the player can access, per CanPlayerAccessRecipe,
    /// produces a shop item of the given type; false when no construction recipes are registered.
    /// </summary>
    public bool IsConstructionRecipeLearned(Item.Types type) {
        BetterList<RecipeData> constructionRecipes = null;
        if(!RecipesManager.S.TypeRecipesMap.TryGetValue(RecipeData.Types.CONSTRUCTION, out constructionRecipes)) {
            return false;
        }

        for(int i = 0; i < constructionRecipes.size; i++) {
            RecipeData recipe = constructionRecipes.buffer[i];
            if(CanPlayerAccessRecipe(recipe)) {
                Item recipeResultItem = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
                if(recipeResultItem != null) {
                    if(recipeResultItem.Type == type) {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Decides whether a recipe is visible and usable now, returning false at the first failing
    /// gate: tutorial unlocks, the adventure map's allowed result types, game mode and platform,
    /// activation and recharge conditions, construction mode for blocks, learned or hidden state,
    /// then linked quest tasks. ShowAllRecipes and learned bonus recipes skip only the last two
    /// groups.
    /// </summary>
    public bool CanPlayerAccessRecipe(RecipeData recipe) {
        CommonNetwork.GameModes curGameMode = GlobalPlayerData.S.CurrentGameMode;
        bool bIsTutorialSurvival = curGameMode == CommonNetwork.GameModes.TUTORIAL;

        // While the tutorial is not over, or whenever the mode is TUTORIAL, a recipe not unlocked
        // in the tutorial is refused in TUTORIAL mode, and in STORY mode until the quest task
        // named by StoryModeQuestRequiredToUnlockRecipes is completed; other modes pass this gate.
        if (GlobalPlayerData.S.IsTutorialStoryMode())
        {
            if (!PlayerData.IsTutorialOver || bIsTutorialSurvival)
            {
                if (!PlayerData.IsRecipeUnlockedInTutorial(recipe.ID))
                {
                    if ((curGameMode == CommonNetwork.GameModes.STORY && !PlayerData.IsQuestTaskCompleted(GameSettings.S.StoryModeQuestRequiredToUnlockRecipes)) || 
                        bIsTutorialSurvival)
                    {
                        return false;
                    }
                }
            }
        }

        if (curGameMode == CommonNetwork.GameModes.ADVENTURE)
        {
            MapDescription curMap = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
            // An empty FixedRecipeTypesSet means no restriction; otherwise the result item's type
            // must be in the set. A result item found in neither shops nor artifacts passes.
            if (curMap != null && curMap.FixedRecipeTypesSet.Count > 0)
            {
                Item resultingItem = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
                if (resultingItem == null)
                    resultingItem = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);

                if (resultingItem != null)
                {
                    if (!curMap.FixedRecipeTypesSet.Contains(resultingItem.Type))
                        return false;
                }
            }
        }

        if (!recipe.SupportedGameModes.Contains(curGameMode) || !Useful.IsValidPlatform(recipe.PlatformType))
            return false;

        // Activation and recharge recipes also need suitable uncharged or charged copies in the
        // inventory, checked through DoesPlayerHaveEnoughCollectiblesForPurchase.
        if (recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION || recipe.InteractionType == RecipeData.InteractionTypes.RECHARGE)
        {
            Item itemToActivate = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
            if (itemToActivate == null) // Search among artifacts
            {
                itemToActivate = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
            }

            if (itemToActivate != null)
            {
                if (itemToActivate.Type == Item.Types.ARTIFACT && recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION)
                {
                    // At most two artifact activations run at once: BuyItem raises
                    // ActivatedArtifactsCount when one is queued, CompleteItemCraft and
                    // CancelItemCraft lower it, so with 2 running further artifact activation
                    // recipes are refused.
                    if (PlayerData.ActivatedArtifactsCount >= 2)
                    {
                        return false;
                    }
                }
            }

            // Only the boolean result matters here; the extension flag is discarded.
            bool bDummy = false;
            if (!DoesPlayerHaveEnoughCollectiblesForPurchase(itemToActivate, recipe, out bDummy))
                return false;
        }
        else if (recipe.InteractionType == RecipeData.InteractionTypes.CONSTRUCTION_BLOCK)
        {
            if (!PlayerData.IsConstructionMode)
                return false;
        }

        // This shortcut sits after the mode, platform and activation checks, so those still apply
        // to debug listing and learned bonus recipes.
        if (ShopWindow.ShowAllRecipes || (recipe.IsBonusRecipe && PlayerData.IsRecipeLearned(recipe.ID)))
        {
            return true;
        }

        // A hidden recipe needs to be both a blueprint recipe for this mode and learned; a recipe
        // not available by default needs to be learned.
        if ((recipe.IsHidden && (!BlueprintsManager.S.IsBlueprintRecipe(curGameMode, recipe.ID) || !PlayerData.IsRecipeLearned(recipe.ID))) || 
            (!recipe.IsAvailableByDefault && !PlayerData.IsRecipeLearned(recipe.ID)))
        {
            return false;
        }

        HashSet<int> unlockedRecipeIDsSet = GameSettings.S.GetUnlockedRecipeIDsSet();

        // With no linked quests the recipe is accessible. A recipe present in the unlocked set
        // breaks out on the first pass, so its links are ignored.
        for (int i = 0; i < recipe.LinkedQuestIDs.Count; i++)
        {
            if (unlockedRecipeIDsSet != null && unlockedRecipeIDsSet.Contains(recipe.ID)) // TUTORIAL HACK
                break;
            
            int questTaskID = recipe.LinkedQuestIDs[i];
            // Research recipes need each linked task active now; other recipes accept a task that
            // is active or already completed.
            if (recipe.InteractionType == RecipeData.InteractionTypes.RESEARCH && !tasksManager.IsQuestTaskActive(questTaskID))
            {
                return false;
            }

            if (!tasksManager.IsQuestTaskActive(questTaskID) && !PlayerData.IsQuestTaskCompleted(questTaskID))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Checks station lifetime only: for campfire, fireplace and stove recipes the nearest such
    /// station must last at least as long as the craft at multiplier 1.0, or a message is shown and
    /// false returned. A missing station passes, other recipe types pass, and a null recipe fails.
    /// </summary>
    public bool CanRecipeBeCrafted(RecipeData recipe) {
        if(recipe == null) {
            return false;
        }

        switch(recipe.Type) {
            case RecipeData.Types.CAMPFIRE: {
                    float distance;
                    ICampfireConstruction campfire = PlayerData.GetClosestCampfire(FPSPlayer.Instance.CachedTransform.position, true, out distance);
                    // E.g. a campfire with TTL 30 and a recipe taking 45 blocks the craft; a TTL
                    // of 45 or more allows it.
                    if (campfire != null && campfire.TTL < recipe.GetActualCraftTime(1.0f)) {
                        UIMessageBox.Show(new UIMessageBoxSettings() {
                            Mode = UIMessageBox.Modes.OK,
                            Message = Locale.Instance.Get("UI/Shop/CampfireCraftNotPossible"),
                            LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
                        });

                        return false;
                    }
                } break;
            case RecipeData.Types.FIREPLACE: {
                    float distance;
                    ICampfireConstruction fireplace = PlayerData.GetClosestFireplace(FPSPlayer.Instance.CachedTransform.position, true, out distance);
                    if (fireplace != null && fireplace.TTL < recipe.GetActualCraftTime(1.0f)) {
                        UIMessageBox.Show(new UIMessageBoxSettings() {
                            Mode = UIMessageBox.Modes.OK,
                            Message = Locale.Instance.Get("UI/Shop/FireplaceCraftNotPossible"),
                            LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
                        });

                        return false;
                    }
                } break;
            case RecipeData.Types.STOVE: {
                    float distance;
                    Stove stove = Stove.GetNearest(FPSPlayer.Instance.CachedTransform.position, true, out distance);
                    if(stove != null && stove.TTL < recipe.GetActualCraftTime(1.0f)) {
                        UIMessageBox.Show(new UIMessageBoxSettings() {
                            Mode = UIMessageBox.Modes.OK,
                            Message = Locale.Instance.Get("UI/Shop/StoveCraftNotPossible"),
                            LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
                        });

                        return false;
                    }
                } break;
        }

        return true;
    }

    /// <summary>
    /// Returns the remaining time for everything queued under the recipe. For constructions it sums
    /// the TTL of placeholders building this recipe; otherwise it sums start time plus actual craft
    /// time minus now over each queued entry, and reports the first entry's speed multiplier, 1.0
    /// when nothing is queued.
    /// </summary>
    public float GetCraftTime(RecipeData recipe, out float craftSpeedMultiplier) {
        float craftTime = 0;
        craftSpeedMultiplier = 1.0f;

        if (recipe.Type == RecipeData.Types.CONSTRUCTION) {
            for(int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++) {
                ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
                if(!placeholder.IsConstructionInProgress() || placeholder.RecipeID != recipe.ID) continue;
                craftTime += placeholder.TTL;
            }
        }
        else {
            BetterList<CraftedItemData> craftDatasList = null;
            if(GameClient.player.CraftedItemsMap.TryGetValue(recipe.ID, out craftDatasList)) {
                for (int i = 0; i < craftDatasList.size; i++) {
                    CraftedItemData craftData = craftDatasList.buffer[i];
                    // E.g. an entry started at 100 with a 60 second craft, read at 130, adds 30; a
                    // second one started at 120 adds 50, total 80. An overdue entry not yet taken
                    // by UpdateCraftedItemsProgress adds a negative amount.
                    craftTime += craftData.CraftStartTime + recipe.GetActualCraftTime(craftData.CraftSpeeMultiplier) - Time.time;

                    if (i == 0) {
                        craftSpeedMultiplier = craftData.CraftSpeeMultiplier;
                    }
                }
            }
        }

        return craftTime;
    }

    // bAllowAutoWeaponsEquip is false during the game start - all available weapons were explicitly equipped already
    // bShowPopupMessages is false during the game start - we already notified player about given items
    // bAgregatePopupMessages is true during the game session & during the game restoration, when items are returned
	public bool ProcessIAPItemPurchase(IAPContainer container, bool bAllowAutoWeaponsEquip, bool bShowPopupMessages, bool bAgregatePopupMessages = false, bool bSynchronization = false) {
		bool bRes = false;

        // Spending currency and analytics are skipped during synchronization, since the purchase
        // was already paid and recorded, and for real money, which the store charges.
        if (!bSynchronization && container.CurrencyType != CommonNetwork.CurrencyType.REAL_MONEY)
        {
            // AD purchases spend nothing, but like the virtual currency ones they are registered
            // and reported.
            if (container.CurrencyType != CommonNetwork.CurrencyType.AD)
            {
                GlobalPlayerData.S.SpendCurrency(container.CurrencyType, container.CostInVirtualCurrency, CommonNetwork.CurrencyChangeReason.IAPCrossCurrencyPurchase);
            }

            // The registration is saved before any item is granted.
            GlobalPlayerData.S.RegisterIAPContainerPurchasedForVirtualCurrency(container.ID);
            GlobalPlayerData.S.SaveData();
            string identifier = IAPIdentifiers.S.GetValue(container.ID);
            string eventName = string.Empty;
            // Currencies not listed in this switch leave the event name empty.
            switch (container.CurrencyType)
            {
                case CommonNetwork.CurrencyType.AD: eventName = "IAP purchase for ad"; break;
                case CommonNetwork.CurrencyType.CRYSTALS: eventName = "IAP purchase for crystals"; break;
                case CommonNetwork.CurrencyType.GOLD_TOKENS: eventName = "IAP purchase for tokens"; break;
                case CommonNetwork.CurrencyType.SKILL_POINTS: eventName = "IAP purchase for points"; break;
            }

            AppsFlyer.TrackEvent(eventName, identifier);

            AppMetrica.TempMap.Clear();
            AppMetrica.TempMap.Add("ID", identifier);
            AppMetrica.Instance.ReportEvent(eventName, AppMetrica.TempMap);
        }

        switch (container.Type)
        {
            case IAPContainer.EntityTypes.ITEM:
                {
                    bRes = ProcessIAPItemPurchase(container.EntityID, container.Amount, bAllowAutoWeaponsEquip, bShowPopupMessages, bAgregatePopupMessages);
                } break;

            case IAPContainer.EntityTypes.SET:
                {
                    for (int i = 0; i < container.SetItems.Count; i++)
                    {
                        IAPContainer setItem = container.SetItems[i];
                        if (setItem.Type != IAPContainer.EntityTypes.ITEM)
                        {
                            Debug.LogError("Unsupported IAP set container type " + container.Type + "!");
                            continue;
                        }

                        bRes = ProcessIAPItemPurchase(setItem.EntityID, setItem.Amount, bAllowAutoWeaponsEquip, bShowPopupMessages, bAgregatePopupMessages);
                    }
                } break;

            default:
                {
                    Debug.LogError("Unsupported IAP container type " + container.Type + "!");
                    return false;
                }
        }

		return bRes;
	}

    /// <summary>
    /// Grants amount units of one catalog item. SPECIAL items are applied once as a clone with
    /// Amount = amount; mystery boxes are opened at once through Use; any other item is added to
    /// the inventory one unit at a time. Returns true for the first two and, for normal items, only
    /// when every unit was added.
    /// </summary>
    private bool ProcessIAPItemPurchase(int itemID, int amount, bool bAllowAutoWeaponsEquip, bool bShowPopupMessages, bool bAgregatePopupMessages)
    {
        // Items are looked up among shop items first, then among artifact descriptions.
        Item item = ShopsManager.S.GetAnyShopItem(itemID);
        if (item == null)
            item = ArtifactsDescriptions.S.GetItemByID(itemID);

        if (item == null)
        {
            Debug.LogError("Item " + itemID + " can not be purchased, because its identifier is unknown!");
            return false;
        }

        if (item.Type == Item.Types.SPECIAL)
        {
            // Cloned so that setting Amount does not change the shared catalog instance.
            item = item.Clone();
            item.Amount = amount;
            AddSpecialItem(item, bShowPopupMessages, false, true);
            Debug.Log("Successfully purchased special item " + item.Title);
            
            SpecialItem specialItem = (SpecialItem)item;
            string eventName = string.Empty; 
            switch (specialItem.SpecialType)
            {
                case SpecialItem.Types.CRYSTALS:          eventName = "Crystals purchase"; break;
                case SpecialItem.Types.GOLD_TOKENS:       eventName = "Tokens purchase"; break;
                case SpecialItem.Types.SKILL_POINTS:      eventName = "Skill points purchase"; break;
            }

            // Only crystals, tokens and skill points are reported to analytics.
            if (eventName.Length > 0)
            {
                AppsFlyer.TrackEvent(eventName, "x " + amount);

                AppMetrica.TempMap.Clear();
                AppMetrica.TempMap.Add("Amount", amount);
                AppMetrica.Instance.ReportEvent(eventName, AppMetrica.TempMap);
            }

            return true;
        }

        if (item.Type == Item.Types.OPENABLE_QUEST_ITEM)
        {
            // The mystery box is used straight from the catalog lookup rather than added; the HUD
            // then receives the items the box last handed out.
            item.Use(bUsed =>
            {
                if (HUD.Instance != null)
                    HUD.Instance.ReportMysteryBoxPurchase(item.ID, OpenableQuestItem.LastGivenItemsMap);

                Debug.Log("Successfully purchased mystery box " + item.Title);
            });

            return true;
        }

        int counter = 0;

        // Flag is false during the game start - we already notified player about given items
        if (!bShowPopupMessages)
            FPSPlayer.AreDebuffPopupsBlocked = true;

        // One clone per unit, each with Amount 1; a unit refused with NOT_ENOUGH_SPACE is neither
        // counted nor given the side effects below.
        for (int i = 0; i < amount; i++)
        {
            item = item.Clone();
            item.Amount = 1;
            ItemsStorage.AdditionStatus status = GameClient.player.Inventory.AddItem(item, false);
            if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
            {
                if (item.Type == Item.Types.BOOK)
                {
                    BookItem book = (BookItem)item;
                    // Books carrying skill points grant them as soon as they are added.
                    if (book.SkillPoints > 0)
                    {
                        GameClient.player.PlayerData.AddSkillPoints(book.SkillPoints, CommonNetwork.CurrencyChangeReason.QuestComplete);
                    }
                }

                // Weapons are auto-equipped only when allowed; every other item type is offered to
                // AutoEquipItem.
                if (item.Type != Item.Types.WEAPON || bAllowAutoWeaponsEquip)
                    GameClient.player.AutoEquipItem(item);

                GameClient.player.tasksManager.OnItemPickup(item, 1, false);

                counter++;
            }
        }

        if (!bShowPopupMessages)
            FPSPlayer.AreDebuffPopupsBlocked = false;

        if (bShowPopupMessages && counter > 0)
        {
			// With aggregation, counts per item ID add up until ShowAgregatedIAPPopupMessages
			// shows them, e.g. grants of 3 and 2 of one item give one popup of 5.
			if (bAgregatePopupMessages)
			{
				if (agregatedIAPItemsMap.ContainsKey(item.ID))
				{
					agregatedIAPItemsMap[item.ID] += counter;
				}
				else
				{
					agregatedIAPItemsMap.Add(item.ID, counter);
				}
			}
			else
			{
				UI.ShowPickedItemPopupMessage(item.ID, counter);
			}
        }

        // E.g. amount 5 with 4 units added shows a popup for 4, logs an error and returns false.
        if (counter == amount)
        {
            Debug.Log("Successfully purchased " + item.Title);
        }
        else
        {
            Debug.LogError("Failed to give player purchased items!");
        }

        return counter == amount;
    }

	/// <summary>
	/// Takes back what ProcessIAPItemPurchase granted, with the same ITEM and SET handling; for a
	/// SET only the last entry's result is returned.
	/// </summary>
	public bool ProcessIAPItemRefund(IAPContainer container) {
		bool bRes = false;

		switch (container.Type)
		{
			case IAPContainer.EntityTypes.ITEM:
			{
				bRes = ProcessIAPItemRefund(container.EntityID, container.Amount);
			} break;

			case IAPContainer.EntityTypes.SET:
			{
				for (int i = 0; i < container.SetItems.Count; i++)
				{
					IAPContainer setItem = container.SetItems[i];
					if (setItem.Type != IAPContainer.EntityTypes.ITEM)
					{
						Debug.LogError("Unsupported IAP set container type " + container.Type + "!");
						continue;
					}

					bRes = ProcessIAPItemRefund(setItem.EntityID, setItem.Amount);
				}
			} break;

			default:
			{
				Debug.LogError("Unsupported IAP container type " + container.Type + "!");
				return false;
			}
		}

		return bRes;
	}

	/// <summary>
	/// Undoes one refunded catalog item: crystals, tokens and skill points reduce the balance,
	/// non-special items are thrown away one unit at a time. Unknown IDs and other special types
	/// return false.
	/// </summary>
	private bool ProcessIAPItemRefund(int itemID, int amount)
	{
		Item item = ShopsManager.S.GetAnyShopItem(itemID);
		if (item == null)
			item = ArtifactsDescriptions.S.GetItemByID(itemID);

		if (item == null)
		{
			Debug.LogError("Item " + itemID + " can not be refunded, because its identifier is unknown!");
			return false;
		}

		if (item.Type == Item.Types.SPECIAL)
		{
			SpecialItem specialItem = (SpecialItem)item;
			bool bSuccessfullyRefunded = false;

			switch (specialItem.SpecialType)
			{
				case SpecialItem.Types.CRYSTALS:
				{
					// The deduction is capped at the current balance so it cannot go below zero,
					// e.g. 3 crystals and a refund of 10 remove 3; the popup shows the negative
					// value, here x -3.
					int refundValue = -Mathf.Min(GlobalPlayerData.S.Crystals, amount);
					GlobalPlayerData.S.GainCurrency(CommonNetwork.CurrencyType.CRYSTALS, refundValue, CommonNetwork.CurrencyChangeReason.IAPRefund);
					if (HUD.Instance != null)
					{
						HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/CRYSTALS") + " x " + refundValue, 1.0f, UIColors.Instance.ExpiredItemMessageColor, "Items", "crystal", string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
					}
					bSuccessfullyRefunded = true;
				} break;

				case SpecialItem.Types.GOLD_TOKENS:
				{
					int refundValue = -Mathf.Min(GlobalPlayerData.S.GoldTokens, amount);
					GlobalPlayerData.S.GainCurrency(CommonNetwork.CurrencyType.GOLD_TOKENS, refundValue, CommonNetwork.CurrencyChangeReason.IAPRefund);
					if (HUD.Instance != null)
					{
						HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/GOLD_TOKENS") + " x " + refundValue, 1.0f, UIColors.Instance.ExpiredItemMessageColor, "Items", "golden_token", string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
					}
					bSuccessfullyRefunded = true;
				} break;

				case SpecialItem.Types.SKILL_POINTS:
				{
					int refundValue = -Mathf.Min(GlobalPlayerData.S.SkillPoints, amount);
					PlayerData.AddSkillPoints(refundValue, CommonNetwork.CurrencyChangeReason.IAPRefund);
					if (HUD.Instance != null)
					{
						HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + refundValue, 1.0f, UIColors.Instance.ExpiredItemMessageColor, "Items", "skill_points", string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
					}
					bSuccessfullyRefunded = true;
				} break;
			}

			if (bSuccessfullyRefunded)
				return true;
		}
		else
		{
			int refundCounter = 0;
			// Each pass re-reads the inventory since the previous pass may have removed a copy;
			// when no copy is left, the pass counts nothing.
			for (int i = 0; i < amount; i++)
			{
				List<Item> itemCopies = GameClient.player.Inventory.GetItemsByID(itemID);
				if (itemCopies != null && itemCopies.Count > 0)
				{
					Item itemToRefund = itemCopies[0];
					ArmorItem armorItem = null; WeaponItem weaponItem = null; Item expirableItem = null;
					// Chooses which copy to take back: armor and weapons by lowest Durability,
					// expiring items by earliest ExpirationTime, anything else the first copy
					// listed.
					for (int j = 0; j < itemCopies.Count; j++)
					{
						Item itemCopy = itemCopies[j];
						if (item.Type == Item.Types.ARMOR)
						{
							ArmorItem itmArmor = (ArmorItem)itemCopy;
							if (armorItem == null || itmArmor.Durability < armorItem.Durability)
							{
								armorItem = itmArmor;
								itemToRefund = itemCopy;
							}
						}
						else if (item.Type == Item.Types.WEAPON)
						{
							WeaponItem itmWeapon = (WeaponItem)itemCopy;
							if (weaponItem == null || itmWeapon.Durability < weaponItem.Durability)
							{
								weaponItem = itmWeapon;
								itemToRefund = itemCopy;
							}
						}
						else if (item.Expires)
						{
							if (expirableItem == null || itemCopy.ExpirationTime < expirableItem.ExpirationTime)
							{
								expirableItem = itemCopy;
								itemToRefund = itemCopy;
							}
						}
					}

					// bRefund true skips the skill point or crystal payout and the thrown-away
					// statistic that ThrowItemAway otherwise applies.
					GameClient.player.ThrowItemAway(itemToRefund, 1, true);
					refundCounter++;
					if (HUD.Instance != null)
					{
						HUD.Instance.ShowPopupMessage(itemToRefund.Title, 2.0f, UIColors.Instance.ExpiredItemMessageColor, "Items", item.IconName, string.Empty, "strikeout", UIPopupLabel.IconAlignTypes.LEFT);
					}
				}
			}

			if (refundCounter == amount)
			{
				Debug.Log("Successfully refunded " + item.Title);
			}

			// True only when every unit was found and removed.
			return refundCounter == amount;
		}
		
		return false;
	}

	/// <summary>
	/// Shows one popup per item ID collected while aggregation was on, then empties the map.
	/// </summary>
	public void ShowAgregatedIAPPopupMessages()
	{
		foreach (KeyValuePair<int, int> pair in agregatedIAPItemsMap)
		{
			UI.ShowPickedItemPopupMessage(pair.Key, pair.Value);
		}
		agregatedIAPItemsMap.Clear();
	}

    /// <summary>
    /// Buys a shop item or crafts from a recipe. Shop purchases cost the BUY_ITEM price × quantity,
    /// paid after the loop; recipes cost ingredients, and the recipe's Amount replaces quantity.
    /// Timed recipes (BaseCraftTime &gt; 0) take ingredients once, queue a single CraftedItemData
    /// covering the whole quantity and return null; other purchases add quantity units at once and
    /// return the last added copy. On a failed check bError is set and null returned.
    /// </summary>
    public Item BuyItem(ShopData shop, Item item, RecipeData recipe, int quantity, ref bool bError, bool bConstruction = false) {
        bError = false;

        // Primary check
        if (recipe != null)
            quantity = recipe.Amount;

        // Secondary check
        Item itemToBuy = null;
        Item.CurrencyTypes priceCurrency = Item.CurrencyTypes.Ingame;
        // Recipes carry no money price; without a recipe the whole quantity must be affordable,
        // e.g. price 40 and quantity 3 need 120.
        long price = recipe != null ? 0 : GetOperationPrice(ServiceOperations.BUY_ITEM, item, out priceCurrency);
        if (recipe == null && !PlayerData.CanAffordPrice(priceCurrency, price * quantity))
        {
            Debug.LogError("Secondary check has failed - not enough money for item purchase!");
            bError = true;
            return null;
        }

        bool bCollectibleIsExtension = false;
        // Constructions skip the ingredient check here. bCollectibleIsExtension comes back true
        // when an installed extension satisfies the shop requirement, and then nothing is taken
        // below.
        if (!bConstruction && !DoesPlayerHaveEnoughCollectiblesForPurchase(item, recipe, out bCollectibleIsExtension))
        {
            Debug.LogError("Secondary check has failed - player doesn't have enough collectible for item purchase!");
            bError = true;
            return null;
        }

        bool bItemIsSpecial = false;
        // Only timed recipes collect the taken ingredients, as clones, so CancelItemCraft can give
        // them back and a recharge can read the charged item's activations.
        ItemsStorage removedItemsStorage = recipe != null && recipe.BaseCraftTime > 0.0f ? new ItemsStorage() : null;
        for (int i = 0; i < quantity; i++)
        {
            // Ingredients are taken unless craft limits are off, this is a construction, there is
            // neither recipe nor shop info, or an extension covered the requirement; for recipes
            // without craft time this repeats on every pass of the loop.
            if (!ShopWindow.NoCraftLimits && !bConstruction && (recipe != null || item.ShopInfo != null) && !bCollectibleIsExtension)
            {
                Dictionary<int, int> requirements = recipe != null ? recipe.RequiredIngredientsMap : item.ShopInfo.RequiredCollectiblesMap;
                // A fresh local list, not the tempItemsList field.
                BetterList<Item> tempItemsList = new BetterList<Item>();
                foreach (KeyValuePair<int, int> entry in requirements)
                {
                    // WORKAROUND - copy is important (we manually process inventory, don't want the list to be updated)
                    List<Item> itemCopies = Inventory.GetItemsByID(entry.Key);
                    if(itemCopies != null)
                        itemCopies = new List<Item>(itemCopies);

                    if (itemCopies == null || itemCopies.Count == 0)
                    {
                        Debug.LogError("Failed to purchase item " + item + " - global logic failure!");
                        bError = true;
                        return null;
                    }

                    // Research recipes only need the ingredients to be present; they are not
                    // taken.
                    if (recipe == null || recipe.InteractionType != RecipeData.InteractionTypes.RESEARCH)
                    {
                        int requiredAmount = entry.Value;

                        // requiredAmount is lowered by what TakePlayerItems removed; anything left
                        // means the inventory held less than
                        // DoesPlayerHaveEnoughCollectiblesForPurchase reported.
                        TakePlayerItems(entry.Key, recipe != null ? recipe.InteractionType : RecipeData.InteractionTypes.DEFAULT, ref tempItemsList, ref requiredAmount, removedItemsStorage);
                        
                        if (requiredAmount > 0)
                        {
                            Debug.LogError("Failed to purchase item " + item + " - global logic failure - collectible items desynchronization!");
                            bError = true;
                            return null;
                        }
                    }
                }
            }

            // WORKAROUND FOR SPECIAL ITEM TREATMENT
            if (item.Type == Item.Types.SPECIAL)
            {
                // Special items are applied immediately on every pass and never reach the
                // inventory; the flag later skips auto-equip and task notification.
                bItemIsSpecial = true;
                AddSpecialItem(item, false);
                itemToBuy = item;
                continue;
            }

            if (recipe != null && recipe.BaseCraftTime > 0.0f)
            {
                BetterList<CraftedItemData> craftDatasList = null;
                // One list per recipe ID, created on first use; each entry is one queued batch.
                if (!CraftedItemsMap.TryGetValue(recipe.ID, out craftDatasList))
                {
                    craftDatasList = new BetterList<CraftedItemData>();
                    CraftedItemsMap.Add(recipe.ID, craftDatasList);
                }

                float craftTimeMultiplier = 1.0f;
                int activationValue = 0;
                // ACTIVATION yields an item with one activation. RECHARGE reads the first removed
                // ingredient: for an artifact, battery or resurrection item with ActivationsCount
                // 2 the result gets 3 activations and the multiplier stored in the craft data
                // becomes 2.
                if (recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION)
                {
                    activationValue = 1;
                }
                else if (recipe.InteractionType == RecipeData.InteractionTypes.RECHARGE)
                {
                    if (removedItemsStorage != null && removedItemsStorage.ItemsCount > 0)
                    {
                        Item removedItem = removedItemsStorage[0];
                        if (removedItem.Type == Item.Types.ARTIFACT || removedItem.Type == Item.Types.BATTERY || removedItem.Type == Item.Types.RESURRECTION)
                        {
                            activationValue = removedItem.ActivationsCount + 1;
                            craftTimeMultiplier *= (float)removedItem.ActivationsCount;
                        }
                    }
                }

                // The start time is Time.time; quantity, multiplier and removed ingredients travel
                // with the entry.
                CraftedItemData craftData = new CraftedItemData(recipe.ID, recipe.ResultingItemID, quantity, activationValue, Time.time, craftTimeMultiplier, removedItemsStorage);
                craftDatasList.Add(craftData);

                float distance = 0;
                // Station-bound recipes store the nearest station's position;
                // UpdateCraftedItemsProgress later searches for the nearest station from that
                // point to hand the finished craft over.
                switch (recipe.Type)
                {
                    case RecipeData.Types.CAMPFIRE: {
                            ICampfireConstruction campfire = PlayerData.GetClosestCampfire(FPSPlayer.Instance.CachedTransform.position, false, out distance);
                            if (campfire != null)
                                craftData.NearestLinkedEntityPosition = campfire.CachedTransform.position;
                            else
                                Debug.LogError("Fatal campfire crafting logic failure!");
                        }
                        break;

                    case RecipeData.Types.FIREPLACE: {
                            ICampfireConstruction fireplace = PlayerData.GetClosestFireplace(FPSPlayer.Instance.CachedTransform.position, false, out distance);
                            if (fireplace != null)
                                craftData.NearestLinkedEntityPosition = fireplace.CachedTransform.position;
                            else
                                Debug.LogError("Fatal fireplace crafting logic failure!");
                        }
                        break;

                    case RecipeData.Types.FUMATORY: {
                            Fumatory fumatory = Fumatory.GetNearest(FPSPlayer.Instance.CachedTransform.position, false, out distance);
                            if (fumatory != null)
                                craftData.NearestLinkedEntityPosition = fumatory.CachedTransform.position;
                            else
                                Debug.LogError("Fatal fumatory crafting logic failure!");
                        }
                        break;

                    case RecipeData.Types.LAB_BENCH: {
                            LabBench labBench = LabBench.GetNearest(FPSPlayer.Instance.CachedTransform.position, false, out distance);
                            if (labBench != null)
                                craftData.NearestLinkedEntityPosition = labBench.CachedTransform.position;
                            else
                                Debug.LogError("Fatal lab bench crafting logic failure!");
                        }
                        break;

                    case RecipeData.Types.POT_STILL: {
                            PotStill potStill = PotStill.GetNearest(FPSPlayer.Instance.CachedTransform.position, false, out distance);
                            if (potStill != null)
                                craftData.NearestLinkedEntityPosition = potStill.CachedTransform.position;
                            else
                                Debug.LogError("Fatal pot still crafting logic failure!");
                        }
                        break;

                    case RecipeData.Types.STOVE: {
                            Stove stove = Stove.GetNearest(FPSPlayer.Instance.CachedTransform.position, false, out distance);
                            if (stove != null)
                                craftData.NearestLinkedEntityPosition = stove.CachedTransform.position;
							else
								Debug.LogError("Fatal stove crafting logic failure!");
						}
                        break;
                }

                // Blocking crafts add one movement block, released when the craft completes or is
                // cancelled, and get their ingredient compensation at completion; non-blocking
                // crafts get it now.
                if (recipe.IsBlockingCraft)
                {
                    PlayerData.MovementBlocksCount++;
                }
                else
                {
                    CompensateCraft(recipe);
                }

                // Counts toward the limit of two running artifact activations checked by
                // CanPlayerAccessRecipe.
                if (recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION)
				{
					Item resultingItem = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
					if (resultingItem == null) // Search among artifacts
					{
						resultingItem = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
					}

					if (resultingItem != null)
					{
						if (resultingItem.Type == Item.Types.ARTIFACT)
						{
							PlayerData.ActivatedArtifactsCount++;
						}
					}
				}

                // Ends the loop: a timed recipe queues one entry whatever the quantity, and the
                // entry's Quantity decides how many units CompleteItemCraft adds.
                break;
            }

            // Account.GetNewItemServerID is passed as a method group for AddItem to call.
            Inventory.AddItem(item, out itemToBuy, false, Account.GetNewItemServerID);

            // Process the VIP item purchase

            if (item.Type == Item.Types.VIP)
            {
                // The VIP activation applies to the stored copy returned by AddItem.
                VIPItem vipItem = (VIPItem)itemToBuy;
                vipItem.Activate();
            }
        }

        // Primary check
        if (recipe == null)
            PlayerData.AddMoney(priceCurrency, -price * quantity);

        if (recipe == null && !bItemIsSpecial)
        {
            // Shop purchases are auto-equipped and reported as pickups of item.Amount units;
            // crafted results get this in CompleteItemCraft instead.
            AutoEquipItem(item);
			tasksManager.OnItemPickup(item, item.Amount, false); // WHY WE DON'T CHECK TASKS PROGRESS FOR ITEMS THAT WE GET THROUGH THE CRAFTING OR APPEAR ON MAPS?
        }

        return itemToBuy;
    }

    /// <summary>
    /// Gives the ingredient replacements of a recipe and shows them as one batch of PICKUP popups.
    /// </summary>
    public void CompensateCraft(RecipeData recipe)
    {
        UI.StartItemsAggregation();

        foreach (KeyValuePair<int, int> entry in recipe.RequiredIngredientsMap)
        {
            CompensateUsedItem(entry.Key, entry.Value, true);
        }

        UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
    }

    /// <summary>
    /// Gives the configured replacement for a used ingredient, if CraftIngredientsReplacementMap
    /// has one: usedAmount × the replacement's catalog Amount units, added one at a time, e.g. 3
    /// used and a catalog Amount of 2 give 6 units. The replacement is looked up among shop items
    /// only.
    /// </summary>
    public void CompensateUsedItem(int itemID, int usedAmount, bool bAllowAgregation)
    {
        CraftReplacementData replacement;
        if (GameSettings.S.CraftIngredientsReplacementMap.TryGetValue(itemID, out replacement))
        {
            Item itemToGive = ShopsManager.S.GetAnyShopItem(replacement.ItemID);
            if (itemToGive != null)
            {
                int replacedAmount = usedAmount * itemToGive.Amount;
                for (int i = 0; i < replacedAmount; i++)
                {
                    Item itemCopy = itemToGive.Clone();
                    itemCopy.Amount = 1;
                    Inventory.AddItem(itemCopy, true);
                }
                // With aggregation the popup joins the current batch; otherwise it is shown at
                // once.
                if (bAllowAgregation)
                {
                    UI.RegisterAggregatedItem(replacement.ItemID, replacedAmount);
                }
                else
                {
                    UI.ShowPickedItemPopupMessage(replacement.ItemID, replacedAmount);
                }
            }
        }
    }

    /// <summary>
    /// Delivers a finished craft: adds craftData.Quantity units of the result to the inventory, or
    /// to alternativeStorage when a station collects it, then updates counters, statistics,
    /// analytics, popups and viewed marks. Virtual books are never stored; they grant skill points
    /// and open the information window. With alternativeStorage set, auto-equip, task pickup,
    /// popups and CompleteSomething are skipped.
    /// </summary>
    public void CompleteItemCraft(CraftedItemData craftData, ItemsStorage alternativeStorage = null)
    {
        ItemsStorage storage = alternativeStorage != null ? alternativeStorage : Inventory;
        Item itemCopy = null;
        Item itemDescription = ShopsManager.S.GetAnyShopItem(craftData.ItemID);
        if (itemDescription == null)
        {
            itemDescription = ArtifactsDescriptions.S.GetItemByID(craftData.ItemID);
        }

        bool bIsVirtualBook = false;

        if (itemDescription.Type == Item.Types.BOOK)
        {
            BookItem bookItem = (BookItem)itemDescription;

            bIsVirtualBook = bookItem.IsVirtual;

            if (bIsVirtualBook && bookItem.SkillPoints > 0)
            {
                PlayerData.AddSkillPoints(bookItem.SkillPoints, CommonNetwork.CurrencyChangeReason.QuestComplete);
            }
        }

        // Recipe lookup by the ID recorded when the craft was queued.
        RecipeData recipe = RecipesManager.S[craftData.RecipeID];

        // Add actual items to the inventory - only for real items
        if (!bIsVirtualBook)
        {
            if (recipe != null)
            {
                // Activation and recharge results are cloned so the catalog entry stays unchanged,
                // marked as no longer needing activation and given the activation count stored in
                // the craft data: 1 for ACTIVATION, previous count + 1 for RECHARGE.
                if (recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION || recipe.InteractionType == RecipeData.InteractionTypes.RECHARGE)
                {
                    if (itemDescription.Type == Item.Types.ARTIFACT && recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION)
                    {
                        // Undoes the increment BuyItem made when this activation was queued.
                        PlayerData.ActivatedArtifactsCount--;
                    }

                    itemDescription = itemDescription.Clone();
                    itemDescription.RequiresActivation = false;
                    itemDescription.ActivationsCount = craftData.Activation;
                }
            }

            // A craft mastery factor above 1 makes results last longer: with factor 1.4, expiring
            // items get 1 + 0.4 × 0.5 = 1.2 times their expiration delay and duration, weapons
            // lose durability per attack at 1/1.4 of the rate, and armor per damage taken
            // likewise.
            if (GameClient.player.PlayerData.Boosts.CraftMasteryFactor > 1.0f)
            {
                itemDescription = itemDescription.Clone();

                if (itemDescription.Expires)
                {
                    float factorMultiplier = 1.0f + (GameClient.player.PlayerData.Boosts.CraftMasteryFactor - 1.0f) * 0.5f;
                    itemDescription.ExpirationDelay *= factorMultiplier;
                    itemDescription.ExpirationDuration *= factorMultiplier;
                }

                if (itemDescription.Type == Item.Types.WEAPON)
                {
                    WeaponItem description = (WeaponItem)itemDescription;
                    description.DurabilityPerAttack /= GameClient.player.PlayerData.Boosts.CraftMasteryFactor;
                }
                else if (itemDescription.Type == Item.Types.ARMOR)
                {
                    ArmorItem description = (ArmorItem)itemDescription;
                    description.DurabilityPerTakenDamage /= GameClient.player.PlayerData.Boosts.CraftMasteryFactor;
                }
            }

            // itemCopy ends as the copy returned by the last AddItem, which is then used for VIP
            // activation, equipping and task reporting.
            for (int i = 0; i < craftData.Quantity; i++)
            {
                storage.AddItem(itemDescription, out itemCopy, false, Account.GetNewItemServerID);
            }
        }

        if (itemDescription.Type == Item.Types.VIP)
        {
            VIPItem vipItem = (VIPItem)itemCopy;
            vipItem.Activate();
        }

        if (!bIsVirtualBook && alternativeStorage == null)
        {
            AutoEquipItem(itemCopy);
            tasksManager.OnItemPickup(itemCopy, craftData.Quantity, false);
        }

        // Blocking crafts receive their compensation here because BuyItem did not give it.
        if (recipe.IsBlockingCraft)
        {
            CompensateCraft(recipe);
        }

        // WORKAROUND - Construction items are just created here - not moved to the inventory - only after the placement is confirmed - NO STATS REGISTRATION
        if (recipe != null && recipe.Type == RecipeData.Types.CONSTRUCTION)
            return;

        // Construction recipes have returned above, so from here on only other crafts count:
        // statistics, analytics, movement release, popups, the completion event and viewed marks.
        if (!bIsVirtualBook)
        {
            PlayerStatistics.CraftedItemsPerDay++;
            PlayerStatistics.CurrentPlaythroughCraftedItems++;
            PlayerStatistics.TotalCraftedItems++;
        }

        // ANALYTICS OUR OWN
        if (GlobalPlayerData.S.IsStoryMode())
        {
            // Event names exist for STORY, STORY2 and TUTORIAL; the recipe is identified through
            // RecipeIdentifiers.
            string eventName = string.Empty;
            switch (GlobalPlayerData.S.CurrentGameMode)
            {
                case CommonNetwork.GameModes.STORY: eventName = "Story item craft"; break;
                case CommonNetwork.GameModes.STORY2: eventName = "Story2 item craft"; break;
                case CommonNetwork.GameModes.TUTORIAL: eventName = "Tutorial item craft"; break;
            }
            string recipeIdentifier = RecipeIdentifiers.S.GetValue(craftData.RecipeID);
            AppsFlyer.TrackEvent(eventName, recipeIdentifier);

            AppMetrica.TempMap.Clear();
            AppMetrica.TempMap.Add("ID", recipeIdentifier);
            AppMetrica.Instance.ReportEvent(eventName, AppMetrica.TempMap);
        }

        // Releases the movement block BuyItem added for a blocking craft.
        if (recipe != null && recipe.IsBlockingCraft)
        {
            PlayerData.MovementBlocksCount--;
        }

        if (alternativeStorage == null)
        {
            // Only player-facing completions show UI: virtual books open their information window,
            // other results with a non-empty Title show a popup flying to the inventory.
            if (bIsVirtualBook)
            {
                UI.ShowItemInformationWindow(itemDescription);
            }
            else if (itemDescription.Title.Length > 0)
            {
                HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, itemDescription.Title, 1.0f, UIColors.Instance.ItemPickupMessageColor, "Items", itemDescription.IconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
            }
        }

        if (OnItemCraftCompleted != null)
        {
            OnItemCraftCompleted(itemDescription);
        }

        if (alternativeStorage == null)
        {
            // Counted for completion tracking only when the craft went to the player, not to a
            // station's storage.
            PlayerData.CompleteSomething(CompletionType.Craft);
        }

        // Marks the recipe and each ingredient ID as viewed.
        if (recipe != null)
        {
            PlayerData.MarkRecipeAsViewed(recipe.ID);
            foreach (KeyValuePair<int, int> entry in recipe.RequiredIngredientsMap)
                PlayerData.MarkItemAsViewed(entry.Key);
        }
    }

    /// <summary>
    /// Cancels every queued batch of a recipe at once. Each taken ingredient unit comes back with
    /// IngredientsRecoveryProbability percent chance, lost units are listed in one popup per item
    /// ID, the queue is dropped, and the movement blocks and artifact activations held by its
    /// batches are released. Does nothing when nothing is queued.
    /// </summary>
    public void CancelItemCraft(int recipeID) {
        BetterList<CraftedItemData> craftDatasList = null;
        if(CraftedItemsMap.TryGetValue(recipeID, out craftDatasList)) {
            tempRemovedItemsMap.Clear();

            RecipeData recipe = RecipesManager.S[recipeID];
			// 100 or more always returns a unit; e.g. 40 gives a chance of 0.4 per unit, so three
			// units of one ingredient come back as 0, 1, 2 or 3.
			float compensationProbability = recipe.IngredientsRecoveryProbability >= 100 ? 1.0f : recipe.IngredientsRecoveryProbability / 100.0f;
			for (int i = 0; i < craftDatasList.size; i++) {
				CraftedItemData craftData = craftDatasList.buffer[i];
				// Only timed recipes have a removed-items storage; a batch without one returns
				// nothing.
				if (craftData.RemovedItemsStorage != null) {
					for (int j = 0; j < craftData.RemovedItemsStorage.ItemsCount; j++) {
						Item item = craftData.RemovedItemsStorage[j];
						for (int k = 0; k < item.Amount; k++) {
							if (compensationProbability == 1.0f || UnityEngine.Random.value <= compensationProbability) {
								Item itemClone = item.Clone();
								itemClone.Amount = 1;
								Inventory.AddItem(itemClone, true);
							}
							else {
								if (tempRemovedItemsMap.ContainsKey(item.ID)) {
									tempRemovedItemsMap[item.ID]++;
								}
								else {
									tempRemovedItemsMap.Add(item.ID, 1);
								}
							}
						}
					}
				}
			}

            // Lost items are looked up in shops, then artifacts, only to name them in the popup.
            if(tempRemovedItemsMap.Count > 0) {
                foreach (KeyValuePair<int, int> pair in tempRemovedItemsMap) {
					Item itemDescription = ShopsManager.S.GetAnyShopItem(pair.Key);
					if (itemDescription == null) {
						itemDescription = ArtifactsDescriptions.S.GetItemByID(pair.Key);
					}

					if (itemDescription != null) {
						HUD.Instance.ShowPopupMessage(string.Format(Locale.Instance.Get("UI/LostItem"), itemDescription.Title + " x " + pair.Value), 2.0f, UIColors.Instance.ExpiredItemMessageColor);
					}
				}

                tempRemovedItemsMap.Clear();
            }

            CraftedItemsMap.Remove(recipeID);

            // Cancelling releases one movement block for each queued batch of a blocking recipe.
            if (recipe.IsBlockingCraft)
                PlayerData.MovementBlocksCount -= craftDatasList.size;

            // Each queued artifact activation batch no longer counts toward the activation limit.
            if (recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION)
            {
                Item resultingItem = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
                if (resultingItem == null)
                    resultingItem = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);

                if (resultingItem != null && resultingItem.Type == Item.Types.ARTIFACT)
                    PlayerData.ActivatedArtifactsCount -= craftDatasList.size;
            }
        }
    }

	// NOTE: IF removedItemsStorage == null ONLY INVENTORY ITEMS ARE TAKEN INTO ACCOUNT
    public void TakePlayerItems(int itemID, RecipeData.InteractionTypes interactionType, ref BetterList<Item> tempItemsList, ref int requiredAmount, ItemsStorage removedItemsStorage = null) {
        List<Item> itemCopies = Inventory.GetItemsByID(itemID);
        if(itemCopies == null || itemCopies.Count == 0) {
            return;
        }

        tempItemsList.Clear();

        for (int i = 0; i < itemCopies.Count; i++) {
            tempItemsList.Add(itemCopies[i]);
        }
        
        // CraftIngredientsComparator sets the consumption order.
        tempItemsList.Sort(CraftIngredientsComparator);

        int slotIDForInsertion = -1;
        for (int i = 0; i < tempItemsList.size; i++) {
            Item itemCopy = tempItemsList.buffer[i];

            // ACTIVATION only takes copies that require activation and have 0 activations;
            // RECHARGE only copies that require activation and have at least one.
            if (interactionType == RecipeData.InteractionTypes.ACTIVATION && (!itemCopy.RequiresActivation || itemCopy.ActivationsCount != 0) || 
                interactionType == RecipeData.InteractionTypes.RECHARGE && (!itemCopy.RequiresActivation || itemCopy.ActivationsCount == 0))
            {
                continue;
            }

            // E.g. requiredAmount 5 from stacks of 3 and 4 takes 3, then 2, leaving the second
            // stack at 2.
            int amount = Mathf.Min(itemCopy.Amount, requiredAmount);
            if (removedItemsStorage != null)
            {
                // A clone with the taken amount goes to removedItemsStorage so a cancelled craft
                // can return it.
                Item itemToAdd = itemCopy.Clone();
                itemToAdd.Amount = amount;
                removedItemsStorage.AddItem(itemToAdd, true);
            }

            // When a belt stack is used up, its slot is remembered and cleared; after the loop the
            // first remaining copy with the same ID is inserted there, so the belt keeps the item
            // while copies remain.
            if (itemCopy.EquipmentType == Item.EquipmentTypes.BELT_ITEM && itemCopy.Amount - amount == 0 && itemCopy.SlotID > 0)
            {
                slotIDForInsertion = itemCopy.SlotID;
                InventorySlots.RemoveItem(itemCopy);
            }

            itemCopy.Amount = itemCopy.Amount - amount;
            requiredAmount = requiredAmount - amount;
            if (requiredAmount <= 0) break;
        }

        if (interactionType == RecipeData.InteractionTypes.ACTIVATION || interactionType == RecipeData.InteractionTypes.RECHARGE)
        {
            // For these two interaction types the remainder is forced to zero, so the caller's
            // remainder check does not fail for them.
            requiredAmount = 0;
        }

        if (slotIDForInsertion >= 0)
        {
            // HACK FOR REMOVED BELT ITEMS - force creation method is OK to use for consumables
            itemCopies = Inventory.GetItemsByID(itemID);
            if (itemCopies != null && itemCopies.Count > 0)
            {
                Item itemToprocess = itemCopies[0];
                InventorySlots.InsertItem(itemToprocess, slotIDForInsertion, true);
            }
        }
    }

	/// <summary>
	/// Consumption order: when both items expire, earlier ExpirationTime first; otherwise, or with
	/// equal times, unequipped copies (SlotID 0) before slotted ones; everything else compares
	/// equal.
	/// </summary>
	private static int CraftIngredientsComparator(Item item, Item anotherItem)
	{
		bool bBothExpirableItems = item.Expires && anotherItem.Expires;
		if (bBothExpirableItems && item.ExpirationTime < anotherItem.ExpirationTime)
		{
			return -1;
		}
		else if (bBothExpirableItems && item.ExpirationTime > anotherItem.ExpirationTime)
		{
			return 1;
		}

        if (item.SlotID == 0 && anotherItem.SlotID > 0)
        {
            return -1;
        }
        else if(item.SlotID > 0 && anotherItem.SlotID == 0)
        {
            return 1;
        }

		return 0;
	}

    /// <summary>
    /// Same shape as CraftIngredientsComparator with the expiration order reversed: copies that
    /// expire latest move to the warehouse first, unequipped copies before slotted ones.
    /// </summary>
    public static int ItemsMovedToWarehouseComparator(Item item, Item anotherItem)
    {
        bool bBothExpirableItems = item.Expires && anotherItem.Expires;
        if (bBothExpirableItems && item.ExpirationTime < anotherItem.ExpirationTime)
        {
            return 1;
        }
        else if (bBothExpirableItems && item.ExpirationTime > anotherItem.ExpirationTime)
        {
            return -1;
        }

        if (item.SlotID == 0 && anotherItem.SlotID > 0)
        {
            return -1;
        }
        else if (item.SlotID > 0 && anotherItem.SlotID == 0)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Withdrawal order: earliest expiration first when both expire; slots are not considered.
    /// </summary>
    public static int ItemsWithdrawnFromWarehouseComparator(Item item, Item anotherItem)
    {
        bool bBothExpirableItems = item.Expires && anotherItem.Expires;
        if (bBothExpirableItems && item.ExpirationTime < anotherItem.ExpirationTime)
        {
            return -1;
        }
        else if (bBothExpirableItems && item.ExpirationTime > anotherItem.ExpirationTime)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Advances all timed crafts and building placeholders to the current Time.time. Each queued
    /// entry whose start plus actual craft time has passed leaves the queue and goes to the station
    /// nearest its recorded position, or to CompleteItemCraft for recipes without a station;
    /// emptied recipe IDs are removed afterwards. Then each running, unpaused placeholder whose
    /// time has passed is built.
    /// </summary>
    public void UpdateCraftedItemsProgress() {
		tempIDsList.Clear();

		float distance = 0;

		RecipesManager recS = RecipesManager.S;
        foreach (KeyValuePair<int, BetterList<CraftedItemData>> pair in CraftedItemsMap) {
			RecipeData recipe = recS[pair.Key];

            for(int i = 0; i < pair.Value.size; i++) {
                CraftedItemData craftData = pair.Value.buffer[i];
                // E.g. an entry started at 100 with an actual craft time of 60 finishes on the
                // first call at or after 160.
                float time = craftData.CraftStartTime + recipe.GetActualCraftTime(craftData.CraftSpeeMultiplier);
                if(Time.time >= time) {
                    // NOTE: THIS CALL CAN CHANGE THE ITEMS COUNT, BUT WE ALREADY HAVE ITS CLONE FOR THE CURRENT ID
                    pair.Value.RemoveAt(i); i--;

                    switch(recipe.Type) {
                        case RecipeData.Types.CAMPFIRE: {
                                ICampfireConstruction campfire = PlayerData.GetClosestCampfire(craftData.NearestLinkedEntityPosition, false, out distance);
                                if(campfire != null)
                                    campfire.AddCraftData(craftData);
                                else
                                    Debug.LogError("Fatal campfire crafting logic failure!");
                            }
                            break;

                        case RecipeData.Types.FIREPLACE: {
                                ICampfireConstruction fireplace = PlayerData.GetClosestFireplace(craftData.NearestLinkedEntityPosition, false, out distance);
                                if (fireplace != null)
                                    fireplace.AddCraftData(craftData);
                                else
                                    Debug.LogError("Fatal fireplace crafting logic failure!");
                            }
                            break;

                        case RecipeData.Types.FUMATORY: {
                                Fumatory fumatory = Fumatory.GetNearest(craftData.NearestLinkedEntityPosition, false, out distance);
                                if (fumatory != null)
                                    fumatory.AddCraftData(craftData);
                                else
                                    Debug.LogError("Fatal fumatory crafting logic failure!");
							}
							break;

                        case RecipeData.Types.LAB_BENCH: {
                                LabBench labBench = LabBench.GetNearest(craftData.NearestLinkedEntityPosition, false, out distance);
                                if (labBench != null)
                                    labBench.AddCraftData(craftData);
                                else
                                    Debug.LogError("Fatal lab bench crafting logic failure!");
							}
							break;

                        case RecipeData.Types.POT_STILL: {
                                PotStill potStill = PotStill.GetNearest(craftData.NearestLinkedEntityPosition, false, out distance);
                                if (potStill != null)
                                    potStill.AddCraftData(craftData);
                                else
                                    Debug.LogError("Fatal pot still crafting logic failure!");
                            }
                            break;

                        case RecipeData.Types.STOVE: {
                                Stove stove = Stove.GetNearest(craftData.NearestLinkedEntityPosition, false, out distance);
                                if (stove != null)
                                    stove.AddCraftData(craftData);
                                else
                                    Debug.LogError("Fatal fumatory crafting logic failure!");
                            }
                            break;

                        // Recipes without a station deliver straight to the inventory.
                        default: CompleteItemCraft(craftData); break;
                    }

                    // IDs are only collected here; removing them inside the foreach would modify
                    // the dictionary being enumerated, which throws.
                    if(pair.Value.size == 0) {
                        tempIDsList.Add(pair.Key);
                    }
                }
            }
        }

        for(int i = 0; i < tempIDsList.size; i++) {
            int id = tempIDsList.buffer[i];
            CraftedItemsMap.Remove(id);
        }

        for(int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++) {
            ConstructionPlaceholderTrigger pt = ConstructionPlaceholderTrigger.AllPlaceholders[i];
            ConstructionPlaceholder placeholder = pt.Placeholder;

            // Idle or paused placeholders are skipped; elapsed time is measured from the
            // placeholder's own CraftStartTime at multiplier 1.
            if(!placeholder.IsConstructionInProgress() || placeholder.IsCraftPaused) continue;
            
            RecipeData recipe = recS[placeholder.RecipeID];

            float time = placeholder.CraftStartTime + recipe.GetActualCraftTime(1.0f);
            if(Time.time >= time) {
                Item item = ShopsManager.S.GetAnyShopItem(placeholder.ItemID);
                // On failure the placeholder stays in place and is tried again on the next call.
                if (BuildConstruction(pt, item, recipe.ID)) {
                    // Releases the movement block added in StartBuildingConstruction.
                    PlayerData.MovementBlocksCount--;
                    UnityEngine.Object.Destroy(pt.CachedGameObject);

					PlayerData.MarkRecipeAsViewed(recipe.ID);
					foreach (KeyValuePair<int, int> entry in recipe.RequiredIngredientsMap) // WHY WE TOTALLY IGNORE ALTERNATIVES FOR CONSTRUCTIONS?
						PlayerData.MarkItemAsViewed(entry.Key);
				}
            }
        }
    }

    /// <summary>
    /// Repairs an item for its RepairPrice in the item's own currency; false with no change when it
    /// cannot be paid.
    /// </summary>
    public bool RepairItem(Item item) {
        Item.CurrencyTypes priceCurrency = Item.CurrencyTypes.Ingame;
        long price = GetOperationPrice(ServiceOperations.REPAIR_ITEM, item, out priceCurrency);

        // SECONDARY CHECK
        if (!PlayerData.CanAffordPrice(priceCurrency, price)) {
            Debug.LogError("Secondary check has failed - not enough money for item repair!");
            return false;
        }

        item.Repair();
        PlayerData.AddMoney(priceCurrency, -price);

        return true;
    }

    /// <summary>
    /// Sells up to the held amount, e.g. asking for 10 of a stack of 4 sells 4, for SalePrice ×
    /// quantity in in-game currency. Selling a whole equipped stack unequips it first. Always
    /// returns true.
    /// </summary>
    public bool SellItem(Item item, int quantity) {
        if (quantity > item.Amount)
            quantity = item.Amount;
        Item.CurrencyTypes priceCurrency = Item.CurrencyTypes.Ingame;
        long price = GetOperationPrice(ServiceOperations.SELL_ITEM, item, out priceCurrency);

        if (item.SlotID > 0 && quantity == item.Amount)
        {
            GameClient.player.InventorySlots.RemoveItem(item);
        }

        item.Amount -= quantity;
        PlayerData.AddMoney(priceCurrency, price * quantity);

        return true;
    }

	/// <summary>
	/// Drops quantity units, capped at the stack. A whole equipped stack is unequipped, and a
	/// backpack is replaced by the default backpack if the inventory holds one. Outside refunds,
	/// items with a skill point cost pay back: expiring artifacts that require activation give 1
	/// crystal, others their CostInSkillPoints. Tasks always hear of the change; only non-refunds
	/// count as thrown away. Always returns true.
	/// </summary>
	public bool ThrowItemAway(Item item, int quantity, bool bRefund = false)
	{
		if (quantity > item.Amount)
			quantity = item.Amount;

		if (item.SlotID > 0 && quantity == item.Amount)
		{
			int itemSlotID = item.SlotID;
			GameClient.player.InventorySlots.RemoveItem(item);

			// BACKPACK HACK
			if (item.EquipmentType == Item.EquipmentTypes.BACKPACK)
			{
				// DefaultBackpackID is set by givePlayerDefaultItems when the starting items
				// include a backpack.
				List<Item> itemCopies = Inventory.GetItemsByID(GameClient.player.PlayerData.DefaultBackpackID);
				if (itemCopies != null && itemCopies.Count > 0)
				{
                    Item defaultBackpack = itemCopies[0];
					if (defaultBackpack != null)
						GameClient.player.InventorySlots.InsertItem(defaultBackpack, itemSlotID, true);
				}
			}
		}

		if (!bRefund)
		{
			int skillPointsItemValue = item.CostInSkillPoints;
			if (skillPointsItemValue > 0)
			{
				if (item.Type == Item.Types.ARTIFACT && item.Expires && item.RequiresActivation)
				{
					PlayerData.AddCrystals(1, CommonNetwork.CurrencyChangeReason.QuestComplete);
				}
				else
				{
					PlayerData.AddSkillPoints(skillPointsItemValue, CommonNetwork.CurrencyChangeReason.QuestComplete);
				}
			}
		}

		item.Amount -= quantity;
		
        if(!bRefund)
		    PlayerStatistics.TotalThrownAwayItems += quantity;

		tasksManager.OnItemPickup(item, -quantity, false);

		return true;
	}

    /// <summary>
    /// Spawns a placeholder from the Resources prefab item.PrefabName + "Placeholder" in front of
    /// the player, attaches placeholder data through the overload below and sets up its physics.
    /// Construction blocks are placed directly, made triggers and snapped to a quarter turn facing
    /// the player; other items are positioned by adjustPlaceholderSpawnPosition and get a temporary
    /// rigidbody. Returns false when the prefab cannot be loaded or the overload fails.
    /// </summary>
    public bool BuildConstructionPlaceholder(Item item, RecipeData recipe, bool bPlacedManually) {
        GameObject placeholderPrefab = Resources.Load<GameObject>(item.PrefabName + "Placeholder");
        if(placeholderPrefab == null) {
            Debug.LogError("Can't spawn placeholder - prefab " + item.PrefabName + "Placeholder can't be loaded!");
            return false;
        }

        // Turrets and construction blocks are never tilted to the ground; other items are, except
        // when placed manually in manual placement mode without ground alignment allowed.
        bool bAlignToGround = item.Type != Item.Types.TURRET && item.Type != Item.Types.CONSTRUCTION_BLOCK
                               && (!bPlacedManually || !ConstructionPlaceholderTrigger.UseManualPlaceholderPlacementMode || ConstructionPlaceholderTrigger.AllowManualPlaceholderPlacementModeAlignToGround);

        GameObject placeholderGO = (GameObject)UnityEngine.Object.Instantiate(placeholderPrefab);
        Transform t = placeholderGO.transform;
        t.parent = G.S.GetObjectParent(placeholderGO);

        // The start point lies PlayerSirenSpawnDistance ahead of the player along its forward
        // direction.
        Vector3 spawnPos = FPSPlayer.Instance.CachedTransform.position + FPSPlayer.Instance.CachedTransform.forward * GameSettings.S.PlayerSirenSpawnDistance;
        
        if (item.Type == Item.Types.CONSTRUCTION_BLOCK)
        {
            // For blocks, the point is lowered by half the player's collision height and used as
            // is.
            spawnPos.y -= FPSPlayer.Instance.Collision.height * 0.5f;
            t.position = spawnPos;
        }
        else
        {
            // adjustPlaceholderSpawnPosition sets the transform's position, and its tilt when
            // bAlignToGround is set, on its own.
            Vector3 resultPosition = adjustPlaceholderSpawnPosition(t, t.collider, spawnPos, bAlignToGround);
            resultPosition.y += 10.0f; // DEBUG/HACK TO AVOID COLLIDING WITH THE LAND
        }

		bool bRes = BuildConstructionPlaceholder(item, recipe, placeholderGO, bPlacedManually);
		if (!bRes)
		{
			return false;
		}

        if (item.Type == Item.Types.CONSTRUCTION_BLOCK)
        {
            // The yaw is snapped to the nearest multiple of 90 after facing the player, keeping
            // pitch and roll: 130° gives round(1.44) × 90 = 90°, 136° gives round(1.51) × 90 =
            // 180°.
            Vector3 curRotation = t.rotation.eulerAngles;
            t.LookAt(FPSPlayer.Instance.CachedTransform.position);
            float yRotation = t.rotation.eulerAngles.y;
            if (yRotation < 0)
                yRotation += 360;
            yRotation = 90 * Mathf.Round(yRotation / 90);
            t.rotation = Quaternion.Euler(curRotation.x, yRotation, curRotation.z);
        }

        // Non-block placeholders stay on layer 29; blocks are moved to layer 31 below, the layer
        // adjustPlaceholderSpawnPosition treats as an occupied spot.
        placeholderGO.layer = 29;

        ConstructionPlaceholderTrigger placeholderTrigger = placeholderGO.GetComponent<ConstructionPlaceholderTrigger>();
		BoxCollider capsule = placeholderGO.GetComponent<BoxCollider>();
		if (capsule != null)
		{
			// Blocks get a trigger collider so they do not collide physically; other placeholders
			// keep a solid one.
			capsule.isTrigger = item.Type == Item.Types.CONSTRUCTION_BLOCK;
		}

        if (item.Type == Item.Types.CONSTRUCTION_BLOCK)
        {
            placeholderGO.layer = 31;
        }
        else
        {
            // The temporary rigidbody can only move along the vertical axis and cannot rotate;
            // continuous dynamic detection keeps it from passing through thin colliders while it
            // moves. TempRigidbodyRemovalTime is stamped one second ahead.
            placeholderTrigger.TempRigidBody = placeholderTrigger.CachedGameObject.AddComponent<Rigidbody>();
            placeholderTrigger.TempRigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

            placeholderTrigger.TempRigidBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ |
                                                           RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ |
                                                           RigidbodyConstraints.FreezeRotationY;
            placeholderTrigger.TempRigidBody.drag = 1.0f;
            placeholderTrigger.TempRigidBody.angularDrag = 100.0f;
            placeholderTrigger.TempRigidBody.freezeRotation = true;

            placeholderTrigger.TempRigidbodyRemovalTime = Time.time + 1.0f;
        }

        return true;
    }

    /// <summary>
    /// Creates the ConstructionPlaceholder data for an instantiated placeholder object, links it to
    /// the object's ConstructionPlaceholderTrigger and records the prefab name used. Returns false
    /// only when no FPSPlayer instance exists.
    /// </summary>
    public bool BuildConstructionPlaceholder(Item item, RecipeData recipe, GameObject go, bool bPlacedManually)
    {
        if (FPSPlayer.Instance == null)
        {
            return false;
        }

        // SPAWN PLACEHOLDER (AND ALIGN IT TO THE GROUND)
        ConstructionPlaceholder placeholder = new ConstructionPlaceholder();

        // E.g. with 5 placeholders in the list the new one gets 100005.
        placeholder.ServerID = ConstructionPlaceholdersInitialServerID + ConstructionPlaceholderTrigger.AllPlaceholders.Count;
        placeholder.WeightLimit = int.MaxValue;
        placeholder.RecipeID = recipe.ID;

        ConstructionPlaceholderTrigger placeholderTrigger = go.GetComponent<ConstructionPlaceholderTrigger>();
        placeholderTrigger.Placeholder = placeholder;
        placeholderTrigger.PrefabName = item.PrefabName + "Placeholder";

		return true;
	}

    /// <summary>
    /// Spawns an upgrade placeholder at a given position and local rotation, on layer 31 with a
    /// trigger collider, and flags it to build automatically with recipeID. Fails with a logged
    /// reason when the recipe, its shop result item or the placeholder prefab is missing.
    /// </summary>
    public bool BuildConstructionUpgradePlaceholder(int recipeID, Vector3 pos, Vector3 localRotation)
    {
        RecipeData recipe = RecipesManager.S[recipeID];
        if(recipe == null)
        {
            Debug.LogError("Can't spawn placeholder - invalid recipe identifier " + recipeID + "!");
            return false;
        }

        Item resultingItem = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
        if(resultingItem == null)
        {
            Debug.LogError("Can't spawn placeholder - invalid recipe resulting item identifier " + recipe.ResultingItemID + "!");
            return false;
        }

        GameObject placeholderPrefab = Resources.Load<GameObject>(resultingItem.PrefabName + "Placeholder");
        if (placeholderPrefab == null)
        {
            Debug.LogError("Can't spawn placeholder - prefab " + resultingItem.PrefabName + "Placeholder can't be loaded!");
            return false;
        }

        GameObject placeholderGO = (GameObject)UnityEngine.Object.Instantiate(placeholderPrefab);
        placeholderGO.layer = 31;

        Transform t = placeholderGO.transform;
        t.parent = G.S.GetObjectParent(placeholderGO);
        t.position = pos;
        t.localRotation = Quaternion.Euler(localRotation);

        BoxCollider capsule = placeholderGO.GetComponent<BoxCollider>();
        if (capsule != null)
        {
            capsule.isTrigger = true;
        }

        ConstructionPlaceholderTrigger placeholderTrigger = placeholderGO.GetComponent<ConstructionPlaceholderTrigger>();
        placeholderTrigger.ManualPlaceholderRecipeID = recipeID;
        placeholderTrigger.BuildAutomatically = true;

        return true;
    }

    /// <summary>
    /// Searches near initialPos for a placeholder spot, for up to 900 passes. Each pass snaps the
    /// point to a walkable position (the A* graph when active, otherwise the Unity NavMesh within
    /// 10 units), raises it and casts down: a hit on layer 4 or a building moves it one unit in a
    /// random direction and retries, while an overlap with a layer-31 object, a building or an
    /// interactive entity shifts it and ends the search. The returned point takes the height of the
    /// ground found below.
    /// </summary>
    private Vector3 adjustPlaceholderSpawnPosition(Transform t, Collider collision, Vector3 initialPos, bool bAlignToGround)
    {
		Vector3 finalPos = initialPos;
        LayerMask mask = -536865776;
        Type iEntityType = typeof(IInteractiveEntity);

        // A random yaw between -90° and 90° sets the direction of the shifts until a retry picks a
        // new one.
        float r = UnityEngine.Random.Range(0.0f, 180.0f) - 90.0f;
        Vector3 angles = new Vector3(0, r, 0);
        Quaternion rotation = Quaternion.Euler(angles);

        RaycastHit frontHit;
        NavMeshHit navHit;
        int iterationsCounter = 0, lastCirclingTurn = 0;
        for (; iterationsCounter < 900; iterationsCounter++)
        {
            if(AstarPath.active != null)
            {
                finalPos = AstarPath.active.GetNearest(finalPos, Pathfinding.NNConstraint.Default).clampedPosition;
            }
            else if (NavMesh.SamplePosition(finalPos, out navHit, 10.0f, 1))
            {
                finalPos = navHit.position;
            }

            // Lifting the point by twice the player's collision height puts the downward ray's
            // origin above the candidate spot.
            finalPos += FPSPlayer.Instance.CachedTransform.up * FPSPlayer.Instance.Collision.height * 2.0f;

            bool bInvalidPos = true;
            if (Physics.Raycast(finalPos, -FPSPlayer.Instance.CachedTransform.up, out frontHit, Mathf.Infinity, mask.value))
            {
                // hack: otherwise trapping traps in roofs and terrain
                if (frontHit.collider.gameObject.layer == 4 || (frontHit.collider.name.ToLower().Contains("building") && iterationsCounter >= lastCirclingTurn))
                {
                    // After a turn, building hits are ignored for the next 50 passes, e.g. a turn
                    // on pass 10 ignores buildings until pass 60; layer 4 hits always turn.
                    r = UnityEngine.Random.Range(0.0f, 360.0f);
                    angles = new Vector3(0, r, 0);
                    rotation = Quaternion.Euler(angles);
                    // The step is the player's backward direction rotated by the random yaw, one
                    // unit long.
                    Vector3 offset = rotation * -FPSPlayer.Instance.CachedTransform.forward;
                    finalPos += offset;
                    lastCirclingTurn = iterationsCounter + 50;
                    continue;
                }

                // The point sits on the hit surface and the transform faces the player with yaw
                // only.
                finalPos.y = frontHit.point.y;
                t.position = finalPos;
                t.LookAt(FPSPlayer.Instance.CachedTransform.position);
                t.rotation = Quaternion.Euler(0, t.rotation.eulerAngles.y, 0);

                // The sphere covers the collider's bounds, its radius being half the bounds
                // diagonal.
                Collider[] hitColliders = Physics.OverlapSphere(collision.bounds.center, collision.bounds.extents.magnitude);
                foreach (Collider other in hitColliders)
                {
                    bool bIsBuilding = other.name.ToLower().Contains("building");
                    IInteractiveEntity entity = null;

                    if (!bIsBuilding)
                    {
                        // Layer-31 colliders are matched before the trigger filter, so trigger
                        // colliders on that layer still count.
                        if (other.gameObject.layer == 31)
                        {
                            finalPos += rotation * FPSPlayer.Instance.CachedTransform.forward;
                            bInvalidPos = false;
                            break;
                        }
                        
                        if (other.isTrigger)
                        {
                            continue;
                        }
                        
                        // An interactive entity component is looked for on the collider's object,
                        // then on its parent.
                        entity = (IInteractiveEntity)other.gameObject.GetComponent(iEntityType);
                        if (entity == null && other.transform.parent != null)
                        {
                            GameObject parentGO = other.transform.parent.gameObject;
                            entity = (IInteractiveEntity)parentGO.GetComponent(iEntityType);
                        }
                    }

                    if (bIsBuilding || entity != null)
                    {
                        // Buildings push the point three units along the current direction, other
                        // hits one unit.
                        if(bIsBuilding)
                            finalPos += rotation * FPSPlayer.Instance.CachedTransform.forward * 3.0f;
                        else
                            finalPos += rotation * FPSPlayer.Instance.CachedTransform.forward;
                        bInvalidPos = false;
                        break;
                    }
                }

                // A ray that landed on a layer-31 object also shifts the point and ends the search
                // when the overlap found nothing.
                if(bInvalidPos && frontHit.collider.gameObject.layer == 31)
                {
                    finalPos += rotation * FPSPlayer.Instance.CachedTransform.forward;
                    bInvalidPos = false;
                }
            }

            if (!bInvalidPos)
            {
                break;
            }
        }

        t.position = finalPos;
        if (bAlignToGround)
            AlignToGround(t, collision);
        // The final height comes from the first hit of a ray cast down from 10 units above against
        // this mask; with no hit the point keeps its height and an error is logged.
        LayerMask highLandLayer = 5120;
        RaycastHit[] hits = Physics.RaycastAll(finalPos + FPSPlayer.Instance.CachedTransform.up * 10.0f, -FPSPlayer.Instance.CachedTransform.up, Mathf.Infinity, highLandLayer.value);
        if(hits.Length > 0)  {
            finalPos.y = hits[0].point.y;
        } else {
            Debug.LogError("Placeholder placement error - can't find anything beneath calculated placeholder position!");
        }

        return finalPos;
    }

    /// <summary>
    /// Tilts t so its up axis follows the ground under the four bottom corners of the collider
    /// bounds. A ray is cast down from one unit above each corner, and a corner that misses copies
    /// its side neighbour's hit. With bStrict, any miss sets t upright and returns false; otherwise
    /// returns true.
    /// </summary>
    public bool AlignToGround(Transform t, Collider collision, bool bStrict = false)
    {
        G playerGO = G.S;

        playerGO.PlaceholderBackLeftPoint.rotation = t.rotation;
        playerGO.PlaceholderBackLeftPoint.position = new Vector3(collision.bounds.min.x, collision.bounds.min.y, collision.bounds.max.z);
        playerGO.PlaceholderBackRightPoint.rotation = t.rotation;
        playerGO.PlaceholderBackRightPoint.position = new Vector3(collision.bounds.max.x, collision.bounds.min.y, collision.bounds.max.z);
        playerGO.PlaceholderFrontLeftPoint.rotation = t.rotation;
        playerGO.PlaceholderFrontLeftPoint.position = collision.bounds.min;
        playerGO.PlaceholderFrontRightPoint.rotation = t.rotation;
        playerGO.PlaceholderFrontRightPoint.position = new Vector3(collision.bounds.max.x, collision.bounds.min.y, collision.bounds.min.z);

        RaycastHit hitBackLeft, hitBackRight, hitFrontLeft, hitFrontRight;
        bool successBackLeft = Physics.Raycast(playerGO.PlaceholderBackLeftPoint.position + Vector3.up, playerGO.PlaceholderBackLeftPoint.TransformDirection(Vector3.down), out hitBackLeft);
        bool successBackRight = Physics.Raycast(playerGO.PlaceholderBackRightPoint.position + Vector3.up, playerGO.PlaceholderBackRightPoint.TransformDirection(Vector3.down), out hitBackRight);
        bool successFrontLeft = Physics.Raycast(playerGO.PlaceholderFrontLeftPoint.position + Vector3.up, playerGO.PlaceholderFrontLeftPoint.TransformDirection(Vector3.down), out hitFrontLeft);
        bool successFrontRight = Physics.Raycast(playerGO.PlaceholderFrontRightPoint.position + Vector3.up, playerGO.PlaceholderFrontRightPoint.TransformDirection(Vector3.down), out hitFrontRight);
        // bStrict - fix: don't make holders "float" above the ground until proper auto-align features are implemented
        if (bStrict == true)
        {
            if (successBackLeft == false || successBackRight == false ||
                successFrontLeft == false || successFrontRight == false)
            {
                t.up = Vector3.up;
                return false;
            }
        }

		// Fallback pairs: back-left and back-right stand in for each other, front-left and
		// front-right likewise.
		if (!successBackLeft && successBackRight)
		{
			hitBackLeft = hitBackRight;
		}
		else if (!successBackRight && successBackLeft)
		{
			hitBackRight = hitBackLeft;
		}

		if (!successFrontLeft && successFrontRight)
		{
			hitFrontLeft = hitFrontRight;
		}
		else if (!successFrontRight && successFrontLeft)
		{
			hitFrontRight = hitFrontLeft;
		}

        // The sum of cross products around back-right, back-left, front-left, front-right gives
        // twice the area-weighted normal of the four hit points; subtracting Vector3.up from every
        // point cancels out of that sum. On flat ground the sum points down, so it is negated and
        // t.up becomes Vector3.up.
        t.up = -(Vector3.Cross(hitBackRight.point - Vector3.up, hitBackLeft.point - Vector3.up) +
                 Vector3.Cross(hitBackLeft.point - Vector3.up, hitFrontLeft.point - Vector3.up) +
                 Vector3.Cross(hitFrontLeft.point - Vector3.up, hitFrontRight.point - Vector3.up) +
                 Vector3.Cross(hitFrontRight.point - Vector3.up, hitBackRight.point - Vector3.up)).normalized;

        return true;
    }

    /// <summary>
    /// Starts the build timer of a placed placeholder: records the item ID and Time.time, adds one
    /// movement block that UpdateCraftedItemsProgress releases after building, makes a bonus recipe
    /// need learning again, and updates the HUD craft displays when a HUD exists.
    /// </summary>
    public void StartBuildingConstruction(ConstructionPlaceholder placeholder, Item item, RecipeData recipe) {
        placeholder.ItemID = item.ID;
        placeholder.CraftStartTime = Time.time;
        PlayerData.MovementBlocksCount++;

        // WORKAROUND - CONSTRUCTION RECIPE CAN'T BE CRAFTED ONLY ONCE
        if (recipe != null && recipe.IsBonusRecipe)
        {
            GameClient.player.PlayerData.ForgetRecipe(recipe.ID);
        }

        if (HUD.Instance != null)
        {
            HUD.Instance.StartCrafting(placeholder.Recipe, placeholder);
            HUD.Instance.ShowCraftShortcutButton(recipe, item, 0.0f, false);
            HUD.Instance.ShowUsedIngredientsMessages(recipe);
        }
    }

    /// <summary>
    /// Turns a finished placeholder into the real construction at the placeholder's position and
    /// rotation. The item passes through the inventory as its own copy with a new server ID,
    /// Construct is called on it, tasks are told it was used and the unit is taken off again.
    /// Returns false without an FPSPlayer, placeholder object, construction prefab or added copy.
    /// </summary>
    private bool BuildConstruction(ConstructionPlaceholderTrigger placeholderTrigger, Item item, int recipeID) {
        if (FPSPlayer.Instance == null) {
            return false;
        }

        GameObject placeholderGO = placeholderTrigger.CachedGameObject;
        if(placeholderGO == null) {
            Debug.LogError("Can't build construction - placeholder / game object desync!");
            return false;
        }

        GameObject constructionPrefab = Resources.Load<GameObject>(item.PrefabName);
        if (constructionPrefab == null) {
            Debug.LogError("Can't build construction - prefab " + item.PrefabName + " can't be loaded!");
            return false;
        }

        // HACK: SINCE CONSTRUCTIONS ARE BEING BUILT INSIDE TRIGGERS, WE DON'T WON'T TO STACK THEM WITH ANY EXISTING ONES
        Item itemCopy = null;
        Inventory.AddItem(item, out itemCopy, false, Account.GetNewItemServerID);
        if(itemCopy == null) {
            Debug.LogError("Can't build construction - item crafting failed!");
            return false;
        }

        GameObject constructionGO = (GameObject)UnityEngine.Object.Instantiate(constructionPrefab);
        Transform constructionT = constructionGO.transform;
        constructionT.parent = G.S.GetObjectParent(constructionGO);
        constructionT.position = placeholderGO.transform.position;
        // The rotation is rebuilt from the placeholder's Euler angles.
        constructionT.rotation = Quaternion.Euler(placeholderGO.transform.eulerAngles);

        itemCopy.Construct(constructionGO);
        
		tasksManager.OnPlayerUsedItem(itemCopy);

        itemCopy.Amount -= 1;

        // Counted per day, per playthrough and overall.
        PlayerStatistics.ConstructionsBuiltPerDay++;
        PlayerStatistics.CurrentPlaythroughConstructionsBuilt++;
        PlayerStatistics.TotalConstructionsBuilt++;

        // ANALYTICS OUR OWN
        if (GlobalPlayerData.S.IsStoryMode())
        {
            string eventName = string.Empty;
            switch (GlobalPlayerData.S.CurrentGameMode)
            {
                case CommonNetwork.GameModes.STORY: eventName = "Story Built construction"; break;
                case CommonNetwork.GameModes.STORY2: eventName = "Story2 Built construction"; break;
                case CommonNetwork.GameModes.TUTORIAL: eventName = "Tutorial Built construction"; break;
            }
            string recipeIdentifier = RecipeIdentifiers.S.GetValue(recipeID);
            AppsFlyer.TrackEvent(eventName, recipeIdentifier);

            AppMetrica.TempMap.Clear();
            AppMetrica.TempMap.Add("ID", recipeIdentifier);
            AppMetrica.Instance.ReportEvent(eventName, AppMetrica.TempMap);
        }

        return true;
    }

    /// <summary>
    /// Moves one inventory stack into a warehouse. When the whole stack fits it is unequipped and
    /// moved completely; otherwise MoveItem is asked for a partial move. The stored copy gets the
    /// warehouse expiration rate and tasks hear of -amount; the amount parameter is used for that
    /// notification only. Returns the moved copy or null.
    /// </summary>
    public Item MoveItemToWarehouse(ItemsStorage warehouse, Item inventoryItem, out ItemsStorage.AdditionStatus status, int amount = 1)
    {
        bool bMoveAllItem = true;

        // Mark the item as viewed anyway
        PlayerData.MarkItemAsViewed(inventoryItem.ID);

        if (warehouse.IsEnoughSpace(inventoryItem))
        {
            if (HUD.Instance != null)
            {
                if (inventoryItem.Type == Item.Types.ARTIFACT || inventoryItem.Type == Item.Types.BOOK)
                {
                    HUD.Instance.OnBookOrArtifactMovedToWarehouse(inventoryItem);
                }
            }

            InventorySlots.RemoveItem(inventoryItem);
        }
        else
        {
            bMoveAllItem = false;
        }

        status = ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
        // status receives MoveItem's result; the preset value is replaced.
        Item movedItem = warehouse.MoveItem(inventoryItem, Inventory, out status, bMoveAllItem);
        if (movedItem != null && movedItem.Expires)
        {
            movedItem.ChangeExpirationRate(true, warehouse.ExpirationRateMultiplicator);
        }

        if (movedItem != null)
        {
            tasksManager.OnItemPickup(movedItem, -amount, false);
        }

        return movedItem;
    }

    /// <summary>
    /// Moves amount units of an item ID into a warehouse, latest-expiring copies first. A copy that
    /// does not fit either stops everything with NOT_ENOUGH_SPACE, when not even its Weight fits,
    /// or moves as many units as the free weight allows and reports ADDED_PARTIALLY. Returns ADDED
    /// when everything moved, and also when the inventory holds no copy.
    /// </summary>
    public ItemsStorage.AdditionStatus MoveItemToWarehouse(ItemsStorage warehouse, int itemID, int amount)
    {
        ItemsStorage.AdditionStatus overallStatus = ItemsStorage.AdditionStatus.ADDED;
        List<Item> itemCopies = Inventory.GetItemsByID(itemID);
        if (itemCopies == null || itemCopies.Count == 0)
        {
            Debug.LogError("MoveItemToWarehouse() logic has failed!");
            return overallStatus;
        }

        tempItemsList.Clear();

        for (int i = 0; i < itemCopies.Count; i++)
        {
            tempItemsList.Add(itemCopies[i]);
        }
        
        tempItemsList.Sort(ItemsMovedToWarehouseComparator);

        int slotIDForInsertion = -1;
        int movedAmount = 0;
        for (int i = 0; i < tempItemsList.size; i++)
        {
            Item itemCopy = tempItemsList.buffer[i];

            // Each copy contributes at most the units still owed.
            int movedItemAmount = Mathf.Min(itemCopy.Amount, amount);

            // Mark the item as viewed anyway
            PlayerData.MarkItemAsViewed(itemCopy.ID);

            Item itemToMove = itemCopy.Clone();
            itemToMove.Amount = movedItemAmount;

            if (!warehouse.IsEnoughSpace((itemToMove)))
            {
                // E.g. 10 weight units free and a Weight of 3 move floor(10 / 3) = 3 units, after
                // which the loop stops.
                int availableWeightSpace = warehouse.WeightLimit - warehouse.CurrentWeight;
                if (itemToMove.Weight > availableWeightSpace)
                {
                    // This return leaves units already moved in the warehouse and skips the belt
                    // reinsertion and task notification below.
                    return ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
                }
                else
                {
                    movedItemAmount = Mathf.FloorToInt((float)availableWeightSpace / itemToMove.Weight);
                    itemToMove.Amount = movedItemAmount;
                    overallStatus = ItemsStorage.AdditionStatus.ADDED_PARTIALLY;
                }
            }

            Item movedItem = null;
            // The warehouse receives a clone; the inventory copy is lowered afterwards by the same
            // count.
            warehouse.AddItem(itemToMove, out movedItem, true);
            if (movedItem != null && movedItem.Expires)
            {
                movedItem.ChangeExpirationRate(true, warehouse.ExpirationRateMultiplicator);
            }

            // BELT ITEM HACK

            if (itemCopy.EquipmentType == Item.EquipmentTypes.BELT_ITEM && itemCopy.Amount - movedItemAmount == 0 && itemCopy.SlotID > 0)
            {
                // The emptied belt slot is refilled after the loop with the first remaining copy,
                // as in TakePlayerItems.
                slotIDForInsertion = itemCopy.SlotID;
                InventorySlots.RemoveItem(itemCopy);
            }

            if (HUD.Instance != null)
            {
                if (itemCopy.Type == Item.Types.ARTIFACT || itemCopy.Type == Item.Types.BOOK)
                {
                    HUD.Instance.OnBookOrArtifactMovedToWarehouse(itemCopy);
                }
            }

            itemCopy.Amount -= movedItemAmount;
            amount -= movedItemAmount;
            movedAmount += movedItemAmount;
            if (amount <= 0 || overallStatus != ItemsStorage.AdditionStatus.ADDED)
                break;
        }
        
		// BELT ITEM HACK BEGIN
		if(slotIDForInsertion >= 0)
        {
            // HACK FOR REMOVED BELT ITEMS - force creation method is OK to use for consumables
            itemCopies = Inventory.GetItemsByID(itemID);
            if (itemCopies != null && itemCopies.Count > 0)
            {
                Item itemToprocess = itemCopies[0];
                InventorySlots.InsertItem(itemToprocess, slotIDForInsertion, true);
            }
        }

        // Tasks hear once about the total moved, attributed to the first sorted copy.
        if (tempItemsList.size > 0)
		{
            tasksManager.OnItemPickup(tempItemsList[0], -movedAmount, false);
        }

        return overallStatus;
    }

    /// <summary>
    /// Moves amount units of an item ID from a warehouse to the inventory, earliest-expiring copies
    /// first, with the same space handling as MoveItemToWarehouse. Special items are applied
    /// through AddSpecialItem instead of stored. Moved copies get their warehouse expiration rate
    /// undone and are offered to AutoEquipItem.
    /// </summary>
    public ItemsStorage.AdditionStatus WithdrawItemFromWarehouse(ItemsStorage warehouse, int itemID, int amount)
    {
        ItemsStorage.AdditionStatus overallStatus = ItemsStorage.AdditionStatus.ADDED;
        List<Item> itemCopies = warehouse.GetItemsByID(itemID);
        if (itemCopies == null || itemCopies.Count == 0)
        {
            Debug.LogError("WithdrawItemFromWarehouse() logic has failed!");
            return overallStatus;
        }

        tempItemsList.Clear();

        for (int i = 0; i < itemCopies.Count; i++)
        {
            tempItemsList.Add(itemCopies[i]);
        }
        
        tempItemsList.Sort(ItemsWithdrawnFromWarehouseComparator);

        int movedAmount = 0;
        for (int i = 0; i < tempItemsList.size; i++)
        {
            Item warehouseItem = tempItemsList.buffer[i];
            int movedItemAmount = Mathf.Min(warehouseItem.Amount, amount);
            if(warehouseItem.Type == Item.Types.SPECIAL)
            {
                // A special stack is applied whole regardless of amount, e.g. asking for 2 of a
                // stack of 5 applies 5 and amount goes to -3, which ends the loop.
                movedItemAmount = warehouseItem.Amount;
                AddSpecialItem(tempItemsList[i], true);
            }
            else
            {
                Item itemToMove = warehouseItem.Clone();
                itemToMove.Amount = movedItemAmount;

                if (!Inventory.IsEnoughSpace((itemToMove)))
                {
                    int availableWeightSpace = Inventory.WeightLimit - Inventory.CurrentWeight;
                    if (itemToMove.Weight > availableWeightSpace)
                    {
                        return ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
                    }
                    else
                    {
                        movedItemAmount = Mathf.FloorToInt((float)availableWeightSpace / itemToMove.Weight);
                        itemToMove.Amount = movedItemAmount;
                        overallStatus = ItemsStorage.AdditionStatus.ADDED_PARTIALLY;
                    }
                }

                Item movedItem = null;
                Inventory.AddItem(itemToMove, out movedItem, true);
                if (movedItem != null && movedItem.Expires)
                {
                    movedItem.ChangeExpirationRate(false, warehouse.ExpirationRateMultiplicator);
                }

                AutoEquipItem(movedItem);
            }

            warehouseItem.Amount -= movedItemAmount;
            amount -= movedItemAmount;
            movedAmount += movedItemAmount;
            if (amount <= 0 || overallStatus != ItemsStorage.AdditionStatus.ADDED)
                break;
        }
        
        if(tempItemsList.size > 0)
		{
            // The last flag passed to OnItemPickup is true only for warehouses that are neither
            // withdrawal-only nor free of expiration.
            tasksManager.OnItemPickup(tempItemsList[0], movedAmount, !warehouse.bWithdrawalOnly && !warehouse.bNoExpiration);
        }

        return overallStatus;
    }

    /// <summary>
    /// Withdraws one warehouse stack. Special items apply min(amount, stack) units and return the
    /// reduced warehouse stack; other items move as a whole stack through Inventory.MoveItem, get
    /// their expiration rate restored and are offered to AutoEquipItem, and the moved copy is
    /// returned.
    /// </summary>
    public Item WithdrawItemFromWarehouse(ItemsStorage warehouse, Item warehouseItem, int amount = 1) {
        ItemsStorage.AdditionStatus status = ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
        if (warehouseItem.Type == Item.Types.SPECIAL)
        {
            int takenAmount = Mathf.Min(amount, warehouseItem.Amount);
            Item takenItem = warehouseItem.Clone();
            takenItem.Amount = takenAmount;
            AddSpecialItem(takenItem, true);
            tasksManager.OnItemPickup(warehouseItem, takenAmount, !warehouse.bWithdrawalOnly && !warehouse.bNoExpiration);
            // The units taken are applied and removed from the stack.
            warehouseItem.Amount -= takenAmount;
            return warehouseItem;
        }
        else
        {
            Item movedItem = Inventory.MoveItem(warehouseItem, warehouse, out status, true);
            if (movedItem != null && movedItem.Expires)
            {
                movedItem.ChangeExpirationRate(false, warehouse.ExpirationRateMultiplicator);
            }
            if(movedItem != null)
            {
                // Tasks are told of amount units, not of the stack size moved.
                tasksManager.OnItemPickup(movedItem, amount, !warehouse.bWithdrawalOnly && !warehouse.bNoExpiration);
            }
            AutoEquipItem(warehouseItem);

            return movedItem;
        }
    }

    /// <summary>
    /// Sets the slot number on the item only; InventorySlots is not updated.
    /// </summary>
    public void ChangeItemSlot(Item item, int slotID) {
        item.SlotID = slotID;
    }

    /// <summary>
    /// Prepares a fresh game and runs only when PlayerData.IsFirstGameStart is set. Gives the
    /// location's and then the map's default items, learns the recipes GameSettings unlocks, marks
    /// every accessible recipe as viewed, and moves over the inventory and IAP data that
    /// ReportCompletedQuestTask stores in GameLauncher.AutoGameStartData at the end of the
    /// tutorial.
    /// </summary>
    public void GivePlayerDefaultItems(int locationID)
    {
        if (PlayerData.IsFirstGameStart)
        {
            // Given by location
            LocationData locationData = LocationsManager.S[locationID];
            if (locationData != null)
            {
                for (int i = 0; i < locationData.DefaultPlayerItemsList.Count; i++)
                {
                    PlayerItemData itemData = locationData.DefaultPlayerItemsList[i];
                    givePlayerDefaultItems(itemData);
                }
            }

            // Given by map
            MapDescription mapData = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
            if(mapData != null)
            {
                for (int i = 0; i < mapData.DefaultPlayerItemsList.Count; i++)
                {
                    PlayerItemData itemData = mapData.DefaultPlayerItemsList[i];
                    givePlayerDefaultItems(itemData);
                }
            }

            RecipesManager recMan = RecipesManager.S;

            // SPECIAL BLUEPRINT HACK
            // Learn recipes that system settings want to be learned by default - this should stay AFTER the generic player items passing
            HashSet<int> unlockedRecipeIDsSet = GameSettings.S.GetUnlockedRecipeIDsSet();
            if (unlockedRecipeIDsSet != null)
            {
                foreach (int recipeID in unlockedRecipeIDsSet)
                {
                    RecipeData recipe = recMan[recipeID];
                    // Recipes available by default need no learning.
                    if (recipe != null && !recipe.IsAvailableByDefault)
                    {
                        PlayerData.LearnRecipe(recipeID);
                    }
                }
            }

            // Mark aviliable recipes as viewed now
            foreach (KeyValuePair<int, RecipeData> pair in recMan.RecipesMap)
            {
                // Viewed marks come after learning, so recipes just learned count as accessible
                // here.
                if (CanPlayerAccessRecipe(pair.Value))
                {
                    PlayerData.MarkRecipeAsViewed(pair.Key);
                }
            }

            // Given by auto starter
            if (GameLauncher.AutoGameStartData != null)
            {
                // Carried items are clones of the earlier inventory; each gets a new server ID
                // through addItemToInventory.
                for (int i = 0; i < GameLauncher.AutoGameStartData.TransferedInventory.ItemsCount; i++)
                {
                    Item itemToMove = GameLauncher.AutoGameStartData.TransferedInventory[i].Clone();
                    addItemToInventory(itemToMove, false, true);
                    AutoEquipItem(itemToMove);

                    // Mark the item as viewed
                    PlayerData.MarkItemAsViewed(itemToMove.ID);
                }

                // HACK: RESTORE IAP CONTAINERS PURCHASED FOR CURRENCY TO USE THEM LATER
                PlayerData.TransferIAPContainersPurchasedForVirtualCurrencyData(GameLauncher.AutoGameStartData.SynchedIAPContainersMap);

                // Skip the intro
                PlayerData.HasPlayerSeenIntro = true;
            }
        }
    }

    /// <summary>
    /// Adds one default item entry: Amount becomes the catalog Amount times data.Amount, e.g. 5 × 2
    /// = 10. A backpack among them becomes the default backpack that ThrowItemAway restores.
    /// Returns false for a null entry, ID -1 or a non-positive amount.
    /// </summary>
    private bool givePlayerDefaultItems(PlayerItemData data)
    {
        if (data == null || data.ItemID == -1 || data.Amount <= 0)
            return false;

        Item defaultItem = ShopsManager.S.GetAnyShopItem(data.ItemID);
        if (defaultItem == null)
        {
            defaultItem = ArtifactsDescriptions.S.GetItemByID(data.ItemID);
        }

        defaultItem = defaultItem.Clone();
        defaultItem.Amount *= data.Amount;
        addItemToInventory(defaultItem, false, true);
        AutoEquipItem(defaultItem);
        if (defaultItem.Type == Item.Types.BACKPACK)
        {
            PlayerData.DefaultBackpackID = defaultItem.ID;
        }
        PlayerData.MarkItemAsViewed(defaultItem.ID);
        
        return true;
    }
    
    /// <summary>
    /// Closes the current day and opens the next: updates survival records, unlocks modes reached
    /// in STORY, increments Day, clears daily spawns and day statistics, requests a quest refresh
    /// on primary maps, sends analytics outside ADVENTURE, and finally raises InvokeStartupSync.
    /// </summary>
    public void StartNextDay() {
        // Before the increment, Day is the day just survived.
        if (PlayerStatistics.SurvivedDaysRecord < PlayerData.Day)
            PlayerStatistics.SurvivedDaysRecord = PlayerData.Day;

        switch (GlobalPlayerData.S.CurrentGameMode)
        {
            case CommonNetwork.GameModes.STORY: if (GlobalPlayerData.S.MaxSurvivedDaysInStory1Mode < PlayerData.Day) GlobalPlayerData.S.MaxSurvivedDaysInStory1Mode = PlayerData.Day;
                // E.g. with SurvivalModeUnlockDay 5, finishing day 5 or later in STORY unlocks
                // SURVIVAL; UnlockGameMode is called again on every later day.
                if (PlayerData.Day >= GameSettings.S.SurvivalModeUnlockDay) GlobalPlayerData.S.UnlockGameMode(CommonNetwork.GameModes.SURVIVAL);
                if (PlayerData.Day >= GameSettings.S.AdventureModeUnlockDay) GlobalPlayerData.S.UnlockGameMode(CommonNetwork.GameModes.ADVENTURE);
                break;
            case CommonNetwork.GameModes.STORY2: if (GlobalPlayerData.S.MaxSurvivedDaysInStory2Mode < PlayerData.Day) GlobalPlayerData.S.MaxSurvivedDaysInStory2Mode = PlayerData.Day; break;
            case CommonNetwork.GameModes.SURVIVAL: if (GlobalPlayerData.S.MaxSurvivedDaysInSurvival1Mode < PlayerData.Day) GlobalPlayerData.S.MaxSurvivedDaysInSurvival1Mode = PlayerData.Day; break;
            case CommonNetwork.GameModes.SURVIVAL2: if (GlobalPlayerData.S.MaxSurvivedDaysInSurvival2Mode < PlayerData.Day) GlobalPlayerData.S.MaxSurvivedDaysInSurvival2Mode = PlayerData.Day; break;
            case CommonNetwork.GameModes.TUTORIAL: if (GlobalPlayerData.S.MaxSurvivedDaysInTutorialMode < PlayerData.Day) GlobalPlayerData.S.MaxSurvivedDaysInTutorialMode = PlayerData.Day; break;
        }

        PlayerData.Day++;

        PlayerData.DailyItemsSpawns.Clear();

        PlayerData.ReportDaySurvival = false;
        PlayerData.DaySurvivalReportLoadedFromGameSave = false;

        Statistics.OnDaySurvived();
        PlayerData.CompleteSomething(CompletionType.DaySurvived);
        PlayerStatistics.ResetDayStatistics();
        if (Useful.GetCurrentMapType() == MapTypes.PRIMARY)
        {
            tasksManager.RefreshQuestsRequest = true;
        }
      
        CommonNetwork.GameModes curMode = GlobalPlayerData.S.CurrentGameMode;
        if (curMode != CommonNetwork.GameModes.ADVENTURE)
        {
            // ANALYTICS OUR OWN
            string eventName = string.Empty;
            // Day was incremented above, so Day - 1 names the day just survived.
            string dayIdentifier = (PlayerData.Day - 1).ToString();
            switch (curMode)
            {
                case CommonNetwork.GameModes.STORY: eventName = "Story survived day"; break;
                case CommonNetwork.GameModes.STORY2: eventName = "Story2 survived day"; break;
                case CommonNetwork.GameModes.SURVIVAL: eventName = "Survival survived day"; break;
                case CommonNetwork.GameModes.SURVIVAL2: eventName = "Survival2 survived day"; break;
                case CommonNetwork.GameModes.TUTORIAL: eventName = "Tutorial survived day"; break;
            }
            AppsFlyer.TrackEvent(eventName, dayIdentifier);

            AppMetrica.TempMap.Clear();
            AppMetrica.TempMap.Add("Day", dayIdentifier);
            AppMetrica.Instance.ReportEvent(eventName, AppMetrica.TempMap);

            // An extra level event fires only after surviving day 3 in STORY.
            if ((PlayerData.Day - 1) == 3 && curMode == CommonNetwork.GameModes.STORY)
            {
                Dictionary<string, string> eventValue = AppsFlyer.StartRichEventTracking();
                eventValue.Add(AppsFlyer.AFInAppEvents.LEVEL, dayIdentifier);
                AppsFlyer.CompleteRichEventTracking(AppsFlyer.AFInAppEvents.LEVEL_ACHIEVED);
            }
        }
        // OUR OWN ANALYTICS END

        if (InvokeStartupSync != null)
        {
            InvokeStartupSync();
        }
    }

    /// <summary>
    /// Advances time-dependent objects by the skipped game hours, converted to real seconds:
    /// burning fires and stoves, spawners, traps, warehouses, queued crafts, items in inventory,
    /// warehouses and placeholders, light sources, detectors, security, entities and the player.
    /// Crafts finished during the skip are then delivered and expired items removed.
    /// </summary>
    public void OnSkippedHours(byte hours) {
        float seconds = DayController.GHoursToRSeconds(hours);

        // NOTE FOR REFACTORING: only for those crafting parts, which don't print the warning message to the player
        foreach (Campfire fire in Campfire.AllCampfires) {
            // Only active campfires, fireplaces and stoves consume the skipped time.
            if(fire.IsActive)
                fire.OnTimeSkipped(seconds);
        }

        foreach (Fireplace fire in Fireplace.AllFireplaces) {
            if (fire.IsActive)
                fire.OnTimeSkipped(seconds);
        }

        foreach (Stove stove in Stove.AllStoves) {
            if (stove.IsActive)
                stove.OnTimeSkipped(seconds);
        }

        foreach (SpawnerConstruct spawner in SpawnerConstruct.AllSpawnerConstructs) {
            spawner.OnTimeSkipped(seconds);
        }

        foreach (TrapTrigger trap in TrapTrigger.AllTraps) {
            trap.OnTimeSkipped(seconds);
        }

        foreach (WarehouseTrigger warehouse in WarehouseTrigger.AllWarehouses) {
            warehouse.OnTimeSkipped(seconds);
        }

        // PLAYER SLEEP FIX / WORKAROUND / HACK
        foreach (KeyValuePair<int, BetterList<CraftedItemData>> pair in CraftedItemsMap)
        {
            // Moving each start time back by the skipped seconds makes the craft that much further
            // along: start 100 and 300 seconds skipped give -200.
            for (int i = 0; i < pair.Value.size; i++)
            {
                pair.Value.buffer[i].CraftStartTime -= seconds;
            }
        }

        // Iterating from the end keeps the loop valid if an item's handler removes it from the
        // storage.
        for (int i = Inventory.ItemsCount - 1; i >= 0; i--) {
            Inventory[i].OnTimeSkipped(seconds);
        }

        for (int i = 0; i < WarehouseTrigger.AllWarehouses.size; i++)
        {
            ItemsStorage warehouse = WarehouseTrigger.AllWarehouses[i].Warehouse;

            // Warehouses without expiration are left alone.
            if (warehouse == null || warehouse.bNoExpiration)
                continue;

            for (int j = warehouse.ItemsCount - 1; j >= 0; j--)
            {
                warehouse[j].OnTimeSkipped(seconds);
            }
        }

        for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
        {
            ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
            for (int j = placeholder.ItemsCount - 1; j >= 0; j--)
            {
                placeholder[j].OnTimeSkipped(seconds);
            }
        }

        if (Flashlight.Instance != null) {
            Flashlight.Instance.OnTimeSkipped(seconds);
        }

        if (Torchlight.Instance != null) {
            Torchlight.Instance.OnTimeSkipped(seconds);
        }

        if (TreasureDetector.Instance != null) {
            TreasureDetector.Instance.OnTimeSkipped(seconds);
        }

        if (SecuritySystemTrigger.ActiveSecuritySystem != null) {
            SecuritySystemTrigger.ActiveSecuritySystem.OnTimeSkipped(seconds);
        }

        foreach (EntityController entity in EntityController.EntitiesSet) {
            entity.OnTimeSkipped(seconds);
        }
        
        if (FPSPlayer.Instance != null) {
            FPSPlayer.Instance.OnTimeSkipped(seconds);
        }

        // CRAFTING AND EXPIRABLES HAVE TO BE UPDATED AFTER PLAYER'S TIMESKIP PROCESSING IS FINISHED
        // IF PLAYER STARTS CRAFTING A NEW ITEM WHILE IT'S CURRENTLY BEING CRAFTED,
        // PLAYER LOSES ONE OF COMPONENTS
        UpdateCraftedItemsProgress();
        RemoveExpiredItems();
    }

    /// <summary>
    /// Returns the player to a fresh state: account, data, storages, special objects, craft queue,
    /// statistics, offers, tasks, extra spawns, slots and dropped storages are reset, then the
    /// default items for LoadedLocationID are given and, unless told otherwise, the purgatory scene
    /// is loaded.
    /// </summary>
    public void RestartGame(bool bLoadScene = true) {
        Account.Reset();
        PlayerData.Reset();

        Inventory.Clear();
        Warehouse.Clear();
        SpecialObjects.Clear();
        CraftedItemsMap.Clear();
        PlayerStatistics.Reset();
        PlayerOffers.Reset();
        tasksManager.Reset();
        tasksManager.RefreshQuestsRequest = true;
        ExtraItems.Clear();
        InventorySlots.Reset();
        DroppedStorages.Clear();
        CripplingAnomaly.RadiationFactor = 0.0f;
        // NOTE: PlayerData already reset all locations info through PassportData constructor

        // Prepare player (give default items, learn/unlock recipees) for a gameplay scene after the main menu
        GivePlayerDefaultItems(LoadedLocationID);

        if (bLoadScene)
            GameClient.S.LoadScene("purgatory", true);
    }

    /// <summary>
    /// Returns the player to base after clearing debuffs and saving helper data; refused with false
    /// when the first VIP item in the inventory has expired. Without any VIP item it proceeds.
    /// </summary>
    public bool EvacuatePlayer(int id = 0) {
        // Secondary check is moved to UI
        List<Item> vipItemCopies = Inventory.GetItems(Item.Types.VIP);
        if(vipItemCopies != null && vipItemCopies.Count > 0)
        {
            VIPItem vipItem = (VIPItem)vipItemCopies[0];
            if(vipItem.HasExpired)
            {
                return false;
            }
        }

		PlayerData.myDebuffsController.ClearDebuffs();
		FPSPlayer.Instance.SaveHelperData();
        FPSPlayer.Instance.ReturnToBase();

        return true;
    }

    /// <summary>
    /// Delegates to FPSPlayer.Arise; false when there is no FPSPlayer.
    /// </summary>
    public bool ResurrectPlayer(bool bPremiumResurrection = false, int id = 0) {
        if(FPSPlayer.Instance != null) {
            FPSPlayer.Instance.Arise(bPremiumResurrection);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes expired units from VIP items, the inventory, warehouses that expire items and
    /// placeholders, one unit per check. Always returns false.
    /// </summary>
    public bool RemoveExpiredItems(int id = 0) {
		List<Item> vipItemCopies = Inventory.GetItemsByType(Item.Types.VIP);
		if(vipItemCopies != null) {
			for (int i = 0; i < vipItemCopies.Count; i++) {
				VIPItem vipItem = (VIPItem)vipItemCopies[i];
                // A true result means one unit expired; stepping back re-examines the same index,
                // which then holds either the same stack, one unit smaller, or the next VIP item
                // if the list lost the stack.
                bool bAreThereMoreItemsLeft = checkIfItemExpired(vipItem, true, id);
				if (bAreThereMoreItemsLeft) 
                    i--; // do not skip checking next item
			}
		}

		// NOTE: ITEM STORAGE DOES NOT SUPPORT EXTERNAL MODIFICATION OF ITEMS COUNT

		for (int i = Inventory.ItemsCount - 1; i >= 0; i--)
        {
            // Reverse order tolerates stacks that vanish when their last unit expires.
            Item item = Inventory[i];
            checkIfItemExpired(item, true, id);
        }

        for (int i = 0; i < WarehouseTrigger.AllWarehouses.size; i++) {
            ItemsStorage warehouse = WarehouseTrigger.AllWarehouses[i].Warehouse;

            if (warehouse == null || warehouse.bNoExpiration)
                continue;

            for (int j = warehouse.ItemsCount - 1; j >= 0; j--)
            {
                Item warehouseItem = warehouse[j];
                // Warehouse and placeholder items pass false, so the equipped artifact handling
                // does not apply to them.
                checkIfItemExpired(warehouseItem, false, id);
            }
        }

        for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
        {
            ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
            for (int j = placeholder.ItemsCount - 1; j >= 0; j--)
            {
                Item placeholderItem = placeholder[j];
                checkIfItemExpired(placeholderItem, false, id);
            }
        }

        return false;
    }

    /// <summary>
    /// Checks one item: an equipped, activated, expiring artifact about to expire is unequipped
    /// first; then CheckIfExpired runs, and if a VIP item or an expiring item not awaiting
    /// activation has expired, one unit is removed and reported. Returns true when a unit was
    /// removed; a null item returns false.
    /// </summary>
    private bool checkIfItemExpired(Item item, bool bInventoryItem, int id = 0)
    {
        if (item == null)
            return false;

        if (item.Type == Item.Types.ARTIFACT && item.Expires && !item.RequiresActivation &&
            item.WillExpire() && bInventoryItem && item.SlotID > 0)
        {
            // BUG FIX - ARTIFACT STAYS EQUIPPED AFTER EXPIRATION - NO INVENTORY PROCEEDINGS FOR IT SHOULD BE MADE
            InventorySlots.RemoveItem(item);
        }

        item.CheckIfExpired();

        if (item.Type == Item.Types.VIP || (item.Expires && !item.RequiresActivation))
        {
            if (item.HasExpired)
            {
                // The HUD hears about the last unit before it goes.
                if (HUD.Instance != null && item.Expires && item.Amount == 1)
                {
                    HUD.Instance.OnBeforeItemExpiration(item);
                }

                item.Amount -= 1;
                if (HUD.Instance != null && item.Type != Item.Types.VIP)
                {
                    // Amount + 1 is the count before the decrement, e.g. a stack of 4 losing a
                    // unit registers 4.
                    UI.RegisterExpiredItem(item.ID, item.Amount + 1);
                }
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Shortcut to the overload below by recipe type.
    /// </summary>
    public bool HasPlayerBuiltRequiredConstruction(RecipeData recipe, bool bConsiderInactiveConstructions = false)
    {
        return HasPlayerBuiltRequiredConstruction(recipe.Type, bConsiderInactiveConstructions);
    }

    /// <summary>
    /// Whether a station for the recipe type exists; ShowAllRecipes answers true, and unlisted
    /// types need no station. Stronger stations stand in: campfire recipes accept fireplaces and
    /// stoves, fireplace recipes stoves, workbench recipes metal workbenches.
    /// bConsiderInactiveConstructions counts built but inactive fires, fumatories and stoves; other
    /// station types count any that exist either way.
    /// </summary>
    public bool HasPlayerBuiltRequiredConstruction(RecipeData.Types recipeType, bool bConsiderInactiveConstructions = false)
    {
        if (ShopWindow.ShowAllRecipes)
        {
            return true;
        }

        bool bValid = true;
		switch (recipeType)
        {
            case RecipeData.Types.ANVIL:
            {
                bValid = Anvil.AllAnvils.Count > 0;
            } break;
            
            case RecipeData.Types.CAMPFIRE:
            {
                if (bConsiderInactiveConstructions)
                {
                    bValid = Campfire.AllCampfires.Count > 0 || Fireplace.AllFireplaces.Count > 0 || Stove.AllStoves.Count > 0;
                }
                else
                {
                    bValid = Campfire.IsActiveCampfirePresent || Fireplace.IsActiveFireplacePresent || Stove.IsActiveStovePresent;
                }
            } break;
            
            case RecipeData.Types.FIREPLACE:
            {
                if (bConsiderInactiveConstructions)
                {
                    bValid = Fireplace.AllFireplaces.Count > 0 || Stove.AllStoves.Count > 0;
                }
                else
                {
                    bValid = Fireplace.IsActiveFireplacePresent || Stove.IsActiveStovePresent;
                }
            } break;

            case RecipeData.Types.FUMATORY:
            {
                bValid = bConsiderInactiveConstructions ? Fumatory.AllFumatories.Count > 0 : Fumatory.IsActiveFumatoryPresent;
            } break;

            case RecipeData.Types.LAB_BENCH:
            {
                bValid = LabBench.AllLabBenches.Count > 0;
            } break;

            case RecipeData.Types.METAL_WORKBENCH:
            {
                bValid = MetalWorkbench.AllMetalWorkbenches.Count > 0;
            } break;

            case RecipeData.Types.POT_STILL:
            {
                bValid = PotStill.AllPotStills.Count > 0;
            } break;

            case RecipeData.Types.STOVE:
            {
                bValid = bConsiderInactiveConstructions ? Stove.AllStoves.Count > 0  : Stove.IsActiveStovePresent;
            } break;

            case RecipeData.Types.WORKBENCH:
            {
                bValid = Workbench.AllWorkbenches.Count > 0 || MetalWorkbench.AllMetalWorkbenches.Count > 0;
            } break;
        }

        return bValid;
    }

	public bool IsPlayerNearRequiredConstruction(RecipeData recipe)
	{
        return IsPlayerNearRequiredConstruction(recipe.Type);
	}

	public bool IsPlayerNearRequiredConstruction(RecipeData.Types recipeType)
    {
		if (ShopWindow.ShowAllRecipes)
		{
			return true;
		}

        bool bNearby = true;
		switch (recipeType)
		{
			case RecipeData.Types.ANVIL:
			{
				bNearby = GameClient.player.PlayerData.IsNearAnvil;
			}
			break;

			case RecipeData.Types.CAMPFIRE:
			{
				bNearby = GameClient.player.PlayerData.IsAroundCamp;
			}
			break;

			case RecipeData.Types.FIREPLACE:
			{
				bNearby = GameClient.player.PlayerData.IsNearFireplace || GameClient.player.PlayerData.IsNearStove;
			}
			break;

			case RecipeData.Types.FUMATORY:
			{
                bNearby = GameClient.player.PlayerData.IsNearFumatory;
            }
			break;

			case RecipeData.Types.LAB_BENCH:
			{
                bNearby = GameClient.player.PlayerData.IsNearLabBench;
            }
			break;

			case RecipeData.Types.METAL_WORKBENCH:
			{
                bNearby = GameClient.player.PlayerData.IsNearMetalWorkbench;
			}
			break;

			case RecipeData.Types.POT_STILL:
			{
                bNearby = GameClient.player.PlayerData.IsNearPotStill;
            }
			break;

			case RecipeData.Types.STOVE:
			{
                bNearby = GameClient.player.PlayerData.IsNearStove;
            }
			break;

			case RecipeData.Types.WORKBENCH:
			{
                bNearby = GameClient.player.PlayerData.IsNearWorkbench || GameClient.player.PlayerData.IsNearMetalWorkbench;
            }
			break;
		}

        return bNearby;
    }

    /// <summary>
    /// Whether the inventory holds enough of every requirement of a recipe, or of a shop item's
    /// collectible cost when recipe is null. For shop items, the first required ID found among
    /// installed extensions makes the whole answer true and sets bCollectibleIsExtension. An ID
    /// with no inventory list fails, empty requirements pass, and NoCraftLimits passes everything.
    /// </summary>
    public bool DoesPlayerHaveEnoughCollectiblesForPurchase(Item item, RecipeData recipe, out bool bCollectibleIsExtension)
	{
        bCollectibleIsExtension = false;

        if (ShopWindow.NoCraftLimits)
        {
            return true;
        }

        Dictionary<int, int> requirements = recipe != null ? recipe.RequiredIngredientsMap : item.ShopInfo.RequiredCollectiblesMap;
        foreach (KeyValuePair<int, int> entry in requirements)
        {
            if (recipe == null && PlayerData.IsExtensionInstalled(entry.Key))
            {
                bCollectibleIsExtension = true;
                return true;
            }

            List<Item> itemCopies = Inventory.GetItemsByID(entry.Key);
            if (itemCopies == null)
            {
                return false;
            }
            
            int amount = 0;
            for(int i = 0; i < itemCopies.Count; i++) {
                Item itemCopy = itemCopies[i];

                // Recipe counting mirrors TakePlayerItems: ACTIVATION counts only uncharged copies
                // requiring activation, RECHARGE only charged ones, and DEFAULT recipes ignore
                // artifacts, batteries and resurrection items that still require activation.
                if (recipe != null)
                {
                    if ((recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION && (!itemCopy.RequiresActivation || itemCopy.ActivationsCount != 0)) || 
                        (recipe.InteractionType == RecipeData.InteractionTypes.RECHARGE && (!itemCopy.RequiresActivation || itemCopy.ActivationsCount == 0)))
                    {
                        continue;
                    }
                    else if (recipe.InteractionType == RecipeData.InteractionTypes.DEFAULT && itemCopy.RequiresActivation)
                    {
                        if (itemCopy.Type == Item.Types.ARTIFACT || itemCopy.Type == Item.Types.BATTERY || itemCopy.Type == Item.Types.RESURRECTION)
                        {
                            continue;
                        }
                    }
                }

                amount += itemCopy.Amount;
                // E.g. a need of 5 met by stacks of 3 and 4 stops after the second stack at 7.
                if (amount >= entry.Value) break;
            }

            if(amount < entry.Value) {
                return false;
            }
        }

        return true;
    }

    public long GetOperationPrice(ServiceOperations operationType, Item item, out Item.CurrencyTypes currencyType) {
        // Single-item form; the two-item operations return 0 through it.
        return GetOperationPrice(operationType, item, null, out currencyType);
    }

    /// <summary>
    /// Price and currency of a service operation. A null item costs 0 in-game; otherwise the item's
    /// currency is the default. Activation uses ActivationPrice, in-game for ACTIVATE_ARTIFACT and
    /// real for the speed-up; selling is in-game; transmutation and upgrades cost the sum of both
    /// BasePrice values in-game, or 0 when the second item is missing. Unlisted operations cost 0.
    /// </summary>
    public long GetOperationPrice(ServiceOperations operationType, Item item, Item additionalItem, out Item.CurrencyTypes currencyType) {
        if(item == null) {
            currencyType = Item.CurrencyTypes.Ingame;
            return 0;
        }

        long price = 0;
        currencyType = item.CurrencyType;

        switch(operationType) {
            case ServiceOperations.ACTIVATE_ARTIFACT:
            case ServiceOperations.SPEEDUP_ARTIFACT_ACTIVATION:
				{
                    price = item.ActivationPrice;
                    currencyType = (operationType == ServiceOperations.ACTIVATE_ARTIFACT)
                        ? Item.CurrencyTypes.Ingame 
                        : Item.CurrencyTypes.Real;
                } break;
            
            case ServiceOperations.BUY_ITEM: {
                    price = item.PurchasePrice;
                } break;
            
            case ServiceOperations.REPAIR_ITEM: {
                    price = item.RepairPrice;
                } break;
            
            case ServiceOperations.SELL_ITEM: {
                    price = item.SalePrice;
                    currencyType = Item.CurrencyTypes.Ingame;
                } break;
            
            case ServiceOperations.TRANSMUTE_ARTIFACT:
            case ServiceOperations.UPGRADE_ARMOR:
            case ServiceOperations.UPGRADE_WEAPON: {
                    if(additionalItem == null) {
                        return 0;
                    }

                    price = item.BasePrice + additionalItem.BasePrice;
                    currencyType = Item.CurrencyTypes.Ingame;
                } break;
        }

        return price;
    }

    /// <summary>
    /// Consumes one modifier unit only when the weapon accepted it.
    /// </summary>
    public bool InstallModifier(WeaponItem weapon, WeaponModifierItem modifier) {
        if(weapon.InstallModifier(modifier)) {
            modifier.Amount--;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The modifier taken off the weapon goes back to the inventory; false when the weapon had none
    /// of that type.
    /// </summary>
    public bool RemovedModifier(WeaponItem weapon, WeaponModifierItem.Types modifierType) {
        WeaponModifierItem modifierItem = weapon.RemoveModifier(modifierType);
        if(modifierItem != null) {
            Inventory.AddItem(modifierItem, true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Equips an item where it fits. Artifacts are skipped (see AutoEquipArtifact). Belt items go
    /// to requestedSlotID, or to the first empty of belt slots 1 to 7 unless the same ID is already
    /// on the belt. Backpacks replace the equipped one only when it has a lower WeightLimit. Armor,
    /// detectors and plasm collectors fill an empty slot. Weapons are equipped if allowed and may
    /// become the active weapon.
    /// </summary>
    public void AutoEquipItem(Item item, int requestedSlotID = -1) {
        if (item.EquipmentType == Item.EquipmentTypes.ARTIFACT) {
            return;
        }

        if(item.EquipmentType == Item.EquipmentTypes.BELT_ITEM) {
            int slotIDForInsertion = -1;

            if (requestedSlotID == -1)
            {
                // The scan keeps going after finding an empty slot, so a matching ID in any of the
                // seven slots stops insertion, e.g. slot 3 empty and slot 5 holding the same item
                // leaves the belt unchanged.
                for (int i = (int)InventorySlots.MainSlotGroupIDs.BeltItem1; i <= (int)InventorySlots.MainSlotGroupIDs.BeltItem7; i++)
                {
                    Item itemInSlot = InventorySlots.GetItemForSlot(i);
                    if (itemInSlot == null && slotIDForInsertion == -1)
                    {
                        slotIDForInsertion = i;
                    }
                    else if (itemInSlot != null && itemInSlot.ID == item.ID)
                    {
                        return;
                    }
                }
            }
            else
            {
                slotIDForInsertion = requestedSlotID;
            }

            if (slotIDForInsertion != -1)
            {
                List<Item> itemCopies = Inventory.GetItemsByID(item.ID);
                if (itemCopies.Count > 0)
                {
                    // The first inventory copy of the ID is inserted, which need not be the object
                    // passed in.
                    Item itemToInsert = itemCopies[0];
                    InventorySlots.InsertItem(itemToInsert, slotIDForInsertion, true);
                }
            }

            return;
        }

        switch (item.Type) {
            case Item.Types.BACKPACK:
                {
                    int equippedSlotID = -1;
                    List<Item> itemCopies = Inventory.GetItemsByID(item.ID);
                    if (itemCopies.Count > 0)
                    {
                        BackpackItem backpackItem = (BackpackItem)itemCopies[0];
                        equippedSlotID = InventorySlots.GetSlotID(item.EquipmentType);
                        if (equippedSlotID > 0)
                        {
                            BackpackItem currentlyEquippedBackpackItem = (BackpackItem)InventorySlots.GetItemForSlot(equippedSlotID);
                            // E.g. a backpack with WeightLimit 40 replaces one of 30 but not the
                            // reverse; an empty backpack slot always takes it.
                            if (currentlyEquippedBackpackItem == null || currentlyEquippedBackpackItem.WeightLimit < backpackItem.WeightLimit)
                            {
                                if(currentlyEquippedBackpackItem != null)
                                {
                                    InventorySlots.RemoveItem(currentlyEquippedBackpackItem);
                                }

                                InventorySlots.InsertItem(backpackItem, equippedSlotID, true);
                            }
                        }
                    }

                    return;
                }

            case Item.Types.ARMOR:
            case Item.Types.ANOMALY_DETECTOR:
            case Item.Types.PLASM_COLLECTOR:
                {
                    equipItem(item);
                    return;
                }

            case Item.Types.WEAPON:
                {
					// A flashlight with its slot empty only triggers a weapon resync; every other
					// weapon goes through equipItem.
					if (item.EquipmentType == Item.EquipmentTypes.FLASHLIGHT && InventorySlots.GetItemForSlot((int)InventorySlots.MainSlotGroupIDs.Flashlight) == null)
					{
						// Resynchronize item to use it in the game (flashlight appearance)
						if (FPSPlayer.Instance != null)
							FPSPlayer.Instance.SynchronizeWeapons();
					}
					else
					{
						WeaponItem weaponItem = (WeaponItem)item;
						// Fishing rods are equipped only where FishingRod.IsFishingAllowed
						// permits.
						if (weaponItem.WeaponType != WeaponItem.Types.FISHING_ROD || FishingRod.IsFishingAllowed())
						{
							int equippedSlotID = equipItem(item);
							// A weapon placed in a slot other than the active one becomes the
							// active weapon, except sticks.
							if (equippedSlotID > 0 && weaponItem.WeaponType != WeaponItem.Types.STICK && InventorySlots.WeaponSlotID != equippedSlotID && FPSPlayer.Instance != null)
							{
								// The copy in the slot is the one chosen (the item given may be the picked-up instance).
								InventorySlots.SetWeapon(InventorySlots.GetItemForSlot(equippedSlotID) as WeaponItem);
							}
						}
					}
                } return;
        }
    }

    // FISH HACK
    public bool AutoEquipArtifact(int artifactID, bool bDryRun = false)
    {
        ArtifactItem itemDescriptor = ArtifactsDescriptions.S.GetItemByID(artifactID);

        // BELT ARTIFACT HACK - NO NEED TO ADD INACTIVE ARTIFACT BATTERY FOR FREE
        if (itemDescriptor != null && itemDescriptor.RequiresActivation)
        {
            return false;
        }

        return AutoEquipArtifact(itemDescriptor, bDryRun);
    }
    /// <summary>
    /// Puts an inventory copy of the artifact into the first empty active artifact slot. Active
    /// slots number 1 plus the AdditionalArtifactSlots of the equipped helmet, vest and backpack,
    /// capped by the artifact slot group's size. Copies requiring activation are ignored, as are
    /// copies already in those slots. With bDryRun nothing is inserted; the result says whether
    /// insertion would happen.
    /// </summary>
    public bool AutoEquipArtifact(ArtifactItem artifact, bool bDryRun = false) {
        int artifactSlotIDForInsertion = -1;

        int activeArtifactSlots = 1;
        ArmorItem helmet = (ArmorItem)InventorySlots.GetItemForSlot(Item.EquipmentTypes.HELMET);
        ArmorItem vest = (ArmorItem)InventorySlots.GetItemForSlot(Item.EquipmentTypes.VEST);
        BackpackItem backpack = (BackpackItem)InventorySlots.GetItemForSlot(Item.EquipmentTypes.BACKPACK);
        if (helmet != null) { activeArtifactSlots += helmet.AdditionalArtifactSlots; }
        if (vest != null) { activeArtifactSlots += vest.AdditionalArtifactSlots; }
        if (backpack != null) { activeArtifactSlots += backpack.AdditionalArtifactSlots; }

        // E.g. a helmet adding 1 and a vest adding 2 give 4 slots, cut to 3 if the group spans
        // only three IDs.
        int artifactSlotsTotal = Mathf.Min(activeArtifactSlots, (int)InventorySlots.MainSlotGroupIDs.MaxArtifactSlots - (int)InventorySlots.MainSlotGroupIDs.FirstArtifactSlot + 1);

        List<Item> itemCopies = Inventory.GetItemsByID(artifact.ID);
        tempItemsList.Clear();

        if(itemCopies != null) {
            for (int i = 0; i < itemCopies.Count; i++) {
                Item itemCopy = itemCopies[i];

                // FISHING HACK
                if (itemCopy.RequiresActivation)
                {
                    continue;
                }

                tempItemsList.Add(itemCopy);
            }
        }

        for(int i = (int)InventorySlots.MainSlotGroupIDs.FirstArtifactSlot; i < (int)InventorySlots.MainSlotGroupIDs.FirstArtifactSlot + artifactSlotsTotal; i++) {
            Item itemInSlot = InventorySlots.GetItemForSlot(i);
            if(itemInSlot == null && artifactSlotIDForInsertion == -1) {
                artifactSlotIDForInsertion = i;
            } else if(itemInSlot != null && tempItemsList.Count > 0) {
                // A slotted copy is no longer a candidate; items of other IDs in a slot are not in
                // the list and are unaffected.
                tempItemsList.Remove(itemInSlot);
            }
        }

        if(artifactSlotIDForInsertion != -1 && tempItemsList.Count > 0) {
            if (!bDryRun)
            {
                Item itemToInsert = tempItemsList[0];
                InventorySlots.InsertItem(itemToInsert, artifactSlotIDForInsertion, true);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Fills the slot for the item's equipment type with its first inventory copy when that slot is
    /// empty. Returns the slot ID even when the slot was occupied, or -1 when the inventory has no
    /// copy.
    /// </summary>
    private int equipItem(Item item) {
        int equippedSlotID = -1;
        List<Item> itemCopies = Inventory.GetItemsByID(item.ID);
        if (itemCopies.Count > 0) {
            Item itemToEquip = itemCopies[0];
            equippedSlotID = InventorySlots.GetSlotID(item.EquipmentType);
            if(equippedSlotID > 0 && InventorySlots.GetItemForSlot(equippedSlotID) == null) {
                InventorySlots.InsertItem(itemToEquip, equippedSlotID, true);
            }
        }

        return equippedSlotID;
    }

    private string _CurrentMap = "default";

    /// <summary>
    /// Setting the map name also resolves LoadedLocationID, -1 with a logged error when no location
    /// matches.
    /// </summary>
    public string CurrentMap
    {
        get { return _CurrentMap; }
        set
        {
            _CurrentMap = value;
            LocationData locData = LocationsManager.S.FindLocationData(value);
            LoadedLocationID = locData != null ? locData.ID : -1;
            if (locData == null)
            {
                Debug.LogError("FATAL error - global desync - failed to find location data for map " + value + "!!!");
            }
        }
    }

    /// <summary>
    /// Used by RestartGame for the default items and by dropInventoryItems for the recovery task.
    /// </summary>
    public int LoadedLocationID = -1;

    /// <summary>
    /// Raises the count of a matching zone and item pair by one, or adds a new pair with count 1.
    /// </summary>
    public void AddExtraItemSpawn(int zoneID, int itemID) {
        for (int i = 0; i < ExtraItems.Count; i++) {
            ExtraItemSpawn d = ExtraItems[i];
            if (d.ZoneID == zoneID && d.ItemID == itemID) {
                d.Amount += 1;
                return;
            }
        }

        ExtraItemSpawn data = new ExtraItemSpawn();
        data.Amount = 1;
        data.ZoneID = zoneID;
        data.ItemID = itemID;
        ExtraItems.Add(data);
    }

    /// <summary>
    /// Whether any extra item waits for the zone.
    /// </summary>
    public bool CheckExtraIntems(int zoneID) {
        for (int i = 0; i < ExtraItems.Count; i++) {
            if (ExtraItems[i].ZoneID == zoneID)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the zone's extra items and removes them from ExtraItems, so each is handed out once.
    /// </summary>
    public List<ExtraItemSpawn> GetExtraItems(int zoneID) {
        List<ExtraItemSpawn> items = new List<ExtraItemSpawn>();

        for (int i = 0; i < ExtraItems.Count; i++) {
            ExtraItemSpawn d = ExtraItems[i];
            if (d.ZoneID == zoneID) {
                items.Add(d);
                ExtraItems.RemoveAt(i);
                i--;
            }
        }

        return items;
    }

	public void RevokeTask(TaskData task) {
		tasksManager.RevokeTask(task);
	}

	public void RevokeQuestTask(QuestTaskData questTask) {
		// Clears the taken flag and location, the reverse of TakeQuestTask's first two steps.
		questTask.IsTaken = false;
		questTask.TakenLocationID = -1;
	}

	/// <summary>
	/// Finds a contract on the board by server ID among the first ContractsLimit slots, adds it to
	/// the player's tasks and marks it taken on the board. Returns false with a logged error when
	/// no slot matches.
	/// </summary>
	public bool TakeTask(int taskServerID) {
		bool bRes = false;
        for (int i = 0; i < tasksManager.contractsBoard.ContractsLimit; i++)
        {
			TaskData checkTask = tasksManager.contractsBoard[i];
			if (checkTask.ServerID == taskServerID)
			{
				tasksManager.AddTask(checkTask);
				tasksManager.contractsBoard.TakeTask(checkTask);
                bRes = true;
                break;
            }
        }
		if (!bRes)
		{
			Debug.LogError("Could not take task with id: " + taskServerID);
			return false;
		}

        return bRes;
	}

	/// <summary>
	/// Marks a quest task taken at a location. Tutorial quests register their unlocked recipes, and
	/// generated quests using special spawn place TargetObjectsCount monsters of the target type
	/// when SpecialSpawnPlaces exists.
	/// </summary>
	public void TakeQuestTask(QuestTaskData questTask, int locationID) {
		questTask.IsTaken = true;
		questTask.TakenLocationID = locationID;

        // HACK TO REGISTER RECIPES THAT WERE UNLOCKED - THIS FIELD WILL BE NEEDED TO LOAD TUTORIAL LEVEL
        if (questTask.IsTutorialQuest)
        {
            for (int i = 0; i < questTask.UnlockedRecipeIDsList.Count; i++)
            {
                PlayerData.RegisterUnlockedRecipeInTutorial(questTask.UnlockedRecipeIDsList[i]);
            }
        }

        // HACK: SPECIAL SPAWN FOR THE GENERATED TASK - IF KILL MONSTER TASK
        if (questTask.IsGeneratedQuest && questTask.UseSpecialSpawn && SpecialSpawnPlaces.Instance != null)
        {
            MonsterDescription monsterDesc = MonstersDescriptions.S.GetMonsterByID(questTask.TargetID);
            if (monsterDesc != null)
            {
                // The prefab path is "Monsters/" plus the monster's prefab name.
                SpecialSpawnPlaces.Instance.SpawnObject("Monsters/" + monsterDesc.PrefabName, questTask.TargetObjectsCount);
            }
            else
            {
                Debug.LogError("Special spawn system can't be used - no mob data!");
            }
        }
	}

    public void SetDiedAfterCompletionTaskFlag(TaskData task)
    {
        task.HasPlayerDiedAfterCompletion = true;
    }

    /// <summary>
    /// Read by ReportCompletedQuestTask, which then cuts the money reward by DeathPenalty percent.
    /// </summary>
    public void SetDiedAfterCompletionTaskFlag(QuestTaskData task)
    {
        task.HasPlayerDiedAfterCompletion = true;
    }

    public TaskData GetTaskDataByID(int id, int locationID) {
		return tasksManager.contractsBoard.GetTaskDataByID(id, locationID);
    }

    /// <summary>
    /// Generates a chest from a droplist and gives its contents to the player right away; an empty
    /// chest gives nothing.
    /// </summary>
    public void GiveItemsFromChest(int droplistID, bool bAllowDeactivation = false) {
        GenerateChest(droplistID, (ItemsStorage chest) => 
        {
            ProcessGivingItems(chest, bAllowDeactivation);
        });
    }

    /// <summary>
    /// Takes items from the front of the chest until it is empty, registering each for one
    /// aggregated popup batch and telling the FPS player. PickUpItem adds with bModifyItem true,
    /// and the loop only ends if that takes the item out of the chest.
    /// </summary>
    private void ProcessGivingItems(ItemsStorage chest, bool bAllowDeactivation = false)
    {
        if (chest != null)
        {
            UI.StartItemsAggregation();

            while (chest.ItemsCount > 0)
            {
                Item item = chest[0];
                int chestItemCount = item.Amount;

                // FISH HACK
                if (bAllowDeactivation && item.Type == Item.Types.BATTERY)
                {
                    item.RequiresActivation = true;
                    item.ActivationsCount = 1;
                }

                UI.RegisterAggregatedItem(item.ID, chestItemCount);

                PickUpItem(item, chest.ServerID);
                FPSPlayer.Instance.OnItemPickup(item, chestItemCount, false);
            }

            UI.FinishItemsAggregationAndShowPopupMessages();
        }
    }

    /// <summary>
    /// Chest without a spawn zone, so zone extras stay out of the drop.
    /// </summary>
    public ItemsStorage GenerateChest(int dropListID, Action<ItemsStorage> callBack = null)
    {
        return GenerateChest(dropListID, -1, callBack);
    }

    /// <summary>
    /// Fills a new storage from the droplist and gives it a storage server ID. The callback
    /// receives the chest, or null when it came out empty. Returns null, without calling the
    /// callback, when the droplist is unknown.
    /// </summary>
    public ItemsStorage GenerateChest(int dropListID, int SpawnRandomizerID, Action<ItemsStorage> callBack) {
        ItemsStorage chest = new ItemsStorage();

        bool bRes = ProcessItems(dropListID, SpawnRandomizerID, (Item item) =>
        {
            chest.AddItem(item, true);
        }, true);

        if (!bRes)
            return null;

        chest.ServerID = Account.GetNewStorageServerID();
        if (callBack != null)
        {
            if (chest.ItemsCount > 0)
            {
                callBack(chest);
            }
            else
            {
                callBack(null);
            }
        }

        return chest;
    }

    /// <summary>
    /// Same generation into a plain list, with non-stacking or expiring stacks split into single
    /// units; null for an unknown droplist.
    /// </summary>
    public List<Item> GenerateItemsList(int dropListID, int SpawnRandomizerID)
    {
        List<Item> Items = new List<Item>();

        bool bRes = ProcessItems(dropListID, SpawnRandomizerID, Items.Add, false);

        if (!bRes)
            return null;

        return Items;
    }

    /// <summary>
    /// Rolls each loot group of a droplist and passes every resulting item to AddItem. Extra items
    /// waiting for SpawnRandomizerID that appear as variants in a group drop first with their exact
    /// counts and add to that group's roll count; each is used by one group only. Unknown droplists
    /// return false; unknown groups are skipped.
    /// </summary>
    private bool ProcessItems(int dropListID, int SpawnRandomizerID, Action<Item> AddItem, bool forChest)
    {
        List<int> dropList = DropListsManager.S.GetDropList(dropListID);
        if (dropList == null)
        {
            Debug.LogError("Wrong droplist id at items generating: " + dropListID);
            return false;
        }

        List<LootGroupVariant> extraVariants = new List<LootGroupVariant>();
        // Taking the extras removes them from ExtraItems even when they match no group.
        List<ExtraItemSpawn> extraItems = GetExtraItems(SpawnRandomizerID);

        for (int i = 0; i < dropList.Count; i++)
        {
            extraVariants.Clear();
            LootGroup group = LootGroupsManager.S.GetLootGroup(dropList[i]);
            if (group == null)
            {
                Debug.LogError("Wrong loot group ID at items generating: " + dropList[i] + " droplist id: " + dropListID);
                continue;
            }

            if (SpawnRandomizerID >= 0)
            {
                for (int j = 0; j < extraItems.Count; j++)
                {
                    ExtraItemSpawn extraItem = extraItems[j];
                    LootGroupVariant var = group.GetSpecificVariant(extraItem.ItemID);

                    if (var != null)
                    {
                        LootGroupVariant newVar = new LootGroupVariant();
                        newVar.EntityID = var.EntityID;
                        newVar.SourceType = var.SourceType;
                        newVar.EntityAmountRange[0] = extraItem.Amount;
                        newVar.EntityAmountRange[1] = extraItem.Amount;
                        extraVariants.Add(newVar);
                        extraItems.RemoveAt(j);
                        j--;
                    }
                }
            }

            // Random.Range with ints excludes the upper bound, hence + 1: a range of 1 to 3 with 2
            // extras rolls 3, 4 or 5 drops; zero or fewer skips the group.
            int dropGroupAmount = UnityEngine.Random.Range(group.DropAmountRange[0] + extraVariants.Count, group.DropAmountRange[1] + extraVariants.Count + 1);
            if (dropGroupAmount <= 0)
            {
                continue;
            }

            for (int j = 0; j < dropGroupAmount; j++)
            {
                LootGroupVariant variant;
                // The first draws use the extras, the rest draw random variants.
                if (j < extraVariants.Count)
                {
                    variant = extraVariants[j];
                }
                else
                {
                    variant = group.GetRandomVariant();
                }

                if (variant != null)
                {
                    Item item = MakeItemFromLootGroupVariant(variant, dropListID);
                    if (item != null && item.Type == Item.Types.BOOK)
                    {
                        BookItem cur_bookItem = (BookItem)item;
                        if (cur_bookItem.IsPartOfSeries)
                        {
                            // Series books get the next part the player does not know; they are
                            // discarded when they require an unstarted series or the part index is
                            // invalid.
                            int bookPartIndex = GameClient.player.PlayerData.GetNextKnownBookPart(cur_bookItem.ID);

                            if (cur_bookItem.RequiredBookID != -1 && GameClient.player.PlayerData.GetLastKnownBookPart(cur_bookItem.RequiredBookID) == -1 ||
                                BookItem.IsValidSeriesPartIndex(cur_bookItem.ID, bookPartIndex) == false)
                            {
                                item = null;
                            }
                            else
                            {
                                cur_bookItem.CurrentSeriesIndex = bookPartIndex;
                            }
                        }
                    }

                    if (item != null)
                    {
                        // List mode splits a stack of 4 into four clones of 1 when the item does
                        // not always stack or expires; chest mode keeps stacks whole.
                        if (!forChest)
                        {
                            if (!item.AlwaysStacks || item.Expires)
                            {
                                if (item.Amount > 1)
                                {
                                    int count = item.Amount;
                                    item.Amount = 1;
                                    for (int k = 0; k < count; k++)
                                    {
                                        AddItem(item.Clone());
                                    }

                                    continue;
                                }
                            }
                        }

                        // workaroud
                        if (!forChest)
                            item = item.Clone();
                        AddItem(item);
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Creates the item for a loot variant with a new server ID and a random amount from the
    /// variant's inclusive range. LIMITS variants are resolved through their limit description to
    /// its real source and capped by PlayerData.CheckItemLimit. Returns null for unknown entries or
    /// an amount of 0 or less.
    /// </summary>
    public Item MakeItemFromLootGroupVariant(LootGroupVariant variant, int dropListID)
    {
		Item item = null;

        ItemLimitDescription itemLimits = null;
        if (variant.SourceType == LootGroupVariant.SourceTypes.LIMITS)
        {
            itemLimits = ItemLimitDescriptions.S.GetItemLimits(variant.EntityID);
            if (itemLimits == null)
            {
                Debug.LogError("Used LIMITED item type, but it is not described: " + variant.EntityID);
                return null;
            }

            // A new variant object, so the loot group's own entry keeps its LIMITS source.
            variant = new LootGroupVariant()
            {
                EntityAmountRange = variant.EntityAmountRange,
                EntityID = variant.EntityID,
                SourceType = itemLimits.Source,
                Weight = variant.Weight
            };
        }

        switch (variant.SourceType)
        {
            case LootGroupVariant.SourceTypes.ARTIFACTS:
                item = ArtifactsDescriptions.S.GetItemByID(variant.EntityID);
                if (item == null)
                {
                    Debug.LogError("Invalid artifact item " + variant.EntityID + " in loot group " + dropListID + "!!!");
                    return null;
                }
                item.sourceType = LootGroupVariant.SourceTypes.ARTIFACTS;
                break;

            case LootGroupVariant.SourceTypes.SHOPS:
                Item itemClone = ShopsManager.S.GetAnyShopItem(variant.EntityID);
                if (itemClone != null)
                {
                    item = itemClone.Clone();
                    item.ShopInfo = null; // No need to copy shop information
                    item.sourceType = LootGroupVariant.SourceTypes.SHOPS;
                }
                else
                {
                    Debug.LogError("Invalid shop item " + variant.EntityID + " in loot group " + dropListID + "!!!");
                    return null;
                }
                break;

            case LootGroupVariant.SourceTypes.TEMPLATES:
                ItemTemplate itemTemplate = ItemTemplatesManager.S.GetItemTemplate(variant.EntityID);
                if (itemTemplate != null)
                {
                    item = itemTemplate.GenerateItem(this);
                    item.sourceType = LootGroupVariant.SourceTypes.TEMPLATES;
                }
                else
                {
                    Debug.LogError("Invalid template item " + variant.EntityID + " in loot group " + dropListID + "!!!");
                    return null;
                }
                break;
        }

        item.ServerID = Account.GetNewItemServerID();
        // E.g. a range of 2 to 4 gives 2, 3 or 4.
        item.Amount = UnityEngine.Random.Range(variant.EntityAmountRange[0], variant.EntityAmountRange[1] + 1);
        if (itemLimits != null)
        {
            item.Amount = GameClient.player.PlayerData.CheckItemLimit(variant.EntityID, item.Amount, itemLimits);
        }

        // 0 amount can appear as a result of resource requirements miscalculations - will cause various errors
        if (item.Amount <= 0)
        {
            return null;
        }

        return item;
    }

    public void PickUpItem(Item item, int chestID) {
        // Adds via addItemToInventory with bModifyItem true and without the server ID generator.
        addItemToInventory(item, true, false);
    }

    /// <summary>
    /// Reports the task through the tasks manager, drops it from the active list and counts an
    /// achievement.
    /// </summary>
    public void ReportCompletedTask(TaskData task)  {
		tasksManager.ReportCompletedTask(task);
        tasksManager.Tasks.Remove(task);
        Statistics.OnAchievement();
    }

    /// <summary>
    /// Hands out a completed challenge's rewards: item rewards one unit at a time, each with a
    /// popup, and skill points with one popup; recipe rewards do nothing here. Returns false unless
    /// the task is COMPLETED.
    /// </summary>
    public bool ReportCompletedChallengeTask(ChallengeTaskData challengeTask) {
        if(challengeTask.State == BaseTaskData.States.COMPLETED) {
            // NOTE: CREATED EVERY TIME FOR NOW
            ChallengeTaskDescriptor descriptor = ChallengeTasksSettings.S.GetDescriptor(challengeTask.ID);
            for(int i = 0; i < descriptor.RewardsList.Count; i++) {
                ChallengeTaskReward reward = descriptor.RewardsList[i];
                switch (reward.Type)
                {
                    case ChallengeTaskReward.RewardTypes.ITEM:
                    {
                            Item rewardItem = ShopsManager.S.GetAnyShopItem(reward.ID);
                            if (rewardItem == null)
                            {
                                rewardItem = ArtifactsDescriptions.S.GetItemByID(reward.ID);
                            }

                            for (int j = 0; j < reward.Amount; j++)
                            {
                                Item itemToAdd = rewardItem.Clone();
                                itemToAdd.Amount = 1;
                                Inventory.AddItem(itemToAdd, true);

                                HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, rewardItem.Title, 1.0f, UIColors.Instance.ItemPickupMessageColor, "Items", rewardItem.IconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
                            }
                        }
                        break;

                    case ChallengeTaskReward.RewardTypes.RECIPE:
                        break;

                    case ChallengeTaskReward.RewardTypes.SKILL_POINTS:
                        {
                            PlayerData.AddSkillPoints(reward.Amount, CommonNetwork.CurrencyChangeReason.QuestComplete);
                            HUD.Instance.ShowPopupMessage(string.Format(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + reward.Amount), 1.0f, UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points", string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
                        }
                        break;
                }
            }
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gives a completed global task's reward item, its amount overridden when
    /// RewardItemAmountOverride is positive, then the reward chest, and reports the achievement.
    /// Returns false unless the task is COMPLETED.
    /// </summary>
    public bool ReportCompletedGlobalTask(GlobalTaskData globalTask) {
        if (globalTask.State == BaseTaskData.States.COMPLETED)
        {
            Item itemToGive = ShopsManager.S.GetAnyShopItem(globalTask.RewardItemID);
            if (itemToGive == null)
            {
                itemToGive = ArtifactsDescriptions.S.GetItemByID(globalTask.RewardItemID);
            }

            itemToGive = itemToGive.Clone();
            int realItemAmount = itemToGive.Amount;
            if (globalTask.RewardItemAmountOverride > 0)
            {
                itemToGive.Amount = globalTask.RewardItemAmountOverride;
            }
            
            HUD hud = HUD.Instance;

            // The popup uses the skill points label; for plasm it shows the value
            // HowManyPlasmaPointsWillBeActuallyAdded returns instead of the raw amount.
            int skillPointsToShow = itemToGive.Amount;
            if (itemToGive.Type == Item.Types.SPECIAL)
            {
                SpecialItem specialItemToGive = (SpecialItem)itemToGive;
                if (specialItemToGive.SpecialType == SpecialItem.Types.PLASM)
                {
                    skillPointsToShow = PlayerData.HowManyPlasmaPointsWillBeActuallyAdded(itemToGive.Amount);
                }
            }

            if (hud != null)
            {
                hud.ShowPopupMessage(string.Format(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + skillPointsToShow), 1.0f, UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points", string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
            }

            addItemToInventory(itemToGive, false, true);
            // The clone's Amount is reset to the catalog value after the addition.
            itemToGive.Amount = realItemAmount;

            if (globalTask.RewardsChest != null)
            {
                UI.StartItemsAggregation();

                for (int i = 0; i < globalTask.RewardsChest.ItemsCount; i++)
                {
                    Item cur_item = globalTask.RewardsChest[i];
                    if (cur_item.Type == Item.Types.BOOK)
                    {
                        BookItem bookItem = (BookItem)cur_item;
                        if (bookItem.IsForced)
                        {
                            UI.ShowItemInformationWindow(cur_item);
                        }
                        else if (hud != null)
                        {
                            hud.RegisterItemMessage(cur_item);
                        }
                    }
                    else if (cur_item.Type == Item.Types.ARTIFACT)
                    {
                        if (hud != null)
                            hud.RegisterItemMessage(cur_item);
                    }

                    addItemToInventory(cur_item, false, true);
                    AutoEquipItem(cur_item);
                    UI.RegisterAggregatedItem(cur_item.ID, cur_item.Amount);
                }

                UI.FinishItemsAggregationAndShowPopupMessages();
            }

            NativeSocialServiceManager.ReportSocialServiceAchievement(globalTask.ID);
            Statistics.OnAchievement();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gives a completed quest's rewards and runs completion effects: skill points, experience and
    /// money cut by the death penalty, the reward chest, removal of quest items, and mode-specific
    /// endings for adventure maps and story or tutorial finales. Returns false unless the task is
    /// COMPLETED.
    /// </summary>
    public bool ReportCompletedQuestTask(QuestTaskData questTask) {
        // Can't complete fully?
        if (questTask.State == BaseTaskData.States.COMPLETED)
        {
            long monetaryReward = questTask.MonetaryReward;
            if (questTask.HasPlayerDiedAfterCompletion)
            {
                // Integer percentage: a reward of 75 with DeathPenalty 33 gives 75 × 33 / 100 =
                // 24, the fraction dropped.
                monetaryReward = monetaryReward * TasksGeneratorSettingsReal.S.DeathPenalty / 100;
            }

            HUD hud = HUD.Instance;

            if (questTask.SkillPointsReward > 0)
            {
                // Generated quests get no popup here.
                PlayerData.AddSkillPoints(questTask.SkillPointsReward, CommonNetwork.CurrencyChangeReason.QuestComplete, !questTask.IsGeneratedQuest);
                if (!questTask.IsGeneratedQuest)
                    hud.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + questTask.SkillPointsReward, 1.0f, UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points", string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
            }
            PlayerData.AddExperience(questTask.ExperienceReward);
            PlayerData.AddMoney(Item.CurrencyTypes.Ingame, monetaryReward);

            if (questTask.RewardsChest != null)
            {
                UI.StartItemsAggregation();

                for (int i = 0; i < questTask.RewardsChest.ItemsCount; i++)
                {
                    Item cur_item = questTask.RewardsChest[i];
                    if (cur_item.Type == Item.Types.SPECIAL)
                    {
                        // Special chest items are applied rather than stored.
                        AddSpecialItem(cur_item, true);
                    }
                    else
                    {
                        if (cur_item.Type == Item.Types.BOOK)
                        {
                            BookItem bookItem = (BookItem)cur_item;
                            if (bookItem.IsForced)
                            {
                                UI.ShowItemInformationWindow(cur_item);
                            }
                            else if (hud != null)
                            {
                                hud.RegisterItemMessage(cur_item);
                            }
                        }
                        else if (cur_item.Type == Item.Types.ARTIFACT)
                        {
                            if (hud != null)
                                hud.RegisterItemMessage(cur_item);
                        }

                        addItemToInventory(cur_item, false, true);
                        AutoEquipItem(cur_item);
                        UI.RegisterAggregatedItem(cur_item.ID, cur_item.Amount);
                    }
                }

                UI.FinishItemsAggregationAndShowPopupMessages();
            }

            // TUTORIAL HACK
            if (UIHilight.Instance != null)
            {
                UIHilight.RemoveFromScene();
            }

            // HACK: REMOVE QUEST ITEMS
            if (questTask.IsGeneratedQuest && questTask.Type == TaskTypes.FIND_ITEM)
            {
                // Generated find-item quests take their TargetObjectsCount target items from the
                // inventory, using the shared tempItemsList as scratch.
                int requiredAmount = questTask.TargetObjectsCount;
                TakePlayerItems(questTask.TargetID, RecipeData.InteractionTypes.DEFAULT, ref tempItemsList, ref requiredAmount);
            }

            // REMOVAL OF THE CUSTOM ITEMS
            QuestTaskDescriptor questDescriptor = QuestTasksSettings.S.GetQuestDescriptor(questTask.ID);
            // Items the quest descriptor lists are removed on completion, each by its count.
            foreach (KeyValuePair<int, int> entry in questDescriptor.ItemsRemovedOnCompletionMap)
            {
                int requiredAmount = entry.Value;
                TakePlayerItems(entry.Key, RecipeData.InteractionTypes.DEFAULT, ref tempItemsList, ref requiredAmount);
            }

            // Adventures mode win task
            if (GlobalPlayerData.S.CurrentGameMode == CommonNetwork.GameModes.ADVENTURE)
            {
                List<QuestTaskDescriptor> descriptorsList = QuestTasksSettings.S.GetDescriptors(GlobalPlayerData.S.CurrentMapID);
                // A quest is the adventure's last one when no quest descriptor on the current map
                // lists it as required.
                bool bFinalQuest = true;
                if (descriptorsList != null)
                {
                    for (int i = 0; i < descriptorsList.Count; i++)
                    {
                        QuestTaskDescriptor descriptor = descriptorsList[i];

                        // If this descriptor requires the current one
                        if (descriptor.RequiredQuestIDsList.Contains(questTask.ID))
                        {
                            bFinalQuest = false;
                            break;
                        }
                    }
                }

                // Looks like it was the last one
                if (bFinalQuest)
                {
                    // ANALYTICS BEGIN
                    string mapIdentifier = MapIdentifiers.S.GetValue(GlobalPlayerData.S.CurrentMapID);
                    AppsFlyer.TrackEvent("Adventure completion", mapIdentifier);

                    AppMetrica.TempMap.Clear();
                    AppMetrica.TempMap.Add("ID", mapIdentifier);
                    AppMetrica.Instance.ReportEvent("Adventure completion", AppMetrica.TempMap);
                    // ANALYTICS END

                    GlobalPlayerData.S.RegisterCompletedAdventure(GlobalPlayerData.S.CurrentMapID);
                    MapDescription mapDesc = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
                    // The map's adventure points reward and pooled skill points are applied before
                    // the completion window opens; closing it returns to the game menu.
                    GlobalPlayerData.S.AdventurePoints += mapDesc.AdventurePointsReward;
                    GameClient.player.PlayerData.AddPooledSkillPoints();

                    AdventureCompletionWindow.OnClosed = () =>
                    {
                        Useful.ReturnToGameMenu();
                    };

                    UIWindowsManager.OpenWindow<AdventureCompletionWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
                }
            }
            else
            {
                // On story mode / tutorial mode task completion
                bool bStoryMode = GlobalPlayerData.S.IsStoryMode();
                // Story modes, and generated quests in SURVIVAL2, feed completion statistics,
                // split into primary and optional tasks.
                if (bStoryMode || (GlobalPlayerData.S.CurrentGameMode == CommonNetwork.GameModes.SURVIVAL2 && questTask.IsGeneratedQuest))
                {
                    if (questTask.IsPrimaryQuest)
                    {
                        Statistics.OnCompletedMainTask(questTask);
                    }
                    else
                    {
                        Statistics.OnCompletedOptionalTask(questTask);
                    }

                    // Only the final primary quest of a story mode saves a checkpoint here; the
                    // tutorial's also leads into the story mode.
                    if (bStoryMode && questTask.IsPrimaryQuest && questDescriptor.IsFinalPrimaryQuest)
                    {
                        bool bTutorialEnding = GlobalPlayerData.S.CurrentGameMode == CommonNetwork.GameModes.TUTORIAL;

                        if (!bTutorialEnding)
                        {
                            // ANALYTICS REPORT
                            string eventName = GlobalPlayerData.S.CurrentGameMode == CommonNetwork.GameModes.STORY2 ? "Story2 mode completed" : "Story mode completed";
                            AppsFlyer.TrackEvent(eventName, string.Empty);

                            AppMetrica.Instance.ReportEvent(eventName);
                        }

                        if (hud != null)
                        {
                            hud.ShowCheckpointSaveIndicator();
                        }

                        FPSPlayer.Instance.SaveHelperData();
                        GameClient.S.saveData();
                        GameClient.S.SaveCheckpoint(true, true);

                        // Builds the start data for the story mode's first map, with IAP
                        // containers bought for currency and clones of the inventory except
                        // default backpacks, which GivePlayerDefaultItems later moves into the new
                        // game; then loads the start scene asynchronously.
                        Action PrepareAndLoadNewLevel = () =>
                        {
                            UIFade.AddToScene();

                            LoadingScreenController.ResetSavedIndicatorDegrees = true;
                            LoadingScreenController.AddToScene();
                            LoadingScreenController.Instance.PanelDepth = 205;

                            AutoGameModeStartData data = new AutoGameModeStartData();
                            data.MapDescriptor = MapsDescriptions.S.GetFirstMapByMode(CommonNetwork.GameModes.STORY);

                            // CROSS-CURRENCY IAP TRANSFER HACK FOR THE GAME MODE CHANGE - STORE CURRENCY PURCHASED ITEM (CONSUMABLES)
                            PlayerData.CopySynchedIAPContainersMap(data.SynchedIAPContainersMap);

                            data.TransferedInventory = new ItemsStorage();
                            data.TransferedInventory.WeightLimit = int.MaxValue;

                            // Copy tutorial inventory items to the soon to be loaded game mode
                            for (int j = 0; j < Inventory.ItemsCount; j++)
                            {
                                Item itemToMove = Inventory[j];
                                if (itemToMove.Type == Item.Types.BACKPACK)
                                {
                                    BackpackItem backpackItem = (BackpackItem)itemToMove;
                                    if (backpackItem.IsDefault)
                                    {
                                        continue;
                                    }
                                }

                                data.TransferedInventory.AddItem(itemToMove.Clone(), true);
                            }

                            GameLauncher.AutoGameStartData = data;

                            Application.LoadLevelAsync("start");
                        };

                        if (bTutorialEnding)
                        {
                            PlayerData.AddPooledSkillPoints();

                            // Unlock the new game mode(s)
                            GlobalPlayerData.S.IsCurrentTutorialModeCompleted = true;
                            GlobalPlayerData.S.UnlockGameMode(CommonNetwork.GameModes.STORY);

                            // The crystal, skill point and token rewards are paid only on the
                            // first tutorial completion.
                            if (!GlobalPlayerData.S.WasTutorialModeCompleted)
                            {
                                GlobalPlayerData.S.GainCurrency(CommonNetwork.CurrencyType.CRYSTALS, GameSettings.S.TutorialModeFinishingCrystalsReward, CommonNetwork.CurrencyChangeReason.StoryGameFinish);
                                GlobalPlayerData.S.GainCurrency(CommonNetwork.CurrencyType.SKILL_POINTS, GameSettings.S.TutorialModeFinishingSkillPointsReward, CommonNetwork.CurrencyChangeReason.StoryGameFinish);
                                GlobalPlayerData.S.GainCurrency(CommonNetwork.CurrencyType.GOLD_TOKENS, GameSettings.S.TutorialModeFinishingTokensReward, CommonNetwork.CurrencyChangeReason.StoryGameFinish);

                                GlobalPlayerData.S.WasTutorialModeCompleted = true;
                            }

                            GlobalPlayerData.S.SaveData();

                            // HACK - DISABLE TASKBAR
                            UnityEngine.Time.timeScale = 0.0f;
                            // The flashback runs PrepareAndLoadNewLevel when done; only the
                            // tutorial ending schedules it.
                            HUD.Instance.ShowFlashBack("Tutorial", FlashbackTypes.TUTORIAL, PrepareAndLoadNewLevel);
                        }
                    }
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds an artifact to the inventory and reports through PickupArtifactCallback without adding
    /// it again. Returns the inventory copy.
    /// </summary>
    public Item PickupArtifact(int artifactID, Action<ItemsStorage.AdditionStatus> soundCallback) {
        ArtifactItem artifact = ArtifactsDescriptions.S.GetItemByID(artifactID);
        Item item = null;
        ItemsStorage.AdditionStatus status = Inventory.AddItem(artifact, out item, true);
        PickupArtifactCallback(artifact, status, soundCallback, false);
        return item;
    }

    /// <summary>
    /// After a pickup that found room, the FPS player is notified and, with shouldAdd, the item is
    /// added here too and a status mismatch is logged. soundCallback always receives the original
    /// status and must not be null.
    /// </summary>
    public void PickupArtifactCallback(ArtifactItem itemDescriptor, ItemsStorage.AdditionStatus status, Action<ItemsStorage.AdditionStatus> soundCallback, bool shouldAdd) {
        if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE) {
            FPSPlayer.Instance.OnItemPickup(itemDescriptor, 1, true);
            if (shouldAdd && itemDescriptor != null) {
                ItemsStorage.AdditionStatus checkStatus = Inventory.AddItem(itemDescriptor, true);
                if (checkStatus != status) {
                    Debug.LogError("DeSynchronization between server and client on item pickup");
                }
            }
        }

        soundCallback(status);
    }

    /// <summary>
    /// Switches the board to a location when locationID is not negative, refreshes its tasks,
    /// reports them through refreshingCallback and then calls doneCallback.
    /// </summary>
    public void RefreshContractBoard(int locationID, Action<TaskData> refreshingCallback, Action doneCallback) {
        if(locationID >= 0) {
            tasksManager.contractsBoard.SetLocation(locationID);
        }
        tasksManager.contractsBoard.RefreshTasks();
        DoneRefreshingCallback(refreshingCallback);
        if(doneCallback != null) {
            doneCallback();
        }
    }

    /// <summary>
    /// Passes board tasks to the callback: only the first slot when any task on the board is taken,
    /// otherwise every slot up to ContractsLimit.
    /// </summary>
    public void DoneRefreshingCallback(Action<TaskData> refreshingCallback) {
		bool bContainsTakenTasks = tasksManager.contractsBoard.TakenTasksCount > 0;
        for (int i = 0; i < tasksManager.contractsBoard.ContractsLimit; i++)
        {
            TaskData task = tasksManager.contractsBoard[i];
            if (refreshingCallback != null)
            {
                refreshingCallback(task);
            }
			if (bContainsTakenTasks)
			{
                // NOTE: WHY CALL IT TO THE END IF WE NO LONGER NEED THE LOOP?
				break;
			}
        }
    }

    /// <summary>
    /// Equipping takes the collector's capacity and multiplier; current plasm restarts at 0, so
    /// plasm collected before is lost.
    /// </summary>
    public void EquipPlasmCollector(PlasmCollectorItem item)
    {
        PlayerData.MaxPlasm = item.MaxPlasm;
        PlayerData.PlasmMultiplier = item.Multiplicator;
        PlayerData.CurrentPlasm = 0;
    }

    /// <summary>
    /// Unequipping restores the defaults from GameSettings and also empties current plasm.
    /// </summary>
    public void UnEquipPlasmCollector(PlasmCollectorItem item)
    {
        PlayerData.MaxPlasm = GameSettings.S.DefaultPlasmMax;
        PlayerData.PlasmMultiplier = GameSettings.S.DefaultPlasmMultiplier;
        PlayerData.CurrentPlasm = 0;
    }

    /// <summary>
    /// Converts at fixed values from PlayerData regardless of how much plasm is held, then empties
    /// it.
    /// </summary>
    public void ExchangePlasm(PlasmExchangeTypes plasmaExchangeType)
    {
        switch (plasmaExchangeType)
        {
            case PlasmExchangeTypes.EXPERIENCE:
                {
                    PlayerData.AddExperience(PlayerData.PlasmaToExperienceExchangeValue);
                } break;

            case PlasmExchangeTypes.SOFT_CURRENCY:
                {
                    PlayerData.AddMoney(Item.CurrencyTypes.Ingame, PlayerData.PlasmaToSoftCurrencyExchangeValue);
                } break;
        }

        PlayerData.CurrentPlasm = 0;
    }

    /// <summary>
    /// Optionally resets characteristics, then reduces plasma and records the death with its
    /// location and description.
    /// </summary>
    public void Die(int locID, DeathDescription desc, bool bResetCharacterisitcs) {
        if(bResetCharacterisitcs)
        {
            PlayerData.ResetCharacteristics();
        }

        PlayerData.ReducePlasmaAfterDeath();
        PlayerData.AddDeath(locID, desc);
    }

    /// <summary>
    /// Moves the whole inventory into a dropped bag at the given pose and creates a
    /// RECOVER_INVENTORY task with the bag recovery time. Only unequipped non-VIP items decide
    /// whether a bag is made: with none, both results are null. The bag takes the task's UserIndex
    /// as server ID.
    /// </summary>
    public DroppedItemsStorage dropInventoryItems(Vector3 position, Vector3 eulerAngles, out TaskData recoverInventoryTask)
    {
        int inventoryItemsCount = 0;
        for (int i = Inventory.ItemsCount - 1; i >= 0; i--)
        {
            Item inventoryItemToDrop = Inventory[i];
            // VIP ITEM HACK - IF YOU PLACE A VIP - PLACE THE UNNATURAL FOREVER
            // NOTE: CHANGE CHECKS TO SlotID == EquipmentType
            if (inventoryItemToDrop.SlotID == 0 && inventoryItemToDrop.Type != Item.Types.VIP)
            {
                inventoryItemsCount++;
            }
        }

        if (inventoryItemsCount == 0)
        {
            recoverInventoryTask = null;
            return null;
        }

        recoverInventoryTask = new TaskData(this, LoadedLocationID, TaskTypes.RECOVER_INVENTORY, -1, 0);
        recoverInventoryTask.TimeLimit = GameSettings.S.PlayerBagRecoveryTime;
        recoverInventoryTask.UserIndex = FPSPlayer.Instance.getAvailableDroppedInventoryIndex();

        DroppedItemsStorage storage = new DroppedItemsStorage();
        storage.WeightLimit = int.MaxValue;
        storage.SpawnPosition = position;
        storage.EulerAngles = eulerAngles;
        storage.ServerID = recoverInventoryTask.UserIndex;

        // The second pass adds every inventory item, equipped and VIP ones included.
        for (int i = Inventory.ItemsCount - 1; i >= 0; i--)
        {
            Item inventoryItemToDrop = Inventory[i];
            storage.AddItem(inventoryItemToDrop, true);
        }

        tasksManager.AddTask(recoverInventoryTask);

        Debug.Log("Player dropped " + storage.ItemsCount + " inventory items");

        return storage;
    }

    /// <summary>
    /// Special items are applied and, with bModifyItem, zeroed; others are added to the inventory,
    /// with a new server ID when bGenerateServerID is set.
    /// </summary>
    private void addItemToInventory(Item item, bool bModifyItem, bool bGenerateServerID) {
        if(item.Type == Item.Types.SPECIAL) {
            AddSpecialItem(item);

            if(bModifyItem)
                item.Amount = 0;
        } else if(bGenerateServerID) {
            Item addedItem = null;
            Inventory.AddItem(item, out addedItem, bModifyItem, Account.GetNewItemServerID);
        } else {
            Inventory.AddItem(item, bModifyItem);
        }
    }

    /// <summary>
    /// Applies a special item by kind: extensions are installed; currencies, experience and plasm
    /// are credited by item.Amount. fromInApp marks crystals, tokens and skill points as IAP
    /// purchases instead of quest rewards. Kinds not listed do nothing.
    /// </summary>
    public void AddSpecialItem(Item item, bool bShowPopupMessage = false, bool bChangeStatistics = true, bool fromInApp = false)
    {
        SpecialItem specialItem = (SpecialItem)item;

        switch (specialItem.SpecialType)
        {
            case SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION:
            case SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION:
                {
                    installExtension(specialItem);
                } break;

            case SpecialItem.Types.CRYSTALS:
                {
                    PlayerData.AddCrystals(item.Amount, fromInApp ? CommonNetwork.CurrencyChangeReason.IAPPurchase : CommonNetwork.CurrencyChangeReason.QuestComplete, bShowPopupMessage);
                } break;

            case SpecialItem.Types.EXPERIENCE:
                {
                    PlayerData.AddExperience(item.Amount);
                } break;

            case SpecialItem.Types.GOLD_TOKENS:
                {
                    PlayerData.AddGoldTokens(item.Amount, fromInApp ? CommonNetwork.CurrencyChangeReason.IAPPurchase : CommonNetwork.CurrencyChangeReason.QuestComplete, bShowPopupMessage);
                } break;

            case SpecialItem.Types.HARD_CURRENCY:
                {
                    PlayerData.AddMoney(Item.CurrencyTypes.Real, item.Amount);
                } break;

            case SpecialItem.Types.PLASM:
                {
                    PlayerData.AddPlasm(item.Amount);
                } break;

            case SpecialItem.Types.SKILL_POINTS:
                {
                    PlayerData.AddSkillPoints(item.Amount, fromInApp ? CommonNetwork.CurrencyChangeReason.IAPPurchase : CommonNetwork.CurrencyChangeReason.QuestComplete, false, bChangeStatistics);
                    // SPECIAL WORKAROUND FOR POOLING - as these skill points are pooled actually

                    if (HUD.Instance != null && bShowPopupMessage)
                        HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + item.Amount, 1.0f, UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points", string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT);
                } break;

            case SpecialItem.Types.SOFT_CURRENCY:
                {
                    PlayerData.AddMoney(Item.CurrencyTypes.Ingame, item.Amount);
                } break;
        }
    }

    /// <summary>
    /// Records the extension in PlayerData, which DoesPlayerHaveEnoughCollectiblesForPurchase
    /// checks, then upgrades the first matching device in the inventory if there is one: detector
    /// extensions add interference resistance, pelengation distance and supported anomaly and
    /// monster IDs without duplicates; collector extensions raise MaxPlasm.
    /// </summary>
    private void installExtension(SpecialItem specialItem)
    {
        switch(specialItem.SpecialType)
        {
            case SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION:
                {
                    PlayerData.RegisterInstalledExtension(specialItem.ID);

                    // Secondary check
                    List<Item> itemCopies = Inventory.GetItemsByType(Item.Types.ANOMALY_DETECTOR);
                    if (itemCopies != null && itemCopies.Count > 0)
                    {
                        AnomalyDetectorItem anomalyDetectorItem = (AnomalyDetectorItem)itemCopies[0];
                        if (anomalyDetectorItem != null)
                        {
                            if (specialItem.DoesAnomalyDetectorResistInterference)
                            {
                                anomalyDetectorItem.DoesResistInterference = true;
                            }

                            // Distance boosts add up across extensions.
                            anomalyDetectorItem.PelengationDistance += specialItem.AnomalyDetectorPelengationDistanceBoost;
                            for (int i = 0; i < specialItem.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Count; i++)
                            {
                                int anomalyPropertyID = specialItem.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers[i];
                                if (!anomalyDetectorItem.SupportedAnomalyPropertyIdentifiers.Contains(anomalyPropertyID))
                                {
                                    anomalyDetectorItem.SupportedAnomalyPropertyIdentifiers.Add(anomalyPropertyID);
                                }
                            }

                            for (int i = 0; i < specialItem.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Count; i++)
                            {
                                int monsterID = specialItem.AnomalyDetectorAdditionalSupportedMonsterIdentifiers[i];
                                if (!anomalyDetectorItem.SupportedMonsterIdentifiers.Contains(monsterID))
                                {
                                    anomalyDetectorItem.SupportedMonsterIdentifiers.Add(monsterID);
                                }
                            }
                        }
                    }
                } break;

            case SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION:
                {
                    PlayerData.RegisterInstalledExtension(specialItem.ID);

                    // Secondary check
                    List<Item> itemCopies = Inventory.GetItemsByType(Item.Types.PLASM_COLLECTOR);
                    if (itemCopies != null && itemCopies.Count > 0)
                    {
                        PlasmCollectorItem plasmCollectorItem = (PlasmCollectorItem)itemCopies[0];
                        if (plasmCollectorItem != null)
                        {
                            plasmCollectorItem.MaxPlasm += specialItem.PlasmaCollectorLimitBoost;
                        }
                    }
                } break;
        }
    }

    /// <summary>
    /// A spawned scene object kept with its kind so it can be saved and respawned. Its record is a
    /// version byte, a type byte, the factory data, then position and Euler angles.
    /// </summary>
    public class SpecialObject {
        public SpecialObjectType type;
        /// <summary>
        /// Written first in every record; Load reads it into a local without using it.
        /// </summary>
        private byte version = 0;

        public SpecialObject() {
            go = null;
            type = SpecialObjectType.None;
        }

        public SpecialObject(GameObject go, SpecialObjectType type) {
            this.go = go;
            this.type = type;
        }

        public GameObject go;

        /// <summary>
        /// A None entry writes only its two header bytes; Load returns false after reading those
        /// two, so the stream stays aligned for the next record.
        /// </summary>
        public void Save(BinaryWriter writer) {
            writer.Write(version);
            writer.Write((byte)type);
            if (type == SpecialObjectType.None) {
                Debug.LogError("Used unsupported special object type: none. Save might be corrupted");
                return;
            }

            SpecialSpawnFactory.Save(go, type, writer);
            Transform t = go.transform;
            UsefulServer.SerializeVector3(writer, t.position);
            UsefulServer.SerializeVector3(writer, t.eulerAngles);
        }

        public bool Load(BinaryReader reader) {
            byte ver = reader.ReadByte();
            type = (SpecialObjectType)reader.ReadByte();
            if (type == SpecialObjectType.None) {
                Debug.LogError("Used unsupported special object type: none. Save might be corrupted");
                return false;
            }
            
            // SpecialSpawnFactory creates the object; the pose is applied afterwards.
            go = SpecialSpawnFactory.Load(type, reader);

            Transform t = go.transform;
            t.position = UsefulServer.DeSerializeVector3(reader);
            t.eulerAngles = UsefulServer.DeSerializeVector3(reader);

            return true;
        }
    }

    /// <summary>
    /// Flushes destroyed objects first so the count written matches the records that follow:
    /// version byte, Int32 count, then the records.
    /// </summary>
    public void SaveSpecialObjects(BinaryWriter writer) {
        FlushSpecialObjects();

        writer.Write(specialObjectsDataVersion);

        int count = SpecialObjects.size;
        writer.Write(count);

        for(int i = 0; i < count; i++) {
            SpecialObjects[i].Save(writer);
        }
    }

    /// <summary>
    /// Appends loaded objects to SpecialObjects without clearing it. A loaded object is parented
    /// through G.S.GetObjectParent when both G.S and MasterSpawner.S exist; otherwise it is
    /// deactivated. Records of type None are read but not added.
    /// </summary>
    public void LoadSpecialObjects(BinaryReader reader) {
        byte ver = reader.ReadByte();
        int count = reader.ReadInt32();
        for(int i = 0; i < count; i++) {
            SpecialObject st = new SpecialObject();

            if(st.Load(reader)) {
                SpecialObjects.Add(st);

                if (G.S != null && MasterSpawner.S != null) {
                    st.go.transform.parent = G.S.GetObjectParent(st.go);
                } else {
                    st.go.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// None is rejected, matching Save and Load, which cannot carry it.
    /// </summary>
    public void RegisterSpecialObject(GameObject obj, SpecialObjectType type) {
        if (type == SpecialObjectType.None) {
			Debug.LogError("Type None is not supported for Special Objects");
			return;
        }

        this.SpecialObjects.Add(new SpecialObject(obj, type));
    }
    
    /// <summary>
    /// Unity's overloaded == reports destroyed objects as null, so this drops entries whose object
    /// was destroyed; stepping back keeps the index on the entry that moved up.
    /// </summary>
    public void FlushSpecialObjects() {
        for(int i = 0; i < SpecialObjects.size; i++)
        {
            if(SpecialObjects[i].go == null)
            {
                SpecialObjects.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Destroys every live object and empties the list.
    /// </summary>
    public void DropSpecialObjects() {
        for(int i = 0; i < SpecialObjects.size; i++)
        {
            if(SpecialObjects[i].go != null)
            {
                GameObject.Destroy(SpecialObjects[i].go);
            }
        }
        SpecialObjects.Clear();
    }
}
