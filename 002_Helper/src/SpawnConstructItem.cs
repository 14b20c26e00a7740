/*
 * Defines an item that builds a spawner construct with a lifetime, a spawn zone and a delay
 * between spawn iterations. Construct sets the SpawnerConstruct component's manual construction
 * item ID to -1 and then initializes it from this item. The lifetime is shown as a camp lifetime
 * characteristic.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class SpawnConstructItem : Item
{
    private byte innerVersion = 0;

    /// <summary>
    /// Passed to DayController.GHoursToString for display; defaults to 120.
    /// </summary>
    public float TTL = 120;

    public int SpawnZoneID = -1;

    public float SpawnIterationDelay = 30f;

    public SpawnConstructItem()
    {        
    }

    public SpawnConstructItem(Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {        
        return new SpawnConstructItem()
        {
            TTL = TTL,
            SpawnZoneID = SpawnZoneID,
            SpawnIterationDelay = SpawnIterationDelay
        };
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);

        {
            ItemCharacteristic characteristic = new ItemCharacteristic();

            characteristic.Title = Locale.Instance.Get("UI/Characteristics/CampLifeTime");
            // Shown without a comparison value, even when anotherItem is given.
            characteristic.Value = DayController.GHoursToString(TTL);
            characteristic.OldValue = string.Empty;

            characteristicsList.Add(characteristic);
        }

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }
    
    public override bool Construct(GameObject construction)
    {
        SpawnerConstruct spawnerConstruct = construction.GetComponent<SpawnerConstruct>();

        spawnerConstruct.ManualConstructionItemID = -1;
        spawnerConstruct.Initialize(this);

        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        // After the version byte, Save and Load use the order TTL, SpawnZoneID,
        // SpawnIterationDelay.
        writer.Write(TTL);
        writer.Write(SpawnZoneID);
        writer.Write(SpawnIterationDelay);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();

        TTL = reader.ReadSingle();
        SpawnZoneID = reader.ReadInt32();
        SpawnIterationDelay = reader.ReadSingle();
    }
}
