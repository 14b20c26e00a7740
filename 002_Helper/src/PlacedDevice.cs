using System.IO;
using UnityEngine;

/// <summary>
/// What the built devices (trap, turret) share: the list of built ones of a kind T, the indicator
/// and count look-ups, registering as a special object unless loaded, and the saved placement
/// (prefab, item, position, yaw) that starts their saved data.
/// </summary>
public abstract class PlacedDevice<T> : Construction where T : PlacedDevice<T>
{
	protected static BetterList<T> built = new BetterList<T>();

	protected bool isLoaded;

	/// <summary>How the player registers this device.</summary>
	protected abstract SpecialObjectType SpecialType { get; }

	/// <summary>Whether the indicator shows this device as working.</summary>
	protected virtual bool IsWorking
	{
		get { return true; }
	}

	protected static void CollectDevices(float minSquareDistance, float maxSquareDistance, ConstructionData.ConstructionTypes type, ref BetterList<ConstructionData> objectsList)
	{
		if (FPSPlayer.Instance == null)
			return;
		Vector3 playerpos = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < built.size; i++)
		{
			T device = built[i];
			playerpos.y = device.CachedTransform.position.y;
			float sqrDistance = (playerpos - device.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(device.CachedTransform, sqrDistance, type, device.IsWorking));
		}
	}

	protected static int CountDevices(int itemID)
	{
		int count = 0;
		for (int i = 0; i < built.size; i++)
			if (built[i].ItemID == itemID)
				count++;
		return count;
	}

	protected override void Start()
	{
		base.Start();
		if (!built.Contains((T)this))
			built.Add((T)this);
		if (GameClient.HasPlayer && !isLoaded)
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialType);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		built.Remove((T)this);
	}

	protected static void SavePlacement(BinaryWriter writer, byte version, T device)
	{
		writer.Write(version);
		writer.Write(device.PrefabName);
		writer.Write(device.ItemID);
		writer.Write(device.CachedTransform.position.x);
		writer.Write(device.CachedTransform.position.y);
		writer.Write(device.CachedTransform.position.z);
		writer.Write(device.CachedTransform.eulerAngles.y);
	}

	protected static void LoadPlacement(BinaryReader reader, out string prefabName, out int itemID, out Vector3 position, out float yaw)
	{
		reader.ReadByte();
		prefabName = reader.ReadString();
		itemID = reader.ReadInt32();
		position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		yaw = reader.ReadSingle();
	}
}
