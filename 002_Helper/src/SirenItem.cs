/*
 * Defines a usable siren item that spawns a pickup prefab in front of the player and activates it
 * after ActivationDelay. The spawn point is pushed ahead of the player and snapped to the A*
 * graph, or to the NavMesh when there is no graph. It is then raised and dropped onto the ground
 * by a raycast. The characteristics show activation delay and TTL, compared against another siren
 * when one is given.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class SirenItem : Item
{
    private byte innerVersion = 0;

    public float ActivationDelay = 0;
    
    public float TTL = 0;

    public float AINotificationPeriod = 0;

    public float SoundRange = 0;

    public float AgressionPoints = 0;

    public float SoundMemoryTime = 0;
    
    public SirenItem()
    {        
    }

    public SirenItem(Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        return new SirenItem()
        {
            ActivationDelay = ActivationDelay,
            TTL = TTL,
            AINotificationPeriod = AINotificationPeriod,
            SoundRange = SoundRange,
            AgressionPoints = AgressionPoints,
            SoundMemoryTime = SoundMemoryTime
        };
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddWeightCharacterisitc(ref characteristicsList, anotherItem);
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);

        // When anotherItem is not a SirenItem, the cast yields null and the entries show only this
        // item's values.
        SirenItem sirenItem = anotherItem != null ? (anotherItem as SirenItem) : null;

        {
            ItemCharacteristic characteristic;

            characteristic = new ItemCharacteristic();

            characteristic.Title = Locale.Instance.Get("UI/Characteristics/ActivationDelay");

            // With a comparison siren, Value holds the other siren's figure and OldValue holds
            // this one's. The format "0" rounds to whole numbers, so 5.4 against 3 shows "5"
            // against "3".
            if (sirenItem != null)
            {
                characteristic.Value = sirenItem.ActivationDelay.ToString("0");
                characteristic.OldValue = ActivationDelay.ToString("0");
            }
            else
            {
                characteristic.Value = ActivationDelay.ToString("0");
                characteristic.OldValue = string.Empty;
            }

            characteristicsList.Add(characteristic);
        }

        {
            ItemCharacteristic characteristic;

            characteristic = new ItemCharacteristic();

            characteristic.Title = Locale.Instance.Get("UI/Characteristics/TTL");

            if (sirenItem != null)
            {
                characteristic.Value = sirenItem.TTL.ToString("0");
                characteristic.OldValue = TTL.ToString("0");
            }
            else
            {
                characteristic.Value = TTL.ToString("0");
                characteristic.OldValue = string.Empty;
            }            

            characteristicsList.Add(characteristic);
        }

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override void Use(Action<bool> callback)
    {
        if (FPSPlayer.Instance == null)
        {
            if (callback != null)
            {
                callback(false);
            }

            return;
        }

        // The prefab is looked up by PrefabName under a Pickups folder in Resources. A missing
        // prefab logs an error and reports false.
        GameObject asset = Resources.Load<GameObject>("Pickups/" + PrefabName);
            
        if (asset == null)
        {
            Debug.LogError("Can't spawn siren pickup item - prefab " + PrefabName + " can't be loaded!");

            if (callback != null)
            {
                callback(false);
            }

            return;
        }

        Vector3 playerPosition = (FPSPlayer.Instance.CachedTransform.position + FPSPlayer.Instance.CachedTransform.forward * GameSettings.S.PlayerSirenSpawnDistance);
        if (AstarPath.active != null)
        {
            // An active A* pathfinder takes priority over the NavMesh.
            playerPosition = AstarPath.active.GetNearest(playerPosition, Pathfinding.NNConstraint.Default).clampedPosition;
        }
        else 
        {
            NavMeshHit navHit = new NavMeshHit();
            // Searches within 10 units using area mask 1; if nothing is found, the point stays
            // where it was.
            if (NavMesh.SamplePosition(playerPosition, out navHit, 10f, 1))
            {
                playerPosition = navHit.position;
            }
        }

        // Lifted by twice the player's collider height so the downward ray starts above the
        // ground. For example, a height of 2 raises the point by 4.
        playerPosition += FPSPlayer.Instance.CachedTransform.up * FPSPlayer.Instance.Collision.height * 2;

        RaycastHit hit;
        LayerMask layer = 5120;

        // Only y is replaced by the hit point; if the ray hits nothing, the raised height is kept.
        if (Physics.Raycast(playerPosition, -FPSPlayer.Instance.CachedTransform.up, out hit, float.PositiveInfinity, layer.value))
        {
            playerPosition.y = hit.point.y;
        }


        GameObject newPickupGO = UnityEngine.Object.Instantiate(asset) as GameObject;

        SirenPickup pickup = newPickupGO.GetComponent<SirenPickup>();

        pickup.SetItemData(this);
        pickup.CachedTransform.position = playerPosition;
        pickup.CachedTransform.parent = G.S.GetObjectParent(newPickupGO);
        pickup.CachedTransform.LookAt(FPSPlayer.Instance.CachedTransform);

        // Use reports true once the pickup is activated; this method does not change the item's
        // amount.
        pickup.Activate(ActivationDelay);

        if (callback != null)
        {
            callback(true);
        }
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        writer.Write(ActivationDelay);
        writer.Write(TTL);
        writer.Write(AINotificationPeriod);
        writer.Write(SoundRange);
        writer.Write(AgressionPoints);
        writer.Write(SoundMemoryTime);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        // Consumed to keep the stream aligned; all six floats follow in the order Save wrote them.
        byte version = reader.ReadByte();

        ActivationDelay = reader.ReadSingle();
        TTL = reader.ReadSingle();
        AINotificationPeriod = reader.ReadSingle();
        SoundRange = reader.ReadSingle();
        AgressionPoints = reader.ReadSingle();
        SoundMemoryTime = reader.ReadSingle();
    }
}
