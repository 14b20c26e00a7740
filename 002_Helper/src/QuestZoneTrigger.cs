/*
 * Zone triggers with an integer ID that quests can query and that report player enter, stay and
 * exit events to the TasksManager. Start registers a loaded zone in the static zonesMap by ID;
 * OnDestroy or ForceRemove removes it, and negative or duplicate IDs are only logged. While the
 * player is inside, Update sends a stay event every 0.1 seconds. Save and Load share one field
 * layout, with the ID and ScaleVector appended after the collider.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class QuestZoneTrigger : CachedMonoBehaviour 
{
#region Constants
	/// <summary>
	/// Registered zones by ID; entries are added in Start, so lookups before a zone starts find
	/// nothing.
	/// </summary>
	private static Dictionary<int, QuestZoneTrigger> zonesMap = new Dictionary<int, QuestZoneTrigger>();

	/// <summary>
	/// The quest with the specified ID checks if the player has entered a certain zone. This function performs the check based on the trigger ID.
	/// </summary>
	public static bool HasPlayerEnteredZone(int id)
	{
		QuestZoneTrigger trigger = null;
		// An unregistered ID counts as not entered.
		if (zonesMap.TryGetValue(id, out trigger))
		{
			return trigger.HasEntered;
		}
		return false;
	}

	public static QuestZoneTrigger GetZone(int id)
	{
		QuestZoneTrigger trigger = null;
		// Returns null for an unregistered ID.
		if (zonesMap.TryGetValue(id, out trigger))
		{
			return trigger;
		}
		return null;
	}

#endregion

#region Shared properties
#endregion

#region Instance properties
	public int ID = -1; // no ID = no logic for you!
	public Vector2 ScaleVector = Vector2.one;
	
	public bool IsLoaded;
	private byte version = 1;

	[NonSerialized]
	private bool HasStarted;
	[NonSerialized]
	private bool HasEntered;
	
	private float nextUpdateTime;
	
	private TasksManager tasksManager;
#endregion

#region Instance methods
	private void Start()
	{
		// Zones not built by Load are removed, so only save data produces working zones.
		if (!IsLoaded)
		{
			Destroy(CachedGameObject);
			return;
		}
		if (ID >= 0)
		{
			// The first zone with a given ID keeps the slot; a later zone with the same ID is not
			// registered.
			if (zonesMap.ContainsKey(ID))
			{
				Debug.LogError("Quest zone trigger " + name + " IS INCORRECT - another quest zone with the same ID was already registered!");
			}
			else
			{
				zonesMap.Add(ID, this);
				HasEntered = false;
			}
		}
		else
		{
			Debug.LogError("Quest zone trigger " + name + " has no ID, so it will not be processed!");
		}
		// HasStarted gates the trigger callbacks, which need the tasksManager cached on the next
		// line.
		HasStarted = true;
		tasksManager = GameClient.player.tasksManager;
	}

	public void ForceRemove()
	{
		if (IsLoaded && ID >= 0)
		{
			zonesMap.Remove(ID);
		}
	}

	private void OnDestroy()
	{
		if (IsLoaded && ID >= 0)
		{
			zonesMap.Remove(ID);
		}
	}

	private void OnTriggerEnter(Collider col)
    {
		// Events are ignored until Start has run, and always ignored for zones without an ID.
		if (HasStarted && ID >= 0)
		{
			if (col.gameObject.layer == Layers.PlayerLayerIndex)
			{				
				HasEntered = true;
				// Schedules the first stay event 0.1 s after entry; entering at 5.0 sends stay
				// events on the first frames at or after 5.1, 5.2, and so on.
				nextUpdateTime = Time.time  + 0.1f;
				tasksManager.OnQuestZoneEntered(ID);
			}
		}
    }

    private void OnTriggerExit(Collider col)
    {
		if (HasStarted && ID >= 0)
		{
			if (col.gameObject.layer == Layers.PlayerLayerIndex)
			{
				HasEntered = false;
				// Zero is the value Update reads as being outside the zone, which stops stay
				// events.
				nextUpdateTime = 0f;
				tasksManager.OnQuestZoneExit(ID);
			}
		}
    }

	private void Update()
	{
		if (nextUpdateTime != 0f)
		{
			if (Time.time >= nextUpdateTime)
			{
				tasksManager.OnQuestZoneStay(ID);
				nextUpdateTime = Time.time + 0.1f;
			}
		}
	}
	
	/// <summary>
	/// Layout: version byte, name, position, Euler angles, scale, box center and size, then the ID
	/// and the two ScaleVector components.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		NewStringSaver.Save(CachedTransform.name, writer);
		UsefulServer.SerializeVector3(writer, CachedTransform.position);
		UsefulServer.SerializeVector3(writer, CachedTransform.eulerAngles);
		UsefulServer.SerializeVector3(writer, CachedTransform.localScale);
		BoxCollider collider = CachedGameObject.GetComponent<BoxCollider>();
		UsefulServer.SerializeVector3(writer, collider.center);
		UsefulServer.SerializeVector3(writer, collider.size);
		writer.Write(ID);
		writer.Write(ScaleVector.x);
		writer.Write(ScaleVector.y);
	}
	
	public static QuestZoneTrigger Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();
		
		GameObject gameObject = new GameObject();
		gameObject.layer = 2;
		Transform objTransform = gameObject.transform;
		objTransform.name = version >= 1 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);
		objTransform.position = UsefulServer.DeSerializeVector3(reader);
		objTransform.eulerAngles = UsefulServer.DeSerializeVector3(reader);
		objTransform.localScale = UsefulServer.DeSerializeVector3(reader);
		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		collider.isTrigger = true;
		collider.center = UsefulServer.DeSerializeVector3(reader);
		collider.size = UsefulServer.DeSerializeVector3(reader);
		
		QuestZoneTrigger trigger = gameObject.AddComponent<QuestZoneTrigger>();
		trigger.ID = reader.ReadInt32();
		trigger.ScaleVector.x = reader.ReadSingle();
		trigger.ScaleVector.y = reader.ReadSingle();
		
		trigger.IsLoaded = true;
		// The parent is set only when G.S exists.
		if (G.S != null)
		{
			objTransform.parent = G.S.GetObjectParent(gameObject);
		}
		SpawnRandomizerServer.LockedTransforms.Add(objTransform);
		return trigger;
	}
#endregion
}
