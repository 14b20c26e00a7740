/*
 * Defines a box item that, when used, rolls up to two drop lists into the player's inventory and
 * records what it gave. Use first checks CanBeUsed, which covers activation and the linked quest.
 * It then clears the static LastGivenItemsMap and calls givePlayerLoot for each drop list ID that
 * is zero or more. Each of those calls asks GameClient.player.GenerateChest for a chest; its
 * callback sends special items to AddSpecialItem and all other items to the inventory. When a
 * quest is linked, pickups are wrapped in a UI aggregation so they are reported together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class OpenableQuestItem : Item
{
    /// <summary>
    /// Shared by every instance: maps an item ID to the total amount given by the latest Use call,
    /// summed across both drop lists. It is emptied at the start of each Use, even one that then
    /// fails.
    /// </summary>
    public static Dictionary<int, int> LastGivenItemsMap = new Dictionary<int, int>();



    public enum MagicBoxTypes
    {
        NORMAL,
        GOOD,
        BEST,
    }

    /// <summary>
    /// Save writes this after the base data. Load reads BoxType only from version 1 on, and
    /// SecondDropListID only from version 2 on.
    /// </summary>
    private byte innerVersion = 2;

    public MagicBoxTypes BoxType = MagicBoxTypes.NORMAL;

    /// <summary>
    /// At -1, CanBeUsed ignores quest state, and Use skips item aggregation and popup messages.
    /// </summary>
    public int LinkedQuestID = -1;

    /// <summary>
    /// Any negative value, including the default -1, makes Use skip this drop list.
    /// </summary>
    public int FirstDropListID = -1;

    public int SecondDropListID = -1;

    public OpenableQuestItem()
    {
    }

    public OpenableQuestItem(Types type, int typeIndex = 0)
        : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {        
        return new OpenableQuestItem()
        {
            BoxType = BoxType,
            LinkedQuestID = LinkedQuestID,
            FirstDropListID = FirstDropListID,
            SecondDropListID = SecondDropListID,
        };
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddWeightCharacterisitc(ref characteristicsList, anotherItem);
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public bool CanBeUsed()
    {
        // True when no activation is pending and either no quest is linked or the player has taken
        // or completed it. For example, LinkedQuestID 7 with quest 7 not yet taken returns false.
        return !RequiresActivation && ((LinkedQuestID == -1) || GameClient.player.PlayerData.IsQuestTakenOrCompleted(LinkedQuestID));
    }

    public override void Use(Action<bool> callback)
    {
        LastGivenItemsMap.Clear();           

        if ((FPSPlayer.Instance == null) || (CanBeUsed() == false))
        {
            if (callback != null)
            {
                callback(false);
            }

            return;            
        }

        bool hasQuest = LinkedQuestID >= 0;

        // If both drop list IDs are negative, nothing is given, yet the callback still reports
        // true.
        if ((FirstDropListID >= 0) || (SecondDropListID >= 0)) 
        {
            // Aggregation starts before any loot and finishes after both drop lists, so a box with
            // two lists produces one combined pickup message.
            if (hasQuest)
                UI.StartItemsAggregation();
                    

            if (FirstDropListID >= 0)
            {
                givePlayerLoot(FirstDropListID, hasQuest);
            }

            if (SecondDropListID >= 0)
            {
                givePlayerLoot(SecondDropListID, hasQuest);
            }
            
            if (hasQuest)
                UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);            
        }

        if (callback != null)
        {
            callback(true);
        }
    }

    /// <summary>
    /// Each chest entry is cloned before it is stored, so the chest's own item objects are not put
    /// into the inventory. The amount is read from the entry first and passed separately.
    /// </summary>
    private void givePlayerLoot(int dropListID, bool bShowPopupMessages)
    {
        GameClient.player.GenerateChest(dropListID, (chest) =>
        {
            bool showInformation = false;

            HUD hud = HUD.Instance;
            FPSPlayer player = FPSPlayer.Instance;
            ItemsStorage storage = GameClient.player.Inventory;

            for (int index = 0; index < chest.ItemsCount; index++)
            {
                Item item = chest[index];

                int amount = item.Amount;

                item = item.Clone();

                if (item.Type == Types.SPECIAL)
                {
                    GameClient.player.AddSpecialItem(item, bShowPopupMessages, true, false);

                    // Special items are counted whatever AddSpecialItem does. Amounts for a
                    // repeated ID are summed, so 2 and then 3 of the same ID gives 5.
                    if (!LastGivenItemsMap.ContainsKey(item.ID))
                    {
                        LastGivenItemsMap.Add(item.ID, amount);
                    }
                    else
                    {
                        LastGivenItemsMap[item.ID] += amount;
                    }
                }
                else
                {
                    ItemsStorage.AdditionStatus status = storage.AddClonedItem(item, amount);

                    // An item refused for lack of space is skipped entirely: it is not counted,
                    // not aggregated, and fires no pickup event.
                    if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
                    {                        
                        if (!LastGivenItemsMap.ContainsKey(item.ID))
                        {
                            LastGivenItemsMap.Add(item.ID, amount);
                        }
                        else
                        {
                            LastGivenItemsMap[item.ID] += amount;
                        }                        

                        UI.RegisterAggregatedItem(item.ID, amount);

                        player.OnItemPickup(item, amount, false);

                        // Books and artifacts get notifications beyond the aggregated pickup;
                        // other non-special types get none here.
                        if (item.Type == Types.BOOK)
                        {
                            BookItem book = item as BookItem;
                            // The first forced book opens its information window at once. Each
                            // later forced book assigns its window to BookWindow.OnClosed instead,
                            // replacing any earlier handler.
                            if (book.IsForced)
                            {
                                if (showInformation)
                                {
                                    BookWindow.OnClosed = () =>
                                    {
                                        UI.ShowItemInformationWindow(item);
                                    };
                                }
                                else
                                {
                                    UI.ShowItemInformationWindow(item);
                                }

                                showInformation = true;
                            }
                            else if ((bShowPopupMessages) && (hud != null))
                            {
                                // Non-forced books and artifacts get a HUD message only when popup
                                // messages are requested, which happens only when a quest is
                                // linked.
                                hud.RegisterItemMessage(item);
                            }
                        }
                        else if (bShowPopupMessages && (item.Type == Types.ARTIFACT) && (hud != null))
                        {
                            hud.RegisterItemMessage(item);
                        }
                    }
                }
            }            
        }        
        );
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        // The version byte comes first so Load can tell which fields follow.
        writer.Write(innerVersion);

        writer.Write((byte)BoxType);
        writer.Write(LinkedQuestID);
        writer.Write(FirstDropListID);
        writer.Write(SecondDropListID);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);
        
        byte version = reader.ReadByte();

        // Version 0 data has no BoxType, so it keeps its default of NORMAL.
        if (version >= 1)
        {
            BoxType = (MagicBoxTypes)reader.ReadByte();
        }

        LinkedQuestID = reader.ReadInt32();
        FirstDropListID = reader.ReadInt32();

        // Data written before version 2 has no second drop list, so SecondDropListID stays at -1.
        if (version >= 2)
        {
            SecondDropListID = reader.ReadInt32();
        }
    }
}
