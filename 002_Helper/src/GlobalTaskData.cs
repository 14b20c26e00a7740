/*
 * Holds the runtime state of one global task: its ID, the reward item with an optional amount
 * override, an optional rewards chest and the owning player. Reading State is what detects
 * completion: an active task whose CurrentAmount has reached its target switches to COMPLETED,
 * shows a HUD message and notifies the player's tasks manager. Description is localized on first
 * read and then cached. Save and Load append a version byte and this class's fields after the base
 * task data, in the same order.
 */
using System;
using System.IO;
using CommonNetwork;
using UnityEngine;

public class GlobalTaskData : BaseTaskData
{
    /// <summary>
    /// Format version written right after the base data; Load reads the chest block only when the
    /// stored version is at least 1.
    /// </summary>
    private byte innerVersion = 1;
    /// <summary>
    /// Cache for Description; while it is empty the text is rebuilt on each read.
    /// </summary>
    private string description = string.Empty;

    public int ID = -1;

    public int RewardItemAmountOverride;

    /// <summary>
    /// Saved only when it is non-null and holds items; otherwise a count of 0 is written and Load
    /// leaves this field untouched.
    /// </summary>
    public ItemsStorage RewardsChest;
    public Player player;
    public int RewardItemID = -1;

    public GlobalTaskData(Player player)
    {
        this.player = player;
    }

    public override BaseTaskData.States State
    {
        get
        {
            // A TargetObjectsCount of 0 never completes here. Because state becomes COMPLETED,
            // later reads skip this block, so the HUD message and the manager callback fire once
            // per transition.
            if (state == BaseTaskData.States.ACTIVE &&
                TargetObjectsCount > 0 &&
                CurrentAmount >= TargetObjectsCount)
            {
                state = BaseTaskData.States.COMPLETED;

                if (HUD.Instance != null)
                    HUD.Instance.ShowMessage(new HUD.MessageData(this), false);

                player.tasksManager.OnGlobalTaskCompleted(this);
            }
            return state;
        }
        set
        {
            // Plain assignment: unlike the getter, setting COMPLETED here shows no message and
            // does not notify the tasks manager.
            if (state != value)
            {
                state = value;
            }
        }
    }

    public override string Description
    {
        get
        {
            if (description.Length == 0)
            {
                // Localization key of the task text, built from the identifier that
                // GlobalTaskIdentifiers maps to ID.
                string taskLocalized = "GlobalTasks/" + GlobalTaskIdentifiers.S.GetValue(ID);

                // Item/Mob/Family name depending on task type
                string identifierLocalized = string.Empty;

                string timeLimitStr = string.Empty;
                TimeSpan time = TimeSpan.FromMinutes(TimeLimit);
                // Hours and minutes of the limit joined by a colon, for example TimeLimit 90 gives
                // "1:30"; a negative limit gives an empty string.
                timeLimitStr = TimeLimit >= 0 ? time.Hours + ":" + time.Minutes : string.Empty;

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
                }
                // Fills the {TargetID}, {TargetCount} and {TimeLimit} placeholders and turns
                // literal backslash-n sequences into real line breaks.
                description = Locale.Instance.Get(taskLocalized).
                    Replace("{TargetID}", identifierLocalized).
                    Replace("{TargetCount}", TargetObjectsCount.ToString()).
                    Replace("{TimeLimit}", timeLimitStr).
                    Replace("\\n", "\n");
            }
            return description;
        }
    }

    public override int GetDifficultyPhase()
    {
        return 1;
    }


    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(innerVersion);
        writer.Write(ID);
        writer.Write(RewardItemID);
        writer.Write(RewardItemAmountOverride);

        // An int item count always precedes the optional chest data so Load knows whether a chest
        // follows.
        writer.Write(RewardsChest == null ? 0 : RewardsChest.ItemsCount);
        if (RewardsChest != null && RewardsChest.ItemsCount > 0)
            RewardsChest.Save(writer);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);
        byte version = reader.ReadByte();
        ID = reader.ReadInt32();
        RewardItemID = reader.ReadInt32();
        RewardItemAmountOverride = reader.ReadInt32();

        // Data saved with version 0 has no chest block, so nothing more is read for it.
        if (version >= 1)
        {
            int chestItemsCount = reader.ReadInt32();
            if (chestItemsCount > 0)
            {
                RewardsChest = new ItemsStorage();
                RewardsChest.Load(reader);
            }
        }

    }
}
