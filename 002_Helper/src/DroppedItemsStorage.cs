/*
 * Extends ItemsStorage with where a dropped container appears in the world: its position, rotation
 * angles, prefab name and item id. Save writes the base storage first, then a version byte and
 * these fields. Load must read them back in the same order.
 */
using System.IO;
using CommonNetwork;
using UnityEngine;

public class DroppedItemsStorage : ItemsStorage
{
	public Vector3 SpawnPosition = Vector3.zero;
	public Vector3 EulerAngles = Vector3.zero;
	public string PrefabName = string.Empty;
    public int ItemID = -1; 
	private byte innerVersion = 0;

	public DroppedItemsStorage ()
	{
	}

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(innerVersion);

        //Write Additional Data    
	    writer.Write(SpawnPosition.x);
	    writer.Write(SpawnPosition.y);
	    writer.Write(SpawnPosition.z);

	    writer.Write(EulerAngles.x);
	    writer.Write(EulerAngles.y);
	    writer.Write(EulerAngles.z);

        writer.Write(PrefabName);
        writer.Write(ItemID);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);
        // The version byte is consumed to keep the stream aligned; the fields after it are read
        // the same way whatever its value.
        byte version = reader.ReadByte();
        //Read Additional Data

		SpawnPosition.x = reader.ReadSingle();
		SpawnPosition.y = reader.ReadSingle();
		SpawnPosition.z = reader.ReadSingle();

		EulerAngles.x = reader.ReadSingle();
		EulerAngles.y = reader.ReadSingle();
		EulerAngles.z = reader.ReadSingle();

		PrefabName = reader.ReadString();
        ItemID = reader.ReadInt32();
    }             

}
