/*
 * Marks a world position for the map and keeps static registries of every started icon and of
 * icons grouped by linked quest. Start adds an icon to MapIconObjects and, when it has a quest
 * link and needs no special contract, to that quest's list in QuestObjectsMap. OnDestroy reverses
 * both and drops lists that become empty. The map side asks these registries for icon names, quest
 * waypoints and visibility, and entering an icon's trigger records it as visited in the player's
 * data. Save and Load write and read a versioned binary record whose field order must stay in
 * step.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MapIconObject : CachedMonoBehaviour
{
    public enum MapIconTypes
    {
        HOUSE,
        RABBIT,
        RAT,
        ROCK,
        TREE,
        WAYPOINT,
        HOUSE_WAYPOINT,
        NPC,
        QUEST_GIVER,
        WATER
    }
    public MapIconTypes IconType;
    public bool RequiresSpecialContract;
    public Vector2 ScaleVector = Vector2.one;
    public int LinkedQuestID = -1;
    public int LinkedQuestGiverID = -1;
    /// <summary>
    /// This is the version Save writes; each bump must add a matching version check in Load so that
    /// older records still read.
    /// </summary>
    private byte version = 5;
    public static HashSet<MapIconObject> MapIconObjects = new HashSet<MapIconObject>();
    public static Dictionary<int, BetterList<MapIconObject>> QuestObjectsMap = new Dictionary<int, BetterList<MapIconObject>>();

    /// <summary>
    /// A generated quest whose descriptor has a non-zero cooldown counts as having a waypoint
    /// without any icon; any other quest needs a HOUSE_WAYPOINT icon registered under its ID.
    /// </summary>
    public static bool DoesQuestHaveAWaypoint(QuestTaskData questTask)
    {
        if (questTask.IsGeneratedQuest)
        {
            QuestTaskDescriptor descriptor = QuestTasksSettings.S.GetQuestDescriptor(questTask.ID);
            if (descriptor != null)
            {
                if (descriptor.CooldownTime != System.TimeSpan.Zero)
                {
                    return true;
                }
            }
        }
        BetterList<MapIconObject> objects = null;
        if (QuestObjectsMap.TryGetValue(questTask.ID, out objects))
        {
            for (int i = 0; i < objects.size; i++)
            {
                if (objects[i].IconType == MapIconTypes.HOUSE_WAYPOINT)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static BetterList<MapIconObject> GetQuestMapIconObjects(int questID)
    {
        BetterList<MapIconObject> mapIcons = null;
        // Returns null rather than an empty list when no started icon is linked to the quest.
        return QuestObjectsMap.TryGetValue(questID, out mapIcons) ? mapIcons : null;
    }

    public bool IsAResource()
    {
        return IconType == MapIconTypes.HOUSE || IconType == MapIconTypes.RABBIT || IconType == MapIconTypes.RAT || IconType == MapIconTypes.ROCK || IconType == MapIconTypes.TREE || IconType == MapIconTypes.WATER;
    }

    public bool CanShowOnMap(QuestTaskData currentQuest)
    {
        // Icons that need a special contract show only when a current quest is given and its
        // contract is active in the player's data; all other icons always show.
        return (!RequiresSpecialContract || (currentQuest != null && GameClient.player.PlayerData.IsSpecialContractActive(currentQuest.ID)));
    }

    public string GetIconName()
    {
        string iconName = string.Empty;
        switch (IconType)
        {
            case MapIconTypes.HOUSE:
                iconName = "mapHouseIcon";
                break;
            case MapIconTypes.HOUSE_WAYPOINT:
                iconName = "sphere";
                break;
            case MapIconTypes.NPC:
                iconName = "npcIcon";
                break;
            case MapIconTypes.QUEST_GIVER:
                iconName = "mapLightbulbIcon";
                break;
            case MapIconTypes.RABBIT:
                iconName = "mapRabbitIcon";
                break;
            case MapIconTypes.RAT:
                iconName = "mapRatIcon";
                break;
            case MapIconTypes.ROCK:
                iconName = "mapRockIcon";
                break;
            case MapIconTypes.TREE:
                iconName = "mapTreeIcon";
                break;
            case MapIconTypes.WATER:
                iconName = "mapWater";
                break;
            case MapIconTypes.WAYPOINT:
                iconName = "waypoint";
                break;
        }
        // Every enum member has a case, so the empty string comes back only for an out-of-range
        // value, such as an unknown byte read by Load.
        return iconName;
    }

    private void Start()
    {
        MapIconObjects.Add(this);
        if (!RequiresSpecialContract && LinkedQuestID >= 0)
        {
            BetterList<MapIconObject> questWaypoints = null;
            if (!QuestObjectsMap.TryGetValue(LinkedQuestID, out questWaypoints))
            {
                questWaypoints = new BetterList<MapIconObject>();
                QuestObjectsMap.Add(LinkedQuestID, questWaypoints);
            }
            questWaypoints.Add(this);
        }
    }

    private void OnDestroy()
    {
        MapIconObjects.Remove(this);
        if (!RequiresSpecialContract && LinkedQuestID >= 0)
        {
            BetterList<MapIconObject> questWaypoints = null;
            if (QuestObjectsMap.TryGetValue(LinkedQuestID, out questWaypoints))
            {
                questWaypoints.Remove(this);
                if (questWaypoints.size == 0)
                {
                    QuestObjectsMap.Remove(LinkedQuestID);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        // Visits are keyed by GameObject name, so icons sharing a name share one visited entry;
        // quest givers and special-contract icons are never recorded.
        if (IconType != MapIconTypes.QUEST_GIVER && col.gameObject.layer == Layers.PlayerLayerIndex && !GameClient.player.PlayerData.VisitedMapObjectNames.Contains(CachedGameObject.name) && !RequiresSpecialContract)
        {
            // Unlinked icons are recorded on any entry, and linked ones only while their quest is
            // active.
            if (LinkedQuestID == -1 || GameClient.player.PlayerData.IsQuestActive(LinkedQuestID))
            {
                GameClient.player.PlayerData.VisitedMapObjectNames.Add(CachedGameObject.name);
            }
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        NewStringSaver.Save(CachedTransform.name, writer);
        UsefulServer.SerializeVector3(writer, CachedTransform.position);
        UsefulServer.SerializeVector3(writer, CachedTransform.eulerAngles);
        BoxCollider boxCollider = GetComponent<BoxCollider>();
        writer.Write(boxCollider != null);
        if (boxCollider != null)
        {
            UsefulServer.SerializeVector3(writer, boxCollider.size);
            UsefulServer.SerializeVector3(writer, boxCollider.center);
        }
        writer.Write((byte)IconType);
        UsefulServer.SerializeVector2(writer, ScaleVector);
        writer.Write(RequiresSpecialContract);
        writer.Write(LinkedQuestID);
        // The giver ID is written only for QUEST_GIVER icons, and Load relies on the IconType it
        // has already read to know whether to read it.
        if (IconType == MapIconTypes.QUEST_GIVER)
        {
            writer.Write(LinkedQuestGiverID);
        }
    }

    public static MapIconObject Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        GameObject go = new GameObject();
        Transform t = go.transform;
        // Each version check reads a field only if the record's version is at least the one that
        // introduced it: a version 0 record holds just the name, position, rotation, icon type
        // and, for quest givers, the giver ID.
        t.name = version >= 3 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);
        t.position = UsefulServer.DeSerializeVector3(reader);
        t.eulerAngles = UsefulServer.DeSerializeVector3(reader);
        if (version >= 2)
        {
            bool bAddBoxCollider = reader.ReadBoolean();
            if (bAddBoxCollider)
            {
                BoxCollider col = go.AddComponent<BoxCollider>();
                col.size = UsefulServer.DeSerializeVector3(reader);
                col.center = UsefulServer.DeSerializeVector3(reader);
                col.isTrigger = true;
                go.layer = 2;
            }
        }
        // Fields are set after AddComponent but before Start runs, so the registries in Start see
        // the loaded LinkedQuestID and RequiresSpecialContract.
        MapIconObject mapIcon = go.AddComponent<MapIconObject>();
        mapIcon.IconType = (MapIconTypes)reader.ReadByte();
        if (version >= 4)
        {
            mapIcon.ScaleVector = (Vector2)UsefulServer.DeSerializeVector2(reader);
        }
        if (version >= 5)
        {
            mapIcon.RequiresSpecialContract = reader.ReadBoolean();
        }
        if (version >= 1)
        {
            mapIcon.LinkedQuestID = reader.ReadInt32();
        }
        if (mapIcon.IconType == MapIconTypes.QUEST_GIVER)
        {
            mapIcon.LinkedQuestGiverID = reader.ReadInt32();
        }
        t.parent = G.S.GetObjectParent(go);
        SpawnRandomizerServer.LockedTransforms.Add(t);
        return mapIcon;
    }
}
