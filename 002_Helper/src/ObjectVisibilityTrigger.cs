using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A marked spot whose visibility the tutorial helper watches; triggers are grouped by
/// identifier, and IsVisibleByPlayer tells whether the spot is on screen. Saved with the map's
/// spawn data.
/// </summary>
public class ObjectVisibilityTrigger : CachedMonoBehaviour
{
	private static Dictionary<int, HashSet<ObjectVisibilityTrigger>> triggersMap = new Dictionary<int, HashSet<ObjectVisibilityTrigger>>();

	public int ObjectVisibilityTriggerID = -1;

	/// <summary>The live set of triggers with this identifier (created empty if none yet).</summary>
	public static HashSet<ObjectVisibilityTrigger> GetTriggersByID(int id)
	{
		HashSet<ObjectVisibilityTrigger> set;
		if (!triggersMap.TryGetValue(id, out set))
		{
			set = new HashSet<ObjectVisibilityTrigger>();
			triggersMap.Add(id, set);
		}
		return set;
	}

	public bool IsVisibleByPlayer
	{
		get
		{
			Camera camera = Camera.main;
			if (camera == null || !CachedGameObject.activeInHierarchy)
				return false;
			Vector3 posOnScreen = camera.WorldToViewportPoint(CachedTransform.position);
			return posOnScreen.z > 0 && posOnScreen.x > 0 && posOnScreen.x < 1 && posOnScreen.y > 0 && posOnScreen.y < 1;
		}
	}

	protected virtual void Start()
	{
		GetTriggersByID(ObjectVisibilityTriggerID).Add(this);
	}

	protected virtual void OnDestroy()
	{
		GetTriggersByID(ObjectVisibilityTriggerID).Remove(this);
	}

	private static byte version = 1;

	public void Save(BinaryWriter writer)
	{
		SavedTriggerBox.Save(writer, version, this);
		writer.Write(ObjectVisibilityTriggerID);
	}

	public static ObjectVisibilityTrigger Load(BinaryReader reader)
	{
		ObjectVisibilityTrigger trigger = SavedTriggerBox.Load<ObjectVisibilityTrigger>(reader);
		trigger.ObjectVisibilityTriggerID = reader.ReadInt32();
		return trigger;
	}
}
