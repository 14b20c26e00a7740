using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A box of the map the tutorial helper watches: HasPlayerEnteredArea is true while the player is
/// inside an area with that identifier. Saved with the map's spawn data.
/// </summary>
public class HelperAreaTrigger : CachedMonoBehaviour
{
	private static Dictionary<int, int> playerInside = new Dictionary<int, int>();

	public int HelperAreaID = -1;
	private bool bInside;

	public static bool HasPlayerEnteredArea(int helperAreaID)
	{
		int count;
		return playerInside.TryGetValue(helperAreaID, out count) && count > 0;
	}

	protected virtual void OnTriggerEnter(Collider col)
	{
		if (bInside || col.gameObject.layer != (int)CollisionLayer.Player)
			return;
		bInside = true;
		int count;
		playerInside.TryGetValue(HelperAreaID, out count);
		playerInside[HelperAreaID] = count + 1;
	}

	protected virtual void OnTriggerExit(Collider col)
	{
		if (bInside && col.gameObject.layer == (int)CollisionLayer.Player)
			leave();
	}

	protected virtual void OnDestroy()
	{
		if (bInside)
			leave();
	}

	private void leave()
	{
		bInside = false;
		int count;
		if (playerInside.TryGetValue(HelperAreaID, out count))
			playerInside[HelperAreaID] = Mathf.Max(0, count - 1);
	}

	private static byte version = 1;

	public void Save(BinaryWriter writer)
	{
		SavedTriggerBox.Save(writer, version, this);
		writer.Write(HelperAreaID);
	}

	public static HelperAreaTrigger Load(BinaryReader reader)
	{
		HelperAreaTrigger trigger = SavedTriggerBox.Load<HelperAreaTrigger>(reader);
		trigger.HelperAreaID = reader.ReadInt32();
		return trigger;
	}
}
