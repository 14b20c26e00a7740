/*
 * Drives the HUD's row of craft shortcut buttons and its construction and campfire fuel buttons.
 * checkRecipe filters a recipe and calls ShowCraftShortcutButton, which puts it into the first
 * hidden button of the pooled craftShortcutButtons list. updateNearbyConstructionShortcuts
 * rebuilds the row when the nearby construction type changes: it clears buttons that no longer fit
 * and then fills build, cancel, ad, upgrade, puddle or per-type buttons. Cleared buttons can fly
 * toward RecipesTarget as non-clickable copies, which updateVanishingCraftShortcuts moves by
 * interpolation. updateCampfireFuelButtons fills a second pool from the nearest placeholder, an
 * upgradable block or camp fuel, and processMessage routes HUD messages by their source type.
 */
using System;
using System.Collections.Generic;
using CommonNetwork;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
	/// <summary>
	/// Decides whether a recipe should get a shortcut and shows it if so; returns true only when a
	/// button was shown in this call. Checks run in order: access or favourite, construction mode
	/// (construction blocks only), tutorial gating, item lookup and required level, craftability,
	/// then duplicate check. It also clears the reported flag of a recipe that can no longer be
	/// crafted, so that recipe can be shown again later.
	/// </summary>
	private bool checkRecipe(RecipeData recipe)
	{
		if (!player.CanPlayerAccessRecipe(recipe) && !player.PlayerData.IsRecipeBeingFavourite(recipe.ID))
		{
			return false;
		}
		if (player.PlayerData.IsConstructionMode && recipe.InteractionType != RecipeData.InteractionTypes.CONSTRUCTION_BLOCK)
		{
			return false;
		}
		// In tutorial story mode before the tutorial ends, only the configured always-shown recipe
		// passes, plus recipes mapped to a quest that is active now; a recipe missing from the map
		// is rejected.
		if (!player.PlayerData.IsTutorialOver && globalPlayerData.IsTutorialStoryMode() && recipe.ID != settings.RecipeShortcutAlwaysShownInTutorial)
		{
			int value = -1;
			if (!settings.TutorialQuestsNeededToUnblockShortcutsMap.TryGetValue(recipe.ID, out value) || !player.PlayerData.IsQuestActive(value))
			{
				return false;
			}
		}
		// Looks in the shop catalog first and falls back to artifact descriptions; a recipe whose
		// item is in neither is rejected.
		Item item = shopManager.GetAnyShopItem(recipe.ResultingItemID);
		if (item == null)
		{
			item = artifactsDescriptions.GetItemByID(recipe.ResultingItemID);
		}
		if (item == null || (item.ShopInfo != null && item.ShopInfo.RequiredLevel > player.PlayerData.Level))
		{
			return false;
		}
		bool anyAvailable = false;
		// Construction-block recipes count as craftable without any proximity or ingredient check.
		// For other recipes the && short-circuit runs the collectibles check only when the
		// required construction is nearby.
		bool bCanBeCrafted = recipe.InteractionType == RecipeData.InteractionTypes.CONSTRUCTION_BLOCK || (player.IsPlayerNearRequiredConstruction(recipe) && player.DoesPlayerHaveEnoughCollectiblesForPurchase(item, recipe, out anyAvailable));
		bool bWasReported = player.PlayerData.WasAvailableRecipeReported(recipe.ID);
		bool bShowAnyType = true;
		// bShowAnyType is true, so this passes whenever nothing is nearby (NONE) or the recipe's
		// type equals the nearby type. Example: nearby NONE with recipe STOVE passes; nearby STOVE
		// with recipe WORKBENCH fails.
		if (!bWasReported && bCanBeCrafted && ((nearbyConstructionType == RecipeData.Types.NONE && (bShowAnyType || recipe.Type == nearbyConstructionType)) || (bShowAnyType && recipe.Type == nearbyConstructionType)))
		{
			for (int i = 0; i < craftShortcutButtons.size; i++)
			{
				UICraftShortcutButton shortcutButton = craftShortcutButtons.buffer[i];
				// A normal visible button that already shows the same resulting item blocks this
				// recipe. Buttons whose recipe is ACTIVATION or RECHARGE do not block.
				if (shortcutButton.Visible && shortcutButton.SpecialType == UICraftShortcutButton.SpecialTypes.NONE && shortcutButton.CurrentRecipe.ResultingItemID == recipe.ResultingItemID && shortcutButton.CurrentRecipe.InteractionType != RecipeData.InteractionTypes.ACTIVATION && shortcutButton.CurrentRecipe.InteractionType != RecipeData.InteractionTypes.RECHARGE)
				{
					return false;
				}
			}
			ShowCraftShortcutButton(recipe, item, 8f);
			// ACTIVATION, CONSTRUCTION_BLOCK and RECHARGE recipes are never marked as reported, so
			// later checks can show them again.
			if (recipe.InteractionType != RecipeData.InteractionTypes.ACTIVATION && recipe.InteractionType != RecipeData.InteractionTypes.CONSTRUCTION_BLOCK && recipe.InteractionType != RecipeData.InteractionTypes.RECHARGE)
			{
				player.PlayerData.RegisterAvailableRecipeReport(recipe.ID);
			}
			return true;
		}
		// Clearing the flag once the recipe can't be crafted lets it be shown again after it
		// becomes craftable.
		if (bWasReported && !bCanBeCrafted)
		{
			player.PlayerData.RemoveAvailableRecipeReport(recipe.ID);
		}
		return false;
	}

	/// <summary>
	/// Puts in-progress crafts back into the row: first every crafted item in
	/// player.CraftedItemsMap, then every placeholder whose construction is running and not paused.
	/// It stops at the first false from ShowCraftShortcutButton, which means no hidden button was
	/// free or the construction header is up, so further calls would fail as well.
	/// </summary>
	private void showEntitiesBeingCrafted()
	{
		foreach (KeyValuePair<int, BetterList<CraftedItemData>> item in player.CraftedItemsMap)
		{
			for (int i = 0; i < item.Value.size; i++)
			{
				CraftedItemData craftedItemData = item.Value.buffer[i];
				bool bShown = ShowCraftShortcutButton(craftedItemData.RecipeID, craftedItemData.ItemID, 0f);
				if (!bShown)
				{
					return;
				}
			}
		}
		for (int j = 0; j < ConstructionPlaceholderTrigger.AllPlaceholders.Count; j++)
		{
			ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[j].Placeholder;
			if (placeholder.IsConstructionInProgress() && !placeholder.IsCraftPaused)
			{
				bool bShown = ShowCraftShortcutButton(placeholder.RecipeID, placeholder.ItemID, 0f);
				if (!bShown)
				{
					return;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the shortcut row for a nearby construction type and returns at once while
	/// bBlockNearbyConstructionShortcutsUpdate is set. There are three passes. The first, when
	/// nearby, clears buttons unrelated to the type. The second re-checks matching and special
	/// buttons. The third fills the row with special or per-type shortcuts when nearby, or with
	/// in-progress crafts when the player has left.
	/// </summary>
	private void updateNearbyConstructionShortcuts(RecipeData.Types nearbyConstructionType, bool bPlayerIsNearby)
	{
		if (bBlockNearbyConstructionShortcutsUpdate)
		{
			return;
		}
		// type and type2 are related types that count as matching along with
		// nearbyConstructionType; when left equal to it they add nothing.
		RecipeData.Types type = nearbyConstructionType;
		RecipeData.Types type2 = nearbyConstructionType;
		// A stove also covers campfire and fireplace recipes, a campfire covers fireplace, a
		// fireplace is handled as a campfire, and the two workbenches cover each other. Each case
		// except fireplace needs bPlayerIsNearby to equal the player flag it is compared with.
		// Example: STOVE, nearby true, IsNearStove true matches STOVE, CAMPFIRE and FIREPLACE.
		if (nearbyConstructionType == RecipeData.Types.STOVE && bPlayerIsNearby == player.PlayerData.IsNearStove)
		{
			type = RecipeData.Types.CAMPFIRE;
			type2 = RecipeData.Types.FIREPLACE;
		}
		else if (nearbyConstructionType == RecipeData.Types.CAMPFIRE && bPlayerIsNearby == player.PlayerData.IsNearFireplace)
		{
			type = RecipeData.Types.FIREPLACE;
		}
		else if (nearbyConstructionType == RecipeData.Types.FIREPLACE)
		{
			// Only the parameter changes; type and type2 keep FIREPLACE, so both CAMPFIRE and
			// FIREPLACE recipes match below.
			nearbyConstructionType = RecipeData.Types.CAMPFIRE;
		}
		else if (nearbyConstructionType == RecipeData.Types.METAL_WORKBENCH && bPlayerIsNearby == player.PlayerData.IsNearMetalWorkbench)
		{
			type = RecipeData.Types.WORKBENCH;
		}
		else if (nearbyConstructionType == RecipeData.Types.WORKBENCH && bPlayerIsNearby == player.PlayerData.IsNearMetalWorkbench)
		{
			type = RecipeData.Types.METAL_WORKBENCH;
		}
		if (bPlayerIsNearby)
		{
			for (int i = 0; i < craftShortcutButtons.size; i++)
			{
				UICraftShortcutButton shortcutButton = craftShortcutButtons.buffer[i];
				if (!shortcutButton.Visible)
				{
					continue;
				}
				// Special buttons (build, cancel, ad, upgrade, puddle) are cleared without
				// animation when a construction becomes nearby.
				if (shortcutButton.SpecialType != UICraftShortcutButton.SpecialTypes.NONE)
				{
					shortcutButton.SetData(null, null, 0f);
				}
				else if (!shortcutButton.ProgressBar.Visible && ((shortcutButton.CurrentRecipe.Type != nearbyConstructionType && shortcutButton.CurrentRecipe.Type != type && shortcutButton.CurrentRecipe.Type != type2) || nearbyConstructionType == RecipeData.Types.CONSTRUCTION))
				{
					// Only NONE-type recipes lose their reported flag here, which lets checkRecipe
					// offer them again.
					if (shortcutButton.CurrentRecipe.Type == RecipeData.Types.NONE)
					{
						player.PlayerData.RemoveAvailableRecipeReport(shortcutButton.CurrentRecipe.ID);
					}
					// The flying copy is built before SetData clears the button's recipe and item.
					StartVanishingCraftShortcutAnimation(shortcutButton);
					shortcutButton.SetData(null, null, 0f);
				}
			}
		}
		for (int j = 0; j < craftShortcutButtons.size; j++)
		{
			UICraftShortcutButton shortcutButton = craftShortcutButtons.buffer[j];
			if (!shortcutButton.Visible)
			{
				continue;
			}
			// Matching buttons while nearby are kept and pinned (IsVanishingAllowed false) if the
			// recipe has crafts running or can still be afforded; otherwise they are cleared.
			// After the player leaves, a button with a visible progress bar may vanish, and the
			// rest are cleared.
			if (shortcutButton.SpecialType == UICraftShortcutButton.SpecialTypes.NONE && (shortcutButton.CurrentRecipe.Type == nearbyConstructionType || shortcutButton.CurrentRecipe.Type == type || shortcutButton.CurrentRecipe.Type == type2))
			{
				if (bPlayerIsNearby)
				{
					BetterList<CraftedItemData> craftedItems = null;
					if (!player.CraftedItemsMap.TryGetValue(shortcutButton.CurrentRecipe.ID, out craftedItems))
					{
						craftedItems = null;
					}
					// A recipe with crafts running keeps its button; one with no crafts must still
					// be affordable.
					if (craftedItems == null || craftedItems.size == 0)
					{
						bool anyAvailable = false;
						if (!player.DoesPlayerHaveEnoughCollectiblesForPurchase(null, shortcutButton.CurrentRecipe, out anyAvailable))
						{
							shortcutButton.SetData(null, null, 0f);
							continue;
						}
					}
					shortcutButton.IsVanishingAllowed = false;
				}
				else if (shortcutButton.ProgressBar.Visible)
				{
					shortcutButton.IsVanishingAllowed = true;
				}
				else
				{
					shortcutButton.SetData(null, null, 0f);
				}
				continue;
			}
			// Non-matching buttons are cleared when nearby or when they are special. A puddle
			// shortcut survives only while NearbyConstructionType is PUDDLE and the inventory
			// still holds its item.
			if (bPlayerIsNearby || shortcutButton.SpecialType != UICraftShortcutButton.SpecialTypes.NONE)
			{
				if (shortcutButton.SpecialType == UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT)
				{
					List<Item> puddleItems = ((NearbyConstructionType == RecipeData.Types.PUDDLE) ? player.Inventory.GetItemsByID(shortcutButton.CurrentItem.ID) : null);
					if (puddleItems == null || puddleItems.Count == 0)
					{
						shortcutButton.SetData(null, null, 0f);
					}
				}
				else
				{
					shortcutButton.SetData(null, null, 0f);
				}
			}
		}
		if (bPlayerIsNearby)
		{
			if (nearbyConstructionType == RecipeData.Types.CONSTRUCTION)
			{
				// Each button is detached from CraftShortcutsGroup and then reattached in buffer
				// order. Setting Transform.parent appends the child at the end, so the group's
				// child order ends up following buffer order before the special buttons are
				// assigned from index 0.
				for (int k = 0; k < craftShortcutButtons.size; k++)
				{
					UICraftShortcutButton shortcutButton = craftShortcutButtons.buffer[k];
					shortcutButton.CachedTransform.parent = CraftShortcutsGroup.CachedTransform.parent;
				}
				for (int l = 0; l < craftShortcutButtons.size; l++)
				{
					UICraftShortcutButton shortcutButton = craftShortcutButtons.buffer[l];
					shortcutButton.CachedTransform.parent = CraftShortcutsGroup.CachedTransform;
				}
				int buttonIndex = 0;
				// A cancel button appears only when the nearest placeholder has
				// ManualPlaceholderRecipeID -1. It takes index 0 and moves the build button to
				// index 1.
				if ((UnityEngine.Object)nearestPlaceholderTrigger != (UnityEngine.Object)null && nearestPlaceholderTrigger.ManualPlaceholderRecipeID == -1)
				{
					UICraftShortcutButton cancelButton = craftShortcutButtons.buffer[buttonIndex];
					cancelButton.SetCustomData(UICraftShortcutButton.SpecialTypes.BUILD_CANCEL_BUTTON, 0f, null, null);
					buttonIndex++;
				}
				UICraftShortcutButton buildButton = craftShortcutButtons.buffer[buttonIndex];
				buildButton.SetCustomData(UICraftShortcutButton.SpecialTypes.BUILD_BUTTON, nearestPlaceholderTrigger.Placeholder.Recipe.GetActualCraftTime(1f), null, null);
				buttonIndex++;
				// Outside HARDCORE mode and for non-bonus recipes, the ad button is offered when
				// any ingredient's total on the placeholder is below its required amount.
				if (globalPlayerData.CurrentGameMode != GameModes.HARDCORE && (UnityEngine.Object)nearestPlaceholderTrigger != (UnityEngine.Object)null && nearestPlaceholderTrigger.Placeholder != null && !nearestPlaceholderTrigger.Placeholder.Recipe.IsBonusRecipe)
				{
					bool bIngredientsMissing = false;
					foreach (KeyValuePair<int, int> requiredIngredients in nearestPlaceholderTrigger.Placeholder.Recipe.RequiredIngredientsMap)
					{
						int requiredAmount = requiredIngredients.Value;
						int totalAmount = nearestPlaceholderTrigger.Placeholder.GetTotalAmount(requiredIngredients.Key, true, true);
						if (totalAmount < requiredAmount)
						{
							bIngredientsMissing = true;
							break;
						}
					}
					if (bIngredientsMissing)
					{
						bool bCanShowAd = false;
						TimeSpan retryTimeout = TimeSpan.Zero;
						if (GameClient.AreAdsAllowed)
						{
							// All must hold: server time synced at least once, Unity Ads
							// initialized, the client able to show an ad, and the player's
							// BONUS_MATERIAL ad check passing.
							bCanShowAd = Useful.WasServerTimeEverSyncked() && GameLauncher.IsUnityAdsInitialized && GameClient.S.CanShowAdvertisement(true) && player.PlayerData.CanShowAd(AdActionTypes.BONUS_MATERIAL, out retryTimeout);
						}
						if (bCanShowAd)
						{
							UICraftShortcutButton adButton = craftShortcutButtons.buffer[buttonIndex];
							adButton.SetCustomData(UICraftShortcutButton.SpecialTypes.MATERIAL_FOR_AD_BUTTON, 0f, null, null);
							buttonIndex++;
						}
					}
				}
				CraftShortcutsGroup.Reposition(true);
			}
			else if (NearbyConstructionType == RecipeData.Types.CONSTRUCTION_BLOCK_UPGRADE)
			{
				// The upgrade button always takes index 0 and shows the craft time of the nearest
				// upgradable block's upgrade recipe.
				UICraftShortcutButton upgradeButton = craftShortcutButtons.buffer[0];
				RecipeData recipeData = recipesManager[nearestUpgradableConstructionBlock.UpgradeRecipeID];
				upgradeButton.SetCustomData(UICraftShortcutButton.SpecialTypes.UPGRADE_BUTTON, recipeData.GetActualCraftTime(1f), null, null);
				CraftShortcutsGroup.Reposition(true);
			}
			else if (nearbyConstructionType == RecipeData.Types.PUDDLE)
			{
				// The zone type picks the exchange map and header key; other zone types leave the
				// map null, so no puddle buttons are added. Each key is looked up in the
				// inventory, and each value is resolved as a shop item for the button.
				bool bPuddleShortcutsShown = false;
				Dictionary<int, int> exchangeMap = null;
				string headerKey = string.Empty;
				switch (FPSPlayer.Instance.PuddleZoneType)
				{
				case WaterFreeZoneTrigger.ZoneTypes.ACID:
					exchangeMap = settings.AcidPuddleExchangeMap;
					headerKey = "UI/HUD/CollectAcid";
					break;
				case WaterFreeZoneTrigger.ZoneTypes.WATER:
					exchangeMap = settings.WaterPuddleExhchangeMap;
					headerKey = "UI/HUD/GatherWater";
					break;
				}
				if (exchangeMap != null)
				{
					foreach (KeyValuePair<int, int> item in exchangeMap)
					{
						UICraftShortcutButton freeButton = null;
						bool bAlreadyShown = false;
						// One scan per entry finds whether a puddle button for this key is already
						// visible and remembers the first hidden button. The entry is skipped if
						// it is already shown or no button is free.
						for (int m = 0; m < craftShortcutButtons.size; m++)
						{
							UICraftShortcutButton shortcutButton = craftShortcutButtons.buffer[m];
							if (shortcutButton.Visible)
							{
								if (shortcutButton.SpecialType == UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT && shortcutButton.CurrentItem.ID == item.Key)
								{
									bAlreadyShown = true;
									break;
								}
							}
							else if (freeButton == null)
							{
								freeButton = shortcutButton;
							}
						}
						if (bAlreadyShown || !(freeButton != null))
						{
							continue;
						}
						List<Item> itemsByID = player.Inventory.GetItemsByID(item.Key);
						if (itemsByID != null && itemsByID.Count > 0)
						{
							Item anyShopItem = shopManager.GetAnyShopItem(item.Value);
							freeButton.SetCustomData(UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT, 0f, itemsByID[0], anyShopItem);
							bPuddleShortcutsShown = true;
						}
					}
				}
				// The header is set and shown only if at least one puddle button was added in this
				// call.
				if (bPuddleShortcutsShown)
				{
					CraftHeaderLabel.text = locale.Get(headerKey);
					CraftHeaderLabel.Visible = true;
					CraftShortcutsGroup.Reposition(true);
				}
			}
			else
			{
				// Shows recipes of the nearby type and of each distinct related type; each call
				// stops on its own once buttons run out.
				showConstructionShortcuts(nearbyConstructionType);
				if (type != nearbyConstructionType)
				{
					showConstructionShortcuts(type);
				}
				if (type2 != nearbyConstructionType)
				{
					showConstructionShortcuts(type2);
				}
			}
		}
		else
		{
			showEntitiesBeingCrafted();
		}
	}

	/// <summary>
	/// Shows the recipes of one construction type, skipping those neither accessible nor favourite.
	/// Affordable recipes are shown at once. An unaffordable one is shown only for a non-blocking
	/// craft type, when the recipe has an entry in CraftedItemsMap and a crafted item's
	/// NearestLinkedEntityPosition equals the position of the closest construction of that type.
	/// The loop stops at the first failed show.
	/// </summary>
	private void showConstructionShortcuts(RecipeData.Types constructionType)
	{
		BetterList<RecipeData> recipes = null;
		if (!recipesManager.TypeRecipesMap.TryGetValue(constructionType, out recipes))
		{
			return;
		}
		bool bNonBlockingCraft = !RecipeData.IsBlockingCraftType(constructionType);
		float distance = 0f;
		UnityEngine.Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < recipes.size; i++)
		{
			RecipeData recipeData = recipes.buffer[i];
			if (!player.CanPlayerAccessRecipe(recipeData) && !player.PlayerData.IsRecipeBeingFavourite(recipeData.ID))
			{
				continue;
			}
			bool anyAvailable = false;
			if (!player.DoesPlayerHaveEnoughCollectiblesForPurchase(null, recipeData, out anyAvailable))
			{
				BetterList<CraftedItemData> craftedItems = null;
				if (!bNonBlockingCraft || !player.CraftedItemsMap.TryGetValue(recipeData.ID, out craftedItems))
				{
					continue;
				}
				if (craftedItems != null)
				{
					bool bLinkedEntityNearby = false;
					for (int j = 0; j < craftedItems.size; j++)
					{
						CraftedItemData craftedItemData = craftedItems.buffer[j];
						// Unity's Vector3 == compares with a small tolerance. Recipe types not
						// listed here leave bLinkedEntityNearby false, so such recipes are
						// skipped.
						switch (recipeData.Type)
						{
						case RecipeData.Types.CAMPFIRE:
						{
							float campfireDistance;
							ICampfireConstruction closestCampfire = player.PlayerData.GetClosestCampfire(position, false, out campfireDistance);
							if (closestCampfire != null && closestCampfire.CachedTransform.position == craftedItemData.NearestLinkedEntityPosition)
							{
								bLinkedEntityNearby = true;
							}
							break;
						}
						case RecipeData.Types.FIREPLACE:
						{
							float fireplaceDistance;
							ICampfireConstruction closestFireplace = player.PlayerData.GetClosestFireplace(position, false, out fireplaceDistance);
							if (closestFireplace != null && closestFireplace.CachedTransform.position == craftedItemData.NearestLinkedEntityPosition)
							{
								bLinkedEntityNearby = true;
							}
							break;
						}
						case RecipeData.Types.FUMATORY:
						{
							Fumatory fumatory = Fumatory.GetNearest(position, false, out distance);
							if (fumatory != null && fumatory.CachedTransform.position == craftedItemData.NearestLinkedEntityPosition)
							{
								bLinkedEntityNearby = true;
							}
							break;
						}
						case RecipeData.Types.LAB_BENCH:
						{
							LabBench labBench = LabBench.GetNearest(position, false, out distance);
							if (labBench != null && labBench.CachedTransform.position == craftedItemData.NearestLinkedEntityPosition)
							{
								bLinkedEntityNearby = true;
							}
							break;
						}
						case RecipeData.Types.POT_STILL:
						{
							PotStill potStill = PotStill.GetNearest(position, false, out distance);
							if (potStill != null && potStill.CachedTransform.position == craftedItemData.NearestLinkedEntityPosition)
							{
								bLinkedEntityNearby = true;
							}
							break;
						}
						case RecipeData.Types.STOVE:
						{
							Stove stove = Stove.GetNearest(position, false, out distance);
							if (stove != null && stove.CachedTransform.position == craftedItemData.NearestLinkedEntityPosition)
							{
								bLinkedEntityNearby = true;
							}
							break;
						}
						}
					}
					if (!bLinkedEntityNearby)
					{
						continue;
					}
				}
			}
			// bPreventVanishing pins these shortcuts while the player stays near the construction.
			bool bShown = ShowCraftShortcutButton(recipeData.ID, recipeData.ResultingItemID, 0f, true);
			if (!bShown)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Resolves the recipe from recipesManager and the item from the shop catalog, falling back to
	/// artifact descriptions, then hands both to the overload below.
	/// </summary>
	public bool ShowCraftShortcutButton(int recipeID, int itemID, float visibilityTime, bool bPreventVanishing = false)
	{
		RecipeData recipe = recipesManager[recipeID];
		Item shopItem = shopManager.GetAnyShopItem(itemID);
		if (shopItem == null)
		{
			shopItem = artifactsDescriptions.GetItemByID(itemID);
		}
		return ShowCraftShortcutButton(recipe, shopItem, visibilityTime, bPreventVanishing);
	}

	/// <summary>
	/// Puts a recipe into the first hidden button. It returns false when the construction header is
	/// visible or no button is hidden. It returns true without any change when a normal visible
	/// button with the same interaction type already shows the same recipe ID or item ID. Once the
	/// visible count reaches HUDDesiredCraftShortcutsLimit, one visible non-puddle button gets
	/// AllowVanishing. The pool size is the only hard cap.
	/// </summary>
	public bool ShowCraftShortcutButton(RecipeData recipe, Item item, float visibilityTime = 0f, bool bPreventVanishing = false)
	{
		if (ConstructionHeaderLabel.Visible)
		{
			return false;
		}
		int freeIndex = -1;
		int visibleCount = 0;
		for (int i = 0; i < craftShortcutButtons.size; i++)
		{
			UICraftShortcutButton shortcutButton = craftShortcutButtons.buffer[i];
			if (shortcutButton.Visible)
			{
				visibleCount++;
				if (shortcutButton.SpecialType == UICraftShortcutButton.SpecialTypes.NONE && shortcutButton.CurrentRecipe.InteractionType == recipe.InteractionType && (shortcutButton.CurrentRecipe.ID == recipe.ID || shortcutButton.CurrentItem.ID == item.ID))
				{
					return true;
				}
			}
			else
			{
				if (freeIndex != -1)
				{
					continue;
				}
				freeIndex = i;
			}
		}
		if (freeIndex != -1)
		{
			int shortcutsLimit = settings.HUDDesiredCraftShortcutsLimit;
			if (visibleCount >= shortcutsLimit)
			{
				UICraftShortcutButton oldestButton = null;
				for (int j = 0; j < craftShortcutButtons.size; j++)
				{
					UICraftShortcutButton shortcutButton = craftShortcutButtons.buffer[j];
					// The first candidate is taken, and it is replaced only when both it and the
					// new one have a nonzero VanishingTime and the new one is smaller. Example:
					// times 5, 0, 3 give 5, then 0 is passed over, then 3 replaces 5.
					if (shortcutButton.Visible && shortcutButton.SpecialType != UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT && (oldestButton == null || (oldestButton.VanishingTime != 0f && shortcutButton.VanishingTime != 0f && shortcutButton.VanishingTime < oldestButton.VanishingTime)))
					{
						oldestButton = shortcutButton;
					}
				}
				if (oldestButton != null)
				{
					oldestButton.AllowVanishing = true;
				}
			}
			UICraftShortcutButton freeButton = craftShortcutButtons.buffer[freeIndex];
			freeButton.SetData(recipe, item, visibilityTime);
			if (bPreventVanishing)
			{
				freeButton.IsVanishingAllowed = false;
			}
			updateCraftHeaderText();
			CraftHeaderLabel.Visible = true;
		}
		return freeIndex != -1;
	}

	/// <summary>
	/// Takes the given button out of the group during Reposition so the others close the gap, then
	/// puts it back. The header stays visible only if some other button is visible; the button's
	/// own Visible flag is not changed here.
	/// </summary>
	public void HideCraftShortcutButton(UICraftShortcutButton shortcutButton)
	{
		int visibleCount = 0;
		for (int i = 0; i < craftShortcutButtons.size; i++)
		{
			UICraftShortcutButton button = craftShortcutButtons.buffer[i];
			if (button == shortcutButton)
			{
				button.CachedTransform.parent = CraftShortcutsGroup.CachedTransform.parent;
				CraftShortcutsGroup.Reposition(true);
				button.CachedTransform.parent = CraftShortcutsGroup.CachedTransform;
			}
			else if (button.Visible)
			{
				visibleCount++;
			}
		}
		updateCraftHeaderText();
		CraftHeaderLabel.Visible = visibleCount > 0;
	}

	/// <summary>
	/// Picks the header key: the puddle zone type selects the acid or water key, and any other
	/// nearby type uses the general craft header.
	/// </summary>
	private void updateCraftHeaderText()
	{
		string text = string.Empty;
		if (nearbyConstructionType == RecipeData.Types.PUDDLE)
		{
			switch (FPSPlayer.Instance.PuddleZoneType)
			{
			case WaterFreeZoneTrigger.ZoneTypes.ACID:
				text = "UI/HUD/CollectAcid";
				break;
			case WaterFreeZoneTrigger.ZoneTypes.WATER:
				text = "UI/HUD/GatherWater";
				break;
			}
		}
		else
		{
			text = "UI/HUD/CraftHeader";
		}
		CraftHeaderLabel.text = locale.Get(text);
	}

	/// <summary>
	/// Starts a copy of a button flying to RecipesTarget; nothing happens in construction mode. It
	/// reuses the first hidden copy or creates a new non-clickable one whose interpolator runs from
	/// 0 to 1. The start point is the button's local position plus its parent's local position, so
	/// it is expressed in the same space as RecipesTarget.
	/// </summary>
	public void StartVanishingCraftShortcutAnimation(UICraftShortcutButton shortcutButton)
	{
		if (!player.PlayerData.IsConstructionMode)
		{
			UICraftShortcutButton animatedButton = null;
			for (int i = 0; i < animatedCraftShortcutButtons.size; i++)
			{
				UICraftShortcutButton button = animatedCraftShortcutButtons.buffer[i];
				if (!button.Visible)
				{
					animatedButton = button;
					break;
				}
			}
			if ((UnityEngine.Object)animatedButton == (UnityEngine.Object)null)
			{
				animatedButton = UI.AddUIObject<UICraftShortcutButton>(RecipesTarget.parent.gameObject, CraftShortcutPrefab);
				animatedButton.IsClickable = false;
				animatedButton.Interpolator = new CustomInterpolator(settings.HUDCraftShortcutVanishingAnimationTime, 0f, 1f, true);
				animatedCraftShortcutButtons.Add(animatedButton);
			}
			animatedButton.SetData(shortcutButton.CurrentRecipe, shortcutButton.CurrentItem, 0f);
			UI.RepositionXY(animatedButton, shortcutButton.CachedTransform.localPosition.x, shortcutButton.CachedTransform.localPosition.y, true);
			Transform parent = shortcutButton.CachedTransform.parent;
			animatedButton.AnimationStartPosition.x = shortcutButton.CachedTransform.localPosition.x + parent.localPosition.x;
			animatedButton.AnimationStartPosition.y = shortcutButton.CachedTransform.localPosition.y + parent.localPosition.y;
			// a is the absolute vertical distance, and the duration is the base time scaled by
			// total distance over vertical distance. Example: offsets dx 30 and dy 40 give
			// magnitude 50 and a 40, so the duration is base time × 1.25.
			float a = Mathf.Sqrt((animatedButton.AnimationStartPosition.y - RecipesTarget.localPosition.y) * (animatedButton.AnimationStartPosition.y - RecipesTarget.localPosition.y));
			float magnitude = new Vector2(animatedButton.AnimationStartPosition.x - RecipesTarget.localPosition.x, animatedButton.AnimationStartPosition.y - RecipesTarget.localPosition.y).magnitude;
			animatedButton.Interpolator.Duration = settings.HUDCraftShortcutVanishingAnimationTime * (magnitude / a);
			animatedButton.Interpolator.Start();
			animatedButton.Visible = true;
			// The filter limits this first update to the new copy so it is placed at its start
			// position right away.
			updateVanishingCraftShortcuts(animatedButton);
		}
	}

	/// <summary>
	/// Moves each visible copy, or only filter when it is given, along a straight line from
	/// AnimationStartPosition to RecipesTarget by the interpolator value. When the interpolator
	/// stops, the copy is hidden and recipesButtonInterpolator is started if it is not already
	/// running.
	/// </summary>
	private void updateVanishingCraftShortcuts(UICraftShortcutButton filter = null)
	{
		for (int i = 0; i < animatedCraftShortcutButtons.size; i++)
		{
			UICraftShortcutButton animatedButton = animatedCraftShortcutButtons.buffer[i];
			if (!animatedButton.Visible || ((UnityEngine.Object)filter != (UnityEngine.Object)null && (UnityEngine.Object)filter != (UnityEngine.Object)animatedButton))
			{
				continue;
			}
			Vector2 value = animatedButton.CachedTransform.localPosition;
			float time = animatedButton.Interpolator.GetValue(0f);
			value.x = animatedButton.AnimationStartPosition.x + (RecipesTarget.localPosition.x - animatedButton.AnimationStartPosition.x) * time;
			value.y = animatedButton.AnimationStartPosition.y + (RecipesTarget.localPosition.y - animatedButton.AnimationStartPosition.y) * time;
			UI.RepositionXY(animatedButton, value.x, value.y, true);
			if (!animatedButton.Interpolator.IsActive)
			{
				animatedButton.Visible = false;
				if (!recipesButtonInterpolator.IsActive)
				{
					recipesButtonInterpolator.Start();
				}
			}
		}
	}

	/// <summary>
	/// Fills campfireFuelButtons in one of three exclusive modes, in priority order: ingredients of
	/// the nearest placeholder, an upgrade check for the nearest upgradable block, or camp fuel
	/// from the inventory. Buttons left unused are hidden at the end.
	/// </summary>
	public void updateCampfireFuelButtons()
	{
		int buttonIndex = 0;
		ConstructionActionsLabel.Visible = true && (UnityEngine.Object)ConstructionPlaceholderTrigger.NearestPlaceholder != (UnityEngine.Object)null;
		ConstructionHeaderLabel.Visible = true && (UnityEngine.Object)ConstructionPlaceholderTrigger.NearestPlaceholder != (UnityEngine.Object)null;
		if ((UnityEngine.Object)ConstructionPlaceholderTrigger.NearestPlaceholder != (UnityEngine.Object)null)
		{
			bool bAllIngredientsAdded = true;
			bConstructionCanBeBuilt = true;
			ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.NearestPlaceholder.Placeholder;
			// For bonus recipes the header is hidden and the placeholder is never built from here,
			// because bAllIngredientsAdded stays false.
			if (placeholder.Recipe.IsBonusRecipe)
			{
				bAllIngredientsAdded = false;
				ConstructionHeaderLabel.Visible = false;
			}
			Item anyShopItem = shopManager.GetAnyShopItem(placeholder.Recipe.ResultingItemID);
			string text = locale.Get("UI/HUD/CraftHeader");
			// Drops the last two characters of the localized header and appends the item title and
			// a colon; a 10-character header keeps its first 8.
			ConstructionActionsLabel.text = text.Substring(0, text.Length - 2) + " " + anyShopItem.Title + ":";
			foreach (KeyValuePair<int, int> requiredIngredients in placeholder.Recipe.RequiredIngredientsMap)
			{
				UICustomButton fuelButton = campfireFuelButtons.buffer[buttonIndex];
				Item ingredientItem = shopManager.GetAnyShopItem(requiredIngredients.Key);
				if (ingredientItem == null)
				{
					ingredientItem = artifactsDescriptions.GetItemByID(requiredIngredients.Key);
				}
				if (ingredientItem != null)
				{
					int requiredAmount = requiredIngredients.Value;
					int addedAmount = placeholder.GetTotalAmount(requiredIngredients.Key, true, true);
					int inventoryAmount = player.Inventory.GetTotalAmount(ingredientItem.ID, true, true);
					string buttonText = string.Empty;
					CampfireFuelButtonStates buttonState = CampfireFuelButtonStates.DEFAULT;
					// Three states, with colours closed by [-]. Below the required amount with
					// some in the inventory, only the required number is coloured. Below with
					// none, the whole text is coloured. When met, the added colour is used.
					// Example: required 5, added 2, inventory 3 gives INGREDIENTS_CAN_BE_ADDED.
					if (addedAmount < requiredAmount)
					{
						if (inventoryAmount > 0)
						{
							buttonText = addedAmount + " / " + encodedInsufficientAmountColor + requiredAmount + "[-]";
							buttonState = CampfireFuelButtonStates.INGREDIENTS_CAN_BE_ADDED;
						}
						else
						{
							buttonText = encodedInsufficientAmountColor + addedAmount + " / " + requiredAmount + "[-]";
							buttonState = CampfireFuelButtonStates.NO_INGREDIENTS;
						}
					}
					else
					{
						buttonText = encodedAllIngredientsAddedColor + addedAmount + " / " + requiredAmount + "[-]";
						buttonState = CampfireFuelButtonStates.INGREDIENTS_ADDED;
					}
					// inventoryItems is null when the ingredient is already met, so an optimal
					// recipe is looked up both then and when the inventory holds none of it.
					List<Item> inventoryItems = ((addedAmount < requiredAmount) ? player.Inventory.GetItemsByID(ingredientItem.ID) : null);
					RecipeData ingredientRecipe = null;
					if (inventoryItems == null || inventoryItems.Count == 0)
					{
						recipesList.Clear();
						recipesManager.FindRecipes(ingredientItem.ID, null, ref recipesList);
						ingredientRecipe = recipesManager.SelectOptimalRecipe(ref recipesList);
					}
					fuelButton.Phase = (int)buttonState;
					fuelButton.IsClickable = addedAmount < requiredAmount;
					fuelButton.Text = buttonText;
					fuelButton.OverlayText = string.Empty;
					fuelButton.DynamicIcon = ingredientItem.IconName;
					fuelButton.UserData = new IngredientData(ingredientItem.ID, ingredientRecipe);
					fuelButton.Visible = true;
					if (addedAmount < requiredAmount)
					{
						bAllIngredientsAdded = false;
					}
					// Construction counts as buildable when added plus inventory covers the
					// requirement, but all added needs the placed amount alone. Example: required
					// 5, added 2, inventory 3 is buildable but not all added.
					if (addedAmount + inventoryAmount < requiredAmount)
					{
						bConstructionCanBeBuilt = false;
					}
				}
				else
				{
					bAllIngredientsAdded = false;
					bConstructionCanBeBuilt = false;
				}
				buttonIndex++;
			}
			// The nearest placeholder is cleared before the build starts, so the next call takes
			// another branch.
			if (bAllIngredientsAdded)
			{
				ConstructionPlaceholderTrigger.NearestPlaceholder = null;
				Item resultingItem = shopManager.GetAnyShopItem(placeholder.Recipe.ResultingItemID);
				player.StartBuildingConstruction(placeholder, resultingItem, placeholder.Recipe);
			}
		}
		else if ((UnityEngine.Object)nearestUpgradableConstructionBlock != (UnityEngine.Object)null)
		{
			// Ingredients found in neither catalog are ignored. No buttons are filled here, so
			// buttonIndex stays 0 and every fuel button is hidden below.
			bFenceCanBeUpgraded = true;
			RecipeData upgradeRecipe = recipesManager[nearestUpgradableConstructionBlock.UpgradeRecipeID];
			foreach (KeyValuePair<int, int> requiredIngredients in upgradeRecipe.RequiredIngredientsMap)
			{
				Item ingredientItem = shopManager.GetAnyShopItem(requiredIngredients.Key);
				if (ingredientItem == null)
				{
					ingredientItem = artifactsDescriptions.GetItemByID(requiredIngredients.Key);
				}
				if (ingredientItem != null)
				{
					int requiredAmount = requiredIngredients.Value;
					int inventoryAmount = player.Inventory.GetTotalAmount(ingredientItem.ID, true, true);
					if (inventoryAmount < requiredAmount)
					{
						bFenceCanBeUpgraded = false;
						break;
					}
				}
			}
		}
		else if (player.PlayerData.IsAroundCamp)
		{
			// Sums the amounts per item ID over items of the types in CampfireFuelTypesOrder with
			// positive ThermalPower. Only FIREWOOD and WEAPON items get a thermal power here;
			// others stay at 0 and are skipped.
			campfireIngredientsMap.Clear();
			for (int i = 0; i < CampfireFuelTypesOrder.Length; i++)
			{
				Item.Types type = CampfireFuelTypesOrder[i];
				List<Item> itemsByType = player.Inventory.GetItemsByType(type);
				if (itemsByType == null)
				{
					continue;
				}
				for (int j = 0; j < itemsByType.Count; j++)
				{
					Item item = itemsByType[j];
					float thermalPower = 0f;
					if (item.Type == Item.Types.FIREWOOD)
					{
						FirewoodItem firewoodItem = (FirewoodItem)item;
						thermalPower = firewoodItem.ThermalPower;
					}
					else if (item.Type == Item.Types.WEAPON)
					{
						WeaponItem weaponItem = (WeaponItem)item;
						thermalPower = weaponItem.ThermalPower;
					}
					if (thermalPower <= 0f)
					{
						continue;
					}
					if (campfireIngredientsMap.ContainsKey(item.ID))
					{
						campfireIngredientsMap[item.ID] += item.Amount;
					}
					else
					{
						campfireIngredientsMap.Add(item.ID, item.Amount);
					}
				}
			}
			foreach (KeyValuePair<int, int> campfireIngredients in campfireIngredientsMap)
			{
				UICustomButton fuelButton = campfireFuelButtons.buffer[buttonIndex];
				Item fuelItem = shopManager.GetAnyShopItem(campfireIngredients.Key);
				if (fuelItem == null)
				{
					fuelItem = artifactsDescriptions.GetItemByID(campfireIngredients.Key);
				}
				float realThermalPower = 0f;
				if (fuelItem.Type == Item.Types.FIREWOOD)
				{
					FirewoodItem firewoodItem = (FirewoodItem)fuelItem;
					realThermalPower = firewoodItem.RealThermalPower;
				}
				else if (fuelItem.Type == Item.Types.WEAPON)
				{
					WeaponItem weaponItem = (WeaponItem)fuelItem;
					realThermalPower = weaponItem.RealThermalPower;
				}
				fuelButton.Phase = 0;
				fuelButton.IsClickable = true;
				fuelButton.DynamicIcon = fuelItem.IconName;
				// The text shows the real thermal power through GHoursToString, the overlay shows
				// 1 over the total owned, and UserData is the plain item ID, unlike the
				// IngredientData used in placeholder mode.
				fuelButton.Text = "+" + DayController.GHoursToString(realThermalPower);
				fuelButton.OverlayText = 1 + " / " + campfireIngredients.Value;
				fuelButton.UserData = campfireIngredients.Key;
				fuelButton.Visible = true;
				buttonIndex++;
				// Stops once every pooled fuel button is in use.
				if (buttonIndex >= campfireFuelButtons.size)
				{
					break;
				}
			}
		}
		// The fuel header appears only in camp mode, with no placeholder nearby and at least one
		// fuel button filled.
		CampfireFuelHeaderLabel.Visible = (UnityEngine.Object)ConstructionPlaceholderTrigger.NearestPlaceholder == (UnityEngine.Object)null && player.PlayerData.IsAroundCamp && buttonIndex > 0;
		for (; buttonIndex < campfireFuelButtons.size; buttonIndex++)
		{
			campfireFuelButtons[buttonIndex].Visible = false;
		}
		CampfireFuelGroup.Reposition(true);
	}

	/// <summary>
	/// Routes a message by its source type. Task and subtask sources go to their processors and
	/// then show the label. Global tasks and quest or challenge sources set the hide time to now
	/// and return; a non-pending global task is processed first. Any other source is a string,
	/// localized unless bAlreadyLocalized. Example: duration 0, MessageTTL 3 at time 10 hides at
	/// 13.
	/// </summary>
	private void processMessage(MessageData messageData)
	{
		if (messageData.MessageSource is TaskData)
		{
			processTaskMessage((TaskData)messageData.MessageSource);
		}
		else if (messageData.MessageSource is SubTaskData)
		{
			processSubTaskMessage((SubTaskData)messageData.MessageSource);
		}
		else if (messageData.MessageSource is GlobalTaskData)
		{
			GlobalTaskData globalTaskData = (GlobalTaskData)messageData.MessageSource;
			if (globalTaskData.State == BaseTaskData.States.PENDING)
			{
				messageHideTime = Time.time;
				return;
			}
			processGlobalTaskMessage(globalTaskData);
			messageHideTime = Time.time;
			return;
		}
		else if (messageData.MessageSource is QuestTaskData || messageData.MessageSource is ChallengeTaskData)
		{
			messageHideTime = Time.time;
			return;
		}
		else
		{
			MessageLabel.text = (messageData.bAlreadyLocalized ? ((string)messageData.MessageSource) : locale.Get((string)messageData.MessageSource));
		}
		MessageLabel.Visible = true;
		messageHideTime = Time.time + ((messageData.MessageDuration == 0f) ? MessageTTL : messageData.MessageDuration);
	}
}
