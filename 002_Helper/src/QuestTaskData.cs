/*
 * Holds the runtime state of one quest: its target and rewards, behaviour flags, an optional
 * timer, an optional delivery zone and the locations it is tied to. Reading State detects
 * completion from the collected amount, and setting State, or later IsDelivered, routes completion
 * through onTaskCompletion: when a delivery zone is set and nothing is delivered yet, the tasks
 * manager starts delivery; otherwise the HUD shows a message and the quest is reported as
 * completed. Title, highlighted title and description are built together on demand from localized
 * text. Save and Load use a versioned binary layout in which later fields are read only from newer
 * versions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class QuestTaskData : BaseTaskData
{
    /// <summary>
    /// Selects the localized quest text in buildDescription.
    /// </summary>
    public int ID = -1;
    public ItemsStorage RewardsChest;

    public long ExperienceReward = 0;
    public long MonetaryReward = 0;
    public int SkillPointsReward = 0;

    public bool IsPrimaryQuest = false;
    public bool IsTutorialQuest = false;
    public bool IsGeneratedQuest = false;
    public bool CanAbandon = true;
    public bool UseSpecialSpawn = false;

    public bool IsIndicationForbidden = false;
    public bool IsProgressHidden = false;
    public bool HasPlayerDiedAfterCompletion = false;

    public bool CompleteTaskAfterSurge = false;
    public bool CheckForZombies = false;
    public bool IsTaken = false;
    public bool IsDaily = false;
    public bool IsSpecial = false;

    public int TakenLocationID = -1;
    /// <summary>
    /// A value of 0 or more means the quest must be delivered to that zone after its target is met;
    /// -1 means no delivery step.
    /// </summary>
    public int CompletionZoneID = -1;
    /// <summary>
    /// Passed to the text lookup and saved only for generated quests; other quests look up text
    /// with -1.
    /// </summary>
    public int LocalizationExtensionIndex = -1;

    public List<int> UnlockedRecipeIDsList = new List<int>(1);

    public byte MinHour = 255;
    public byte MaxHour = 255;

    /// <summary>
    /// Set through IsDelivered, which reruns the completion flow whenever the value changes.
    /// </summary>
    private bool bDelivered = false;

    public Player player;
    
    // Duration In Seconds
    public float Duration = 0;
    // Completition Time In Seconds
    public float CompletionTime = 0;


    /// <summary>
    /// Locations the quest belongs to; an empty set makes it count as a task of any location, and
    /// the first element enumerated fills {LocationID} in the description.
    /// </summary>
    public HashSet<int> LinkedLocations = new HashSet<int>();


    /// <summary>
    /// Current save format version; Load reads older data by skipping fields added in later
    /// versions.
    /// </summary>
    byte innerVersion = 9;

    /// <summary>
    /// title, hilightedTitle and description are filled together by buildDescription, and an empty
    /// description is what triggers a rebuild.
    /// </summary>
    string title = string.Empty;
    string hilightedTitle = string.Empty;
    string description = string.Empty;

    public QuestTaskData(Player player)
    {
        this.player = player;
    }

    public override BaseTaskData.States State
    {
        get
        {
            // Reading State can itself complete the quest and run onTaskCompletion; since state
            // becomes COMPLETED, the check fails on later reads, so this fires once per
            // transition.
            if (isQuestCompleted())
            {
                state = BaseTaskData.States.COMPLETED;
                onTaskCompletion();
            }
            return state;
        }
        set
        {
            // Side effects run only on an actual change, so assigning the current state again does
            // nothing.
            if (state != value)
            {
                state = value;
                if (state == BaseTaskData.States.COMPLETED)
                {
                    // For some reason progress isn't updated when the target zone is reached
                    // Notify the listeners explicitly so the UI is updated
                    if (Type == TaskTypes.REACH_ZONE && this.onProgressChanged != null)
                        this.onProgressChanged();


                    onTaskCompletion();
                }
            }
        }
    }

    public override bool IsExpired
    {
        get
        {
            // CompletionTime is an absolute Time.time value and 0 means no timer; with
            // CompletionTime 500 the quest counts as expired once Time.time passes 500.
            return CompletionTime != 0 && Time.time > CompletionTime;
        }
    }

    public override string Title
    {
        get 
        {
            // Emptiness of description is tested instead of title because title stays empty when
            // the text has no {TitleEnd} marker.
            if (description.Length == 0)
                buildDescription();
            return title; 
        }
    }

    public override string HilightedTitle
    {
        get
        {
            if (description.Length == 0)
                buildDescription();
            return hilightedTitle;
        }
    }

    public override string Description
    {
        get
        {
            if (description.Length == 0)
                buildDescription();
            return description;
        }
    }

    public bool IsDelivered
    {
        get { return bDelivered; }
        // Any change runs onTaskCompletion without checking State: with a completion zone, true
        // leads to the final completion branch and false starts delivery again.
        set
        {
            if (bDelivered != value)
            {
                bDelivered = value;
                onTaskCompletion();
            }
        }
    }

    public override bool IsProgressBlocked()
    {
        // Daily and special quests make no progress until the server time has been synchronized at
        // least once.
        return (
            (IsDaily || IsSpecial) &&
            !Useful.WasServerTimeEverSyncked()
            );
    }

    /// <summary>
    /// The refuse-button flag is computed first and is set whatever the result. A waypoint always
    /// shows the focus button, even when indication is forbidden. Otherwise the button needs
    /// something findable: the delivery zone while delivery is pending, the target zone for
    /// REACH_ZONE, or for item tasks a recipe, a marked item, an unbuilt sanctuary, an unactivated
    /// construction or a placeholder that builds the item.
    /// </summary>
    public bool IsFocusButtonRequired(out bool bShowRefuseButton)
    {
        bShowRefuseButton = !IsPrimaryQuest && CanAbandon &&
            (Useful.GetCurrentMapType() == MapTypes.SECONDARY || IsGeneratedQuest);

        if (MapIconObject.DoesQuestHaveAWaypoint(this))
            return true;

        if (IsIndicationForbidden)
            return false;

        // Reading State here can complete the quest and run its completion side effects.
        if (CompletionZoneID >= 0 && State == BaseTaskData.States.COMPLETED && !IsDelivered)
        {
            return QuestZoneTrigger.GetZone(CompletionZoneID) != null;
        }

        if (Type == TaskTypes.REACH_ZONE)
        {
            QuestZoneTrigger zone = QuestZoneTrigger.GetZone(TargetID);
            if (IsIndicationForbidden || (zone == null))
                return false;
            return true;
        }
        // LEARN_RECIPE is shown only when FindRecipe finds a recipe for TargetID; the later
        // branches cover only the other item types.
        if (Type == TaskTypes.BLOW_ITEM || Type == TaskTypes.FIND_ITEM ||
            Type == TaskTypes.LEARN_RECIPE ||
            Type == TaskTypes.SLEEP || Type == TaskTypes.USE_ITEM)
        {
            RecipesManager recipesMgr = RecipesManager.S;
            // Marker zones are dynamic, but items by themselve must have static recipe, with using
            //  PlacementEntityTarget, directly or by chain, so recipe is wither in world all time exists or disappears
            RecipeData recipe = recipesMgr.FindRecipe(TargetID);
            if (recipe != null)
                return true;


            // These items might have static recipe, it depens on server configuration, but can simply create
            //  certain entities, which must be blown/used/entered with "Se tusovat" option
            // TargetID refers to itemID, must check spawning automaton in first place, because recipe of placed item
            //  may lead to simple construction too
            if (Type == TaskTypes.FIND_ITEM)
            {
                return SpawnRandomizerServer.MarkeredItems.size > 0;
            }

            else if (Type == TaskTypes.BLOW_ITEM || Type == TaskTypes.USE_ITEM || Type == TaskTypes.SLEEP)
            {
                // Look in subset shops, if failed look in artifacts (sanctuary is artifact)
                int itemID = TargetID;
                // The item is looked up in shops first and in artifacts second, so a shop entry
                // wins when both have the ID.
                Item item = ShopsManager.S.GetAnyShopItem(itemID);
                if (item == null)
                    item = ArtifactsDescriptions.S.GetItemByID(itemID);

                // Effective for second check, only when certain SC is built and sanctuary not asleep
                if (Type == TaskTypes.SLEEP && item != null && item.Type == Item.Types.SANCTUARY)
                {
                    // A SLEEP target that is a sanctuary counts as findable when any existing
                    // sanctuary has that item ID.
                    foreach (Sanctuary sanct in Sanctuary.AllSanctuaries)
                    {
                        if (sanct.ItemID == itemID)
                            return true;
                    }
                }
                // Including dynamic recipes
                if (item != null && item.Type == Item.Types.SIMPLE_CONSTRUCTION)
                {
                    foreach (SimpleConstruction sc in SimpleConstruction.AllSimpleConstructions)
                    {
                        // Only constructions with an activation time that are not yet activated
                        // count as places to act.
                        if (sc.ActivationTime > 0 && !sc.IsActivated && sc.ItemID == itemID)
                            return true;
                    }
                }
                // Placeholders  ( ͡° ͜ʖ ͡°)
                for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; ++i)
                {
                    ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
                    recipe = recipesMgr[placeholder.RecipeID]; // The only way to query by recipe handle - look to dedicated map
                    // A placeholder counts when the recipe it builds produces the target item.
                    if (recipe.ResultingItemID == itemID)
                        return true;
                }
            }
        }

        return false;
    }

    protected override bool IsSpecialFetchTaskMessageSupported()
    {
        return false;
    }

    protected override void onCurrentAmountChanged()
    {
        // While delivery is pending, dropping below the target reverts the quest to ACTIVE: with
        // target 5 and 5 collected it is COMPLETED, and losing one item makes it ACTIVE again. The
        // field is set directly, so the setter's notifications do not run.
        if (CompletionZoneID >= 0 && !bDelivered &&
            state == BaseTaskData.States.COMPLETED &&
            currentAmount < TargetObjectsCount)
        {
            state = BaseTaskData.States.ACTIVE;
        }
    }

    private void buildDescription()
    {
        LocationData location = null;
        // Uses the first location the HashSet enumerates, which need not be the first one added.
        foreach (int id in LinkedLocations)
        {
            location = LocationsManager.S[id];
            break;
        }

        string taskLocalized = UI.GetQuestTaskText(ID,
            IsGeneratedQuest ? LocalizationExtensionIndex : -1);

        // Item/Mob/Family/QuestZone name depending on task type
        string identifierLocalized = string.Empty;

        // Key words are wrapped in NGUI color tags of the form [color]text[-] using this color.
        string hilightColor = NGUIText.EncodeColor(UIColors.Instance.TaskKeyWordsHilightColor);

        string locationLocalized = location != null ?
            "[" + hilightColor + "]" + location.Title + "[-]" :
            string.Empty;
        string targetCountLocalized = "[" + hilightColor + "]" + TargetObjectsCount + "[-]";
        string timeLimitLocalized = string.Empty;
        if (IsGeneratedQuest)
        {
            // Game hours of the duration rounded to an integer, or ∞ when the quest has no
            // positive duration.
            string durationInGHours = Duration <= 0 ? "∞" : Mathf.RoundToInt(DayController.RSecondsToGHours(Duration)).ToString();
            timeLimitLocalized = "[" + hilightColor + "]" + durationInGHours + "[-]";
        }

        switch (Type)
        {
            case TaskTypes.FIND_ITEM:
            case TaskTypes.USE_ITEM:
            case TaskTypes.BLOW_ITEM:
                identifierLocalized = Locale.Instance.Get("Items/" + ItemIdentifiers.S.GetValue(TargetID));
                break;

            case TaskTypes.KILL_MOB:
                identifierLocalized = Locale.Instance.Get("ID/" + MobIdentifiers.S.GetValue(TargetID));
                break;

            // Handled by item type, currently redundand, but leaved for future compatibility
            case TaskTypes.KILL_MOB_FAMILY:
                if (TargetID >= 0)
                {
                    MobFamilyTypes family = (MobFamilyTypes)TargetID;
                    identifierLocalized = Locale.Instance.Get("MobFamilies/" + family);
                }
                break;

            case TaskTypes.KILL_OBJECT:
                if (TargetID >= 0)
                {
                    EntityController.EntityTypes objType = (EntityController.EntityTypes)TargetID;
                    identifierLocalized = Locale.Instance.Get("InteractiveObjects/" + objType);
                }
                break;

            case TaskTypes.REACH_ZONE:
                identifierLocalized = Locale.Instance.Get("QuestZones/" + QuestZoneIdentifiers.S.GetValue(TargetID));
                break;
        }

        // Only a non-empty name is wrapped, so no empty color tags appear.
        if (identifierLocalized.Length > 0)
            identifierLocalized = "[" + hilightColor + "]" + identifierLocalized + "[-]";

        // Placeholders are replaced before the title is split off, so a title may contain filled
        // values too.
        description = taskLocalized.
            Replace("{Experience}", ExperienceReward.ToString()).
            Replace("{Gold}", MonetaryReward.ToString()).
            Replace("{LocationID}", locationLocalized).
            Replace("{TargetCount}",  targetCountLocalized).
            Replace("{TargetID}", identifierLocalized).
            Replace("{TimeLimit}",  timeLimitLocalized).
            Replace("\\n", "\n");

        // Extract title if is defined
        const string titleEnd = "{TitleEnd}";
        // Text before {TitleEnd} becomes the title. For example "Find herbs{TitleEnd}Pick 5" gives
        // title "Find herbs" and a description of the colored title, a blank line, then "Pick 5".
        // Without the marker, title and hilightedTitle stay empty and the whole text is the
        // description.
        int lastTitleCharPos = description.IndexOf(titleEnd);
        if (lastTitleCharPos != -1)
        {
            title = description.Substring(0, lastTitleCharPos);
            hilightedTitle = title.Length > 0 ?
                "[" + NGUIText.EncodeColor(UIColors.Instance.QuestTitleColor) + "]" + title + "[-]" : string.Empty;

            int descriptionStartPos = lastTitleCharPos + titleEnd.Length;
            description = hilightedTitle + "\n\n" +
                description.Substring(descriptionStartPos, description.Length - descriptionStartPos);
        }
    }

    public override int GetDifficultyPhase()
    {
        return 3;
    }


    public bool IsCurrentLocationTask
    {
        get 
        {
            // True when the quest has no linked locations, when no location is loaded (negative
            // ID), or when the loaded location is linked.
            return LinkedLocations.Count == 0 ||
                   player.LoadedLocationID < 0 ||
                   LinkedLocations.Contains(player.LoadedLocationID);
        }
    }

    private bool isQuestCompleted()
    {
        if (state == States.ACTIVE) 
        { 

            // Optimiztion
            // Only distinct by ID tasks with concrete amount required can be completed with this logic
            if (Type != TaskTypes.REACH_ZONE && 
                TargetObjectsCount > 0 && 
                CurrentAmount >= TargetObjectsCount)
                return true;
        }
        return false;
    }

    private void onTaskCompletion()
    {
        // A pending delivery holds back the final completion; the quest is reported as completed
        // only once delivery is done or when no delivery zone is set.
        if (CompletionZoneID >= 0 && !IsDelivered)
        {
            player.tasksManager.OnQuestTaskDeliveryStarted(this);
        }
        else
        {
            if (HUD.Instance != null)
                HUD.Instance.ShowMessage(new HUD.MessageData(this), false);

            player.tasksManager.OnQuestTaskCompleted(this);
        }
    }

    /// <summary>
    /// Writes innerVersion after the base data and then fields in the exact order Load reads them
    /// for version 9.
    /// </summary>
    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(innerVersion);
        writer.Write(ID);
        writer.Write(ExperienceReward);
        writer.Write(MonetaryReward);
        writer.Write(SkillPointsReward);

        writer.Write(IsPrimaryQuest);
        writer.Write(IsTutorialQuest);
        writer.Write(IsGeneratedQuest);
        writer.Write(CanAbandon);
        writer.Write(IsIndicationForbidden);
        writer.Write(IsProgressHidden);
        writer.Write(HasPlayerDiedAfterCompletion);
        writer.Write(CompleteTaskAfterSurge);
        writer.Write(CheckForZombies);
        writer.Write(IsTaken);
        writer.Write(IsDaily);
        writer.Write(IsSpecial);
        writer.Write(bDelivered);

        writer.Write(TakenLocationID);
        writer.Write(CompletionZoneID);
        // These two fields are present only for generated quests; Load knows whether to read them
        // because IsGeneratedQuest is read earlier.
        if (IsGeneratedQuest)
        {
            writer.Write(LocalizationExtensionIndex);
            writer.Write(UseSpecialSpawn);
        }

        writer.Write(MinHour);
        writer.Write(MaxHour);

        writer.Write(Duration);
        // The timer is saved as remaining seconds behind a presence flag: with CompletionTime 300
        // and Time.time 120, 180 is written.
        bool showCompletionTime = CompletionTime > 0;
        writer.Write(showCompletionTime);
        if (showCompletionTime)
            writer.Write(CompletionTime - Time.time);

        writer.Write(RewardsChest == null ? 0 : RewardsChest.ItemsCount);
        if (RewardsChest != null && RewardsChest.ItemsCount > 0)
            RewardsChest.Save(writer);

        writer.Write(UnlockedRecipeIDsList.Count);
        for (int i = 0; i < UnlockedRecipeIDsList.Count; ++i)
            writer.Write(UnlockedRecipeIDsList[i]);

        writer.Write(LinkedLocations.Count);
        foreach (int locationID in LinkedLocations)
            writer.Write(locationID);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);
        // Fields missing from an older version are not read and keep their current values, which
        // are the field defaults on a fresh instance.
        byte version = reader.ReadByte();
        ID = reader.ReadInt32();
        ExperienceReward = reader.ReadInt64();
        MonetaryReward = reader.ReadInt64();
        SkillPointsReward = reader.ReadInt32();

        IsPrimaryQuest = reader.ReadBoolean();
        IsTutorialQuest = reader.ReadBoolean();
        if (version >= 3)
            IsGeneratedQuest = reader.ReadBoolean();
        if (version >= 6)
            CanAbandon = reader.ReadBoolean();
        IsIndicationForbidden = reader.ReadBoolean();
        IsProgressHidden = reader.ReadBoolean();
        HasPlayerDiedAfterCompletion = reader.ReadBoolean();
        CompleteTaskAfterSurge = reader.ReadBoolean();
        if (version >= 2)
            CheckForZombies = reader.ReadBoolean();
        IsTaken = reader.ReadBoolean();
        if (version >= 8)
            IsDaily = reader.ReadBoolean();
        if (version >= 9)
            IsSpecial = reader.ReadBoolean();
        if (version >= 1)
            bDelivered = reader.ReadBoolean();

        TakenLocationID = reader.ReadInt32();
        if (version >= 1)
            CompletionZoneID = reader.ReadInt32();

        // Depends on IsGeneratedQuest, which is itself read only from version 3, so older data
        // never reads these fields.
        if (IsGeneratedQuest)
        {
            if (version >= 4)
            {
                LocalizationExtensionIndex = reader.ReadInt32();
                if (version >= 7)
                    UseSpecialSpawn = reader.ReadBoolean();
            }
        }

        if (version >= 5)
        {
            MinHour = reader.ReadByte();
            MaxHour = reader.ReadByte();
        }

        if (version >= 3)
        {
            Duration = reader.ReadSingle();
        }

        bool bTimerExists = reader.ReadBoolean();
        if (bTimerExists)
        {
            // Remaining seconds are added to the current Time.time: 180 saved and Time.time 10 at
            // load gives CompletionTime 190.
            CompletionTime = reader.ReadSingle() + Time.time;
        }

        // The chest block uses the same count-then-data layout as Save; a count of 0 leaves
        // RewardsChest untouched.
        int chestItemsCount = reader.ReadInt32();
        if (chestItemsCount > 0)
        {
            RewardsChest = new ItemsStorage();
            RewardsChest.Load(reader);
        }

        UnlockedRecipeIDsList.Clear();
        int unlockedRecipesCount = reader.ReadInt32();
        for (int i = 0; i < unlockedRecipesCount; ++i)
        {
            int recipeID = reader.ReadInt32();
            UnlockedRecipeIDsList.Add(recipeID);
        }

        LinkedLocations.Clear();
        int linkedLocationsCount = reader.ReadInt32();
        for (int i = 0; i < linkedLocationsCount; ++i)
        {
            int id = reader.ReadInt32();
            LinkedLocations.Add(id);
        }
    }    
}
