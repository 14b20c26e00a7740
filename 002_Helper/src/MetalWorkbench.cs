/*
 * Tracks every started metal workbench in a static set and lets the player interact with one while
 * standing in its trigger while the bench is visible. Trigger events and each OnUpdate call feed
 * checkState, which writes the player's IsNearMetalWorkbench flag only when this bench's own state
 * changes. Static helpers search the set for the nearest visible bench, list the benches within a
 * distance band, or count benches by item ID. Save and Load persist the prefab name, item ID and
 * manual placement, and loaded benches skip the special-object registration done for newly placed
 * ones.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CommonNetwork;

public class MetalWorkbench : Construction
{
    public static HashSet<MetalWorkbench> AllMetalWorkbenches = new HashSet<MetalWorkbench>();
    private bool bLoaded;
    private bool bHasPlayerInside;
    private bool bCanBeInteractedWith;
    private static byte version = 1;

    public static MetalWorkbench GetNearest(Vector3 position, out float nearestMetalWorkbenchSqrDistance)
    {
        MetalWorkbench nearestMetalWorkbench = null;
        nearestMetalWorkbenchSqrDistance = float.MaxValue;
        foreach (MetalWorkbench mb in AllMetalWorkbenches)
        {
            // Benches the player cannot see are skipped; if none qualify, the result is null and
            // the distance stays at float.MaxValue.
            if (!mb.IsVisibleByPlayer)
            {
                continue;
            }
            // Only the local copy of position changes, which flattens each comparison to the
            // horizontal plane; because the test uses <=, a tie goes to the bench iterated later.
            position.y = mb.CachedTransform.position.y;
            float sqrDistanceToPlayer = (mb.CachedTransform.position - position).sqrMagnitude;
            if (sqrDistanceToPlayer <= nearestMetalWorkbenchSqrDistance)
            {
                nearestMetalWorkbench = mb;
                nearestMetalWorkbenchSqrDistance = sqrDistanceToPlayer;
            }
        }
        return nearestMetalWorkbench;
    }

    public static void GetMetalWorkbenches(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
    {
        Vector3 position = FPSPlayer.Instance.CachedTransform.position;
        foreach (MetalWorkbench mb in AllMetalWorkbenches)
        {
            position.y = mb.CachedTransform.position.y;
            // Unlike GetNearest, this does not check visibility, and it appends to the list
            // without clearing it.
            float sqrDistanceToObject = (position - mb.CachedTransform.position).sqrMagnitude;
            if (sqrDistanceToObject >= minSquareDistance && sqrDistanceToObject <= maxSquareDistance)
            {
                objectsList.Add(new ConstructionData(mb.CachedTransform, sqrDistanceToObject, ConstructionData.ConstructionTypes.METAL_WORKBENCH, true));
            }
        }
    }

    public static int GetMetalWorkbenchesCount(int itemID)
    {
        int count = 0;
        foreach (MetalWorkbench mb in AllMetalWorkbenches)
        {
            if (mb.ItemID == itemID)
            {
                count++;
            }
        }
        return count;
    }

    public override void Initialize(Item item)
    {
        PrefabName = item.PrefabName;
        ItemID = item.ID;
    }

    public override RecipeData.Types GetConstructionType()
    {
        return RecipeData.Types.METAL_WORKBENCH;
    }

    private void checkState()
    {
        bool bNewState = bHasPlayerInside && IsVisibleByPlayer;
        if (bCanBeInteractedWith != bNewState)
        {
            bCanBeInteractedWith = bNewState;
            GameClient.player.PlayerData.IsNearMetalWorkbench = bCanBeInteractedWith;
        }
    }

    protected override void Start()
    {
        base.Start();
        if (!bLoaded)
        {
            GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.MetalWorkbench);
            bLoaded = true;
        }
        AllMetalWorkbenches.Add(this);
    }

    protected override void OnUpdate(float sqrDistanceToPlayer)
    {
        // Visibility can change without any trigger event, so the state is checked again on every
        // update.
        checkState();
    }

    public void OnTriggerEnter(Collider col)
    {
        if (!bHasPlayerInside && col.gameObject.layer == Layers.PlayerLayerIndex)
        {
            bHasPlayerInside = true;
            checkState();
        }
    }

    public void OnTriggerExit(Collider col)
    {
        if (bHasPlayerInside && col.gameObject.layer == Layers.PlayerLayerIndex)
        {
            bHasPlayerInside = false;
            checkState();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Clears the player's flag if the bench is destroyed while the player is inside, provided
        // a player still exists.
        if (bHasPlayerInside && GameClient.HasPlayer)
        {
            bHasPlayerInside = false;
            checkState();
        }
        AllMetalWorkbenches.Remove(this);
    }

    public static void Save(BinaryWriter writer, GameObject go)
    {
        writer.Write(version);

        MetalWorkbench mb = go.GetComponent<MetalWorkbench>();
        writer.Write(mb.PrefabName);
        writer.Write(mb.ItemID);
        writer.Write(mb.IsPlacedManually);
    }

    public static GameObject Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();

        string prefabName = reader.ReadString();
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        // Instantiate runs Awake but defers Start, so bLoaded is set below before Start checks it.
        GameObject loadedGO = (GameObject)Instantiate(prefab);
        MetalWorkbench construction = loadedGO.GetComponent<MetalWorkbench>();
        construction.PrefabName = prefabName;
        construction.ItemID = reader.ReadInt32();
        // Version 0 records lack the manual-placement flag, so it is left unread.
        if (version >= 1)
        {
            construction.IsPlacedManually = reader.ReadBoolean();
        }
        construction.ManualConstructionItemID = -1;
        construction.bLoaded = true;
        return construction.CachedGameObject;
    }
}
