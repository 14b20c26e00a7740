/*
 * Describes spawn zones as lists of positions and turns them into concrete spawn lists at runtime.
 * A SpawnZonePosition names one entry, such as a monster, drop list, mob or prefab group, or
 * another zone, with a percent chance and a count. SpawnZone holds an ordered list of these, and
 * SpawnZonesDescriptions is a lazily loaded registry of zones keyed by integer ID. GenerateAsList
 * rolls each position, expands groups and drop lists through their own registries, and goes into
 * nested zones through the registry. All three classes write and read a fixed binary layout, so
 * Save and Load must keep the same field order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One spawnable entry. GenerateAsList reads probability as a percentage against a 0–1 roll, and
/// amount is how many times the entry is emitted when the roll passes.
/// </summary>
public class SpawnZonePosition : ISerializable
{
    public ObjectType type;
    public int id;
    public float probability;
    public string prefab = string.Empty;
    public int amount;
    public LootGroupVariant.SourceTypes sourceType = LootGroupVariant.SourceTypes.SHOPS;
    public bool IgnoreGrid;

    public SpawnZonePosition()
    {
    }

    byte version
    {
        get { return 0; }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        // Enums are stored as single bytes, so ObjectType and SourceTypes values must lie within
        // 0–255 to round-trip.
        writer.Write((byte) type);
        writer.Write(id);
        writer.Write(probability);
        writer.Write(prefab);
        writer.Write(amount);
        writer.Write((byte) sourceType);
        writer.Write(IgnoreGrid);
    }

    /// <summary>
    /// Reads fields in exactly the order Save writes them, so a field added to one must be added at
    /// the same place in the other.
    /// </summary>
    public void Load(BinaryReader reader)
    {
        byte ver = reader.ReadByte();
        type = (ObjectType) reader.ReadByte();
        id = reader.ReadInt32();
        probability = reader.ReadSingle();
        prefab = reader.ReadString();
        amount = reader.ReadInt32();
        sourceType = (LootGroupVariant.SourceTypes) reader.ReadByte();
        IgnoreGrid = reader.ReadBoolean();
    }

    /// <summary>
    /// Copies field by field. The prefab string is shared, which has no effect because strings are
    /// immutable.
    /// </summary>
    public SpawnZonePosition Clone()
    {
        return new SpawnZonePosition
        {
            type = type,
            id = id,
            probability = probability,
            prefab = prefab,
            amount = amount,
            sourceType = sourceType,
            IgnoreGrid = IgnoreGrid
        };
    }
}

/// <summary>
/// CheckIfContains skips IsStatic zones, but GenerateAsList and Save treat them like any other
/// zone.
/// </summary>
public class SpawnZone : ISerializable
{
    [NonSerialized] protected float SumWeight;

    public List<SpawnZonePosition> Positions = new List<SpawnZonePosition>();
    public bool IsStatic = false;

    public SpawnZone()
    {
    }

    byte version
    {
        get { return 0; }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(IsStatic);
        int len = Positions.Count;
        writer.Write(len);
        for (int i = 0; i < len; i++)
            Positions[i].Save(writer);
    }

    public void Load(BinaryReader reader)
    {
        // Clears first so that loading into a reused zone replaces its positions instead of
        // appending to them.
        Positions.Clear();
        byte ver = reader.ReadByte();
        IsStatic = reader.ReadBoolean();
        int len = reader.ReadInt32();
        for (int i = 0; i < len; i++)
        {
            SpawnZonePosition pos = new SpawnZonePosition();
            pos.Load(reader);
            Positions.Add(pos);
        }
    }

    /// <summary>
    /// Deep-copies the positions, so edits to the clone's entries leave this zone unchanged.
    /// </summary>
    public SpawnZone Clone()
    {
        SpawnZone result = new SpawnZone();
        for (int i = 0; i < Positions.Count; i++)
        {
            result.Positions.Add(Positions[i].Clone());
        }

        result.IsStatic = IsStatic;

        return result;
    }

    /// <summary>
    /// Answers whether this zone can produce the target. ITEM targets match only through DROPLIST
    /// positions checked in the drop-list manager. MONSTER targets match a direct MONSTER position
    /// or a MOBGROUP that contains them. Any other type, or a static zone, returns false, and
    /// nested SPAWNZONE positions are not followed.
    /// </summary>
    public bool CheckIfContains(int targetID, ObjectType type)
    {
        if (IsStatic)
            return false;
        for (int i = 0; i < Positions.Count; i++)
        {
            SpawnZonePosition pos = Positions[i];

            if (type == ObjectType.ITEM)
            {
                if (pos.type == ObjectType.DROPLIST && DropListsManager.S.CheckIfContains(pos.id, targetID))
                    return true;
            }

            if (type == ObjectType.MONSTER)
            {
                if (pos.type == ObjectType.MONSTER && targetID == pos.id)
                    return true;

                if (pos.type == ObjectType.MOBGROUP && MobGroupsDescriptions.S.CheckIfContains(pos.id, targetID))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Builds one random outcome of this zone. myid is passed on to drop-list generation and nested
    /// zones. When myid is zero or more and the player's CheckExtraIntems(myid) is true, every
    /// position passes without rolling. Example: a position with probability 25 and amount 3 passes
    /// when the roll is at most 0.25 and then adds three results. A DROPLIST instead adds one entry
    /// per generated item on each repetition.
    /// </summary>
    public List<SpawnZonePosition> GenerateAsList(int myid)
    {
        List<SpawnZonePosition> result = new List<SpawnZonePosition>();
        for (int i = 0; i < Positions.Count; i++)
        {
            SpawnZonePosition pos = Positions[i];
            // A group position is replaced by a concrete position from its group registry. That
            // position keeps the group's probability but takes all other fields from the generated
            // one. The two checks run in sequence, so a mob group that yields a prefab group is
            // expanded again.
            if (pos.type == ObjectType.MOBGROUP)
            {
                var desc = MobGroupsDescriptions.S.GenerateAsSpawnZonePosition(pos.id);
                if (desc == null)
                {
                    Debug.LogError("Invalid mob group ID " + pos.id + " in spawn zone position with prefab " +
                                   pos.prefab);
                    // A group ID the registry cannot resolve is logged and only that position is
                    // skipped; the rest of the zone still generates.
                    continue;
                }

                desc.probability = pos.probability;
                pos = desc;
            }

            if (pos.type == ObjectType.PREFABGROUP)
            {
                var desc = PrefabGroupsDescriptions.S.GenerateAsSpawnZonePosition(pos.id);
                if (desc == null)
                {
                    Debug.LogError("Invalid prefab group ID " + pos.id + " in spawn zone position with prefab " +
                                   pos.prefab);
                    continue;
                }

                desc.probability = pos.probability;
                pos = desc;
            }

            // Unity's float Random.Range includes both ends, so probability 100 always passes.
            float val = UnityEngine.Random.Range(0, 1f);
            if ((myid >= 0 && GameClient.HasPlayer && GameClient.player.CheckExtraIntems(myid)) ||
                val <= pos.probability / 100)
            {
                for (int ii = 0; ii < pos.amount; ii++)
                {
                    if (pos.type == ObjectType.DROPLIST)
                    {
                        var forGenerated = GameClient.player.GenerateItemsList(pos.id, myid);
                        if (forGenerated != null)
                            foreach (var item in forGenerated)
                            {
                                SpawnZonePosition newPos = new SpawnZonePosition();
                                // Artifacts get their own object type; every other generated item
                                // becomes an ITEM position carrying the item's source type and
                                // amount.
                                newPos.type = (item.Type == Item.Types.ARTIFACT)
                                    ? ObjectType.ARTIFACT
                                    : ObjectType.ITEM;

                                newPos.id = item.ID;
                                newPos.sourceType = item.sourceType;
                                newPos.amount = item.Amount;
                                result.Add(newPos);
                            }
                    }
                    else if (pos.type == ObjectType.SPAWNZONE)
                    {
                        // Each repetition runs a full generation of the nested zone through the
                        // registry, so zone references must not form a cycle.
                        result.AddRange(SpawnZonesDescriptions.S.GenerateAsList(pos.id, myid));
                    }
                    else
                    {
                        // Adds a copy so callers can change results without altering the stored
                        // description.
                        result.Add(pos.Clone());
                    }
                }
            }
        }

        return result;
    }
}

/// <summary>
/// Registry of spawn zones by ID, filled from the SpawnZones storage entry.
/// </summary>
public class SpawnZonesDescriptions : ISerializable
{
    public Dictionary<int, SpawnZone> Descriptions = new Dictionary<int, SpawnZone>();

    private static SpawnZonesDescriptions _S = null;

    /// <summary>
    /// Created and loaded on first access; later calls return the same instance.
    /// </summary>
    public static SpawnZonesDescriptions S
    {
        get
        {
            if (_S == null)
            {
                _S = new SpawnZonesDescriptions();
                _S.LoadData();
            }

            return _S;
        }
    }

    /// <summary>
    /// Keeps the first description for an ID. A duplicate is refused with false and does not
    /// replace it.
    /// </summary>
    public bool AddDescription(int id, SpawnZone desc)
    {
        if (!Descriptions.ContainsKey(id))
        {
            Descriptions.Add(id, desc);
            return true;
        }

        return false;
    }

    byte version
    {
        get { return 0; }
    }

    protected bool LoadData()
    {
        return Useful.LoadUpdatableData(StorageNames.SpawnZones, "Data", this, 0d);
    }

    /// <summary>
    /// Refreshes the existing instance in place, so code holding S sees the new zones. Clearing
    /// first matters because Load adds entries, and Dictionary.Add throws on an ID already present.
    /// </summary>
    public static void Reload()
    {
        if (_S == null)
            _S = new SpawnZonesDescriptions();
        _S.Descriptions.Clear();
        _S.LoadData();
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown ID, unlike CheckIfContains and GenerateAsList,
    /// which test the key first.
    /// </summary>
    public SpawnZone GetGroupByID(int id)
    {
        return Descriptions[id];
    }


    /// <summary>
    /// Layout: a count, then for each zone its int ID followed by the zone's own record. Load reads
    /// the same sequence.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        int len = Descriptions.Count;
        writer.Write(len);
        foreach (var desc in Descriptions)
        {
            writer.Write(desc.Key);
            desc.Value.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        int len = reader.ReadInt32();
        for (int i = 0; i < len; i++)
        {
            int id = reader.ReadInt32();
            var desc = new SpawnZone();
            desc.Load(reader);
            Descriptions.Add(id, desc);
        }
    }

    public bool CheckIfContains(int id, ObjectType type, int targetID)
    {
        if (!Descriptions.ContainsKey(id))
            return false;
        return Descriptions[id].CheckIfContains(targetID, type);
    }

    /// <summary>
    /// Returns null for an unknown ID, whereas a known zone that rolls nothing returns an empty
    /// list.
    /// </summary>
    public List<SpawnZonePosition> GenerateAsList(int id, int myid)
    {
        if (!Descriptions.ContainsKey(id))
        {
            return null;
        }

        return (Descriptions[id].GenerateAsList(myid));
    }
}
