/*
 * Keeps the scene's spawners, spawn zones and triggers in one component and drives them over
 * in-game time. Fresh data comes from a binary data file via LoadData, which reads it back through
 * Load. SaveScene and LoadScene write and restore the same blocks with the save. StartMe runs
 * once, at the first Update at the latest; on a fresh offline game it loads the file, expands the
 * listed spawners with a stored seed and spawns everything. When a save is loaded, a second small
 * load of the file is merged in by spawner ID, so spawners added to or removed from the file since
 * the save take effect. Update respawns on each hour change and on quest refresh, and while
 * streaming it retries pending chunk spawns.
 */
using System.IO;
using System.Collections.Generic;

using UnityEngine;
using System;

/// <summary>
/// Implements ISerializable through Save and Load: one version byte leads the stream, and later
/// blocks are read only when that version says they were written.
/// </summary>
public class MasterSpawner : CachedMonoBehaviour, ISerializable
{
	#region STATIC
	
	/// <summary>
	/// Set by other code to ask for a quest respawn; Update handles it on the next frame by calling
	/// UpdateSpawnersQuest and then resets it to false.
	/// </summary>
	public static bool RefreshQuests = false;
	/// <summary>
	/// False from Awake until StartMe finishes. The S getter sets it false again whenever it has to
	/// search, and so do OnDestroy and ResetDestuctive.
	/// </summary>
	public static bool IsReady = false;
	private static MapDescription _CurrentMapDescrition;
	/// <summary>
	/// Resolved lazily from the current map ID and cached until OnDestroy clears it. A null lookup
	/// result is not cached, so the lookup is retried on every access.
	/// </summary>
	public static MapDescription CurrentMapDescrition
	{
		get
		{
			if (_CurrentMapDescrition == null)
			{
				int mapId = GlobalPlayerData.S.CurrentMapID;
				_CurrentMapDescrition = MapsDescriptions.S.GetMapByID(mapId);
			}
			
			return _CurrentMapDescrition;
		}
	}
	
	/// <summary>
	/// Reads the cached field directly, so unlike S it never starts a scene search.
	/// </summary>
	public static bool isInstantiated()
	{
		return _S != null;
	}

	/// <summary>
	/// Streaming mode means GridStreaming.S is non-null; it is passed to every spawn, scene save
	/// and scene load, and it turns on the per-chunk retry list.
	/// </summary>
	private static bool IsStreaming
	{
		get
		{
			return GridStreaming.S != null;
		}
	}
	
	private static MasterSpawner _S;
	/// <summary>
	/// Falls back to FindObjectOfType when Awake has not run yet or the instance was destroyed. A
	/// search clears IsReady because StartMe may not have run for the instance it finds.
	/// </summary>
	public static MasterSpawner S
	{
		get
		{
			if (_S == null)
			{
                IsReady = false;
				_S = FindObjectOfType<MasterSpawner>();
			}
			return _S;
		}
	}
	
	#endregion

	#region PUBLIC FIELDS

	/// <summary>
	/// Name of the file under SpawnZones/ that LoadData reads. StartMe (when streaming) and
	/// LoadScene overwrite it with the map description's spawner file.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public string MyPath = string.Empty;

	[HideInInspector]
	[SerializeField]
	public int MapID;

	[HideInInspector]
	[SerializeField]
	public int CurrentID;

	/// <summary>
	/// Passed with the global visibility distance to SpawnRandomizerServer.SetSpawnLimit before
	/// each initial spawn and on every frame.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public int SpawnLimit = 50;

	/// <summary>
	/// Forwarded unchanged to every SpawnOnline call.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public bool UseNewSpawnConcept = false;

	/// <summary>
	/// DescribedTypes, Restrictions and Weights are parallel lists. Save writes entry i of all
	/// three together, so they must keep equal lengths, and all three are handed with the listed
	/// spawners to ListedSpawnRandomizerServer.SetUpSpawners.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public List<int> DescribedTypes = new List<int>();

	[HideInInspector]
	[SerializeField]
	public List<int> Restrictions = new List<int>();

	[HideInInspector]
	[SerializeField]
	public List<float> Weights = new List<float>();

	[NonSerialized]
	[HideInInspector]
	public HashSet<GameObject> AllTriggerableObjects = new HashSet<GameObject>();

	/// <summary>
	/// Listed spawners are expanded by SetUpSpawners into plain spawners, which are appended to
	/// ObjectSpawners; LoadScene empties this list once it has done that.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public List<ListedSpawnRandomizerServer> ListedObjectSpawners = new List<ListedSpawnRandomizerServer>();

	/// <summary>
	/// Spawners run on each spawn pass; Spawn removes a Once-type spawner as soon as it has spawned
	/// something.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public List<SpawnRandomizerServer> ObjectSpawners = new List<SpawnRandomizerServer>();

	/// <summary>
	/// IDs of file spawners that the current state knows. LoadScene compares them with the freshly
	/// loaded IDs to decide which spawners to add and which to drop.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public List<int> SpawnersIDs = new List<int>();

	/// <summary>
	/// Holds only the zones whose CheckSpawn passed during Load.
	/// </summary>
	[NonSerialized]
	private List<PlayerSpawnZoneServer> PlayerSpawners = new List<PlayerSpawnZoneServer>();

	[NonSerialized]
	private List<InsanitySpawnZoneServer> InsanitySpawners = new List<InsanitySpawnZoneServer>();

	[NonSerialized]
	private List<QuestZoneTrigger> QuestTriggers = new List<QuestZoneTrigger>();

	[NonSerialized]
	private List<MapIconObject> MapIcons = new List<MapIconObject>();

	[NonSerialized]
	private List<MessageTrigger> MessageTriggers = new List<MessageTrigger>();

	[NonSerialized]
	private List<WaterFreeZoneTrigger> WaterFreeZoneTriggers = new List<WaterFreeZoneTrigger>();

	[NonSerialized]
	private List<Dungeons.TeleportEnter> Teleports = new List<Dungeons.TeleportEnter>();

	[NonSerialized]
	private List<SpecialObject> SpecialObjects = new List<SpecialObject>();

	[NonSerialized]
	private List<QuestSystemActivationTrigger> QuestActivationTriggers = new List<QuestSystemActivationTrigger>();

	[NonSerialized]
	private List<HelperAreaTrigger> HelperAreaTriggers = new List<HelperAreaTrigger>();

	[NonSerialized]
	private List<ObjectVisibilityTrigger> ObjectVisibilityTriggers = new List<ObjectVisibilityTrigger>();

    [NonSerialized]
    private List<WavesController> WavesControllers = new List<WavesController>();

    #endregion

    #region PRIVATE FIELDS

    /// <summary>
    /// When true, Load fills the Small lists instead of the live ones and returns right after the
    /// player spawn zones, so every trigger list keeps its contents. LoadScene sets it only around
    /// its own LoadData call.
    /// </summary>
    [System.NonSerialized]
	private bool DoSmallLoad = false;

	/// <summary>
	/// Scratch results of the small load; LoadScene clears them when it finishes.
	/// </summary>
	[NonSerialized]
	private List<int> SmallSpawnersIDs = new List<int>();

	[NonSerialized]
	private List<ListedSpawnRandomizerServer> SmallListedSpawners = new List<ListedSpawnRandomizerServer>();

	[NonSerialized]
	private List<SpawnRandomizerServer> SmallObjectSpawners = new List<SpawnRandomizerServer>();
	
	/// <summary>
	/// Bits for layers 9, 10, 12 and 13; passed to every spawner and spawn zone.
	/// </summary>
	public LayerMask LayersMask = (1 << 13) | (1 << 12) | (1 << 10) | (1 << 9);
	/// <summary>
	/// Hour of the last spawn pass. Update compares the current hour with it to detect a change,
	/// and SkipHours advances it.
	/// </summary>
	private byte LastHour = 0;

	[HideInInspector]
	[SerializeField]
	public float CollisionModifier = 1f;

	/// <summary>
	/// Chunk coordinates whose spawn is still pending while streaming. StartMe creates the list
	/// only in streaming mode, and Update drains it.
	/// </summary>
	private BetterList<TwoInts> SpawnStuffHere;
	
	private GlobalPlayerData globalPlayerData;

	/// <summary>
	/// Leads every scene save, ahead of the spawner data.
	/// </summary>
	private byte sceneVersion;
	#endregion

	#region SAVER

	

	/// <summary>
	/// Format version that Save writes first. Load gates its blocks on it: 1 adds the described
	/// types, 2 special objects, 4 quest activation triggers, 5 water-free zones, 6 moves listed
	/// spawners and IDs to the front, 7 helper and visibility triggers, 8 special-object versioning
	/// and 9 waves controllers; below 3, an extra block is read and skipped. A block added to Save
	/// needs a higher number here.
	/// </summary>
	private byte version
	{
		get
		{
			return 9;
		}
	}

	/// <summary>
	/// Hands this component to Useful.LoadUpdatableData as the target for the file's data. Both
	/// string savers are started before the read and ended after it, and the loader's result is
	/// returned.
	/// </summary>
	public bool LoadData()
	{
		NewStringSaver.StartOperations();
		ObsoleteStringSaver.StartOperations();
		bool res = Useful.LoadUpdatableData("SpawnZones/" + MyPath, "Data", this, 0d);
		NewStringSaver.EndOperations();
		ObsoleteStringSaver.EndOperations();
		return res;
	}

	/// <summary>
	/// Linear scan comparing with ==; returns false for an empty array.
	/// </summary>
	private bool ListedSpawnersContains(ListedSpawnRandomizer[] lspawnList, SpawnRandomizer obj)
	{
		for (int i = 0; i < lspawnList.Length; i++)
			if (lspawnList[i] == obj)
				return true;
		
		return false;
	}

	/// <summary>
	/// Writes blocks in a fixed order that Load mirrors: each block is a count followed by its
	/// items. Adding or reordering a block needs the matching change in Load and a new version.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		int spawnLimit = 2;

		writer.Write(version);
		int count = ObjectSpawners.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			SpawnRandomizerServer spawner = ObjectSpawners[i];
            if ((spawner.SpawnType != SpawnRandomizerServer.SpawnTypeEnum.Once) || (spawner.DestroyOffTime))
            {
                spawnLimit = Mathf.Max(spawnLimit, ObjectSpawners[i].MaxLevel + 1);
            }
			// Prefabbed spawners are written as the flag alone, and Load skips them, so they are
			// not rebuilt from this stream.
			writer.Write(spawner.IsPrefabbedSpawner);
			if (!spawner.IsPrefabbedSpawner)
				spawner.Save(writer);
		}

		count = ListedObjectSpawners.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			ListedSpawnRandomizerServer spawner = ListedObjectSpawners[i];
            if ((spawner.SpawnType != SpawnRandomizerServer.SpawnTypeEnum.Once) || (spawner.DestroyOffTime))
            {
                spawnLimit = Mathf.Max(spawnLimit, spawner.MaxLevel + 1);
            }
			spawner.Save(writer);
		}


		count = SpawnersIDs.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			writer.Write(SpawnersIDs[i]);
		}
		
		count = PlayerSpawners.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			PlayerSpawners[i].Save(writer);
		}

		count = InsanitySpawners.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			InsanitySpawners[i].Save(writer);
		}

		count = QuestTriggers.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			QuestTriggers[i].Save(writer);
		}

		count = MapIcons.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			MapIcons[i].Save(writer);
		}

		count = MessageTriggers.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			MessageTriggers[i].Save(writer);
		}

		count = WaterFreeZoneTriggers.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			WaterFreeZoneTriggers[i].Save(writer);
		}


        // Destroyed teleports compare equal to null through Unity's operator and are dropped
        // before counting, so the count written matches the items written. The i-- re-checks the
        // entry that shifted down into the gap.
        for (int i = 0; i < Teleports.Count; i++)
            if (Teleports[i] == null)
            {
                Teleports.RemoveAt(i);
                i--;
            }

		count = Teleports.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			Teleports[i].Save(writer);
		}

		count = HelperAreaTriggers.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			HelperAreaTriggers[i].Save(writer);
		}

		count = ObjectVisibilityTriggers.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			ObjectVisibilityTriggers[i].Save(writer);
		}

		// Requires Restrictions and Weights to have at least as many entries as DescribedTypes.
		count = DescribedTypes.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			writer.Write(DescribedTypes[i]);
			writer.Write(Restrictions[i]);
			writer.Write(Weights[i]);
		}

		count = SpecialObjects.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			SpecialObjects[i].Save(writer);
		}

        // Same pruning as for teleports, so the count matches the items that follow it.
        for (int i = 0; i < QuestActivationTriggers.Count; i++)
            if (QuestActivationTriggers[i] == null)
            {
                QuestActivationTriggers.RemoveAt(i);
                i--;
            }

        count = QuestActivationTriggers.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			QuestActivationTriggers[i].Save(writer);
		}

        count = WavesControllers.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
        {
            WavesControllers[i].Save(writer);
        }
	}

	/// <summary>
	/// Reads the blocks Save writes and gates each optional block on the stored version. Each list
	/// is cleared before it is refilled, so a load replaces its contents. For example, a version 5
	/// stream has no listed-spawner block up front and no helper or visibility triggers, and its
	/// listed spawners are read later, just before the described types.
	/// </summary>
	public void Load(BinaryReader reader)
	{

		byte ver = reader.ReadByte();
        // Static switch consulted by SpecialObject loading further down; it stays set after this
        // call returns.
        SpecialObject.IsVersioningSupported = ver >= 8;

		if (!DoSmallLoad)
		{
			// A full load also clears the shared SpawnRandomizerServer state. A small load must
			// leave the live spawners alone, so it clears only its own list.
			SpawnRandomizerServer.ClearAll();
			ObjectSpawners.Clear();
		}
		else
		{
			SmallObjectSpawners.Clear();
		}

		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
            bool isPrefabbed = false;
            // Prefabbed entries carry only the flag, so nothing more is read for them.
            isPrefabbed = reader.ReadBoolean();
			if (!isPrefabbed) //if not prefab spawner
			{
				SpawnRandomizerServer spawner = new SpawnRandomizerServer();
				spawner.Load(reader);
				if (!DoSmallLoad)
					ObjectSpawners.Add(spawner);
				else
					SmallObjectSpawners.Add(spawner);
			}

		}

		if (!DoSmallLoad)
		{
			ListedObjectSpawners.Clear();
			SpawnersIDs.Clear();
		}
		else
		{
			SmallListedSpawners.Clear();
			SmallSpawnersIDs.Clear();
		}
		// Streams older than version 6 have neither block here. Their listed spawners come later
		// and they carry no IDs, which leaves SpawnersIDs empty and makes LoadScene reroll.
		if (ver >= 6)
		{
			count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				ListedSpawnRandomizerServer spawner = new ListedSpawnRandomizerServer();
				spawner.Load(reader);
				if (!DoSmallLoad)
					ListedObjectSpawners.Add(spawner);
				else
					SmallListedSpawners.Add(spawner);
			}

			count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				if (!DoSmallLoad)
					SpawnersIDs.Add(reader.ReadInt32());
				else
					SmallSpawnersIDs.Add(reader.ReadInt32());
			}
		}

		PlayerSpawners.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			PlayerSpawnZoneServer playerSpawner = new PlayerSpawnZoneServer();
			playerSpawner.Load(reader);
            // A zone that fails CheckSpawn has already been read in full, which keeps the stream
            // aligned, and is then discarded.
            if (playerSpawner.CheckSpawn())
                PlayerSpawners.Add(playerSpawner);
		}

		// Player zones are replaced on both kinds of load, so after LoadScene they come from the
		// data file. The small load needs nothing further and leaves the rest of the stream
		// unread.
		if (DoSmallLoad)
			return;

		InsanitySpawners.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			InsanitySpawnZoneServer insanitySpawner = new InsanitySpawnZoneServer();
			insanitySpawner.Load(reader);

			InsanitySpawners.Add(insanitySpawner);
		}

		QuestTriggers.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			QuestTriggers.Add(QuestZoneTrigger.Load(reader));
		}

		MapIcons.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			MapIcons.Add(MapIconObject.Load(reader));
		}

		MessageTriggers.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			MessageTriggers.Add(MessageTrigger.Load(reader));
		}
      
		WaterFreeZoneTriggers.Clear();
		if (ver >= 5)
		{
			count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				WaterFreeZoneTriggers.Add(WaterFreeZoneTrigger.Load(reader));
			}

		}
	    // Streams below version 3 hold a block of ObjectInteractionTrigger records; they are read
	    // only to move past them.
	    if(ver < 3)
        {
			count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var tr = ObjectInteractionTrigger.Load(reader);
			}
        }
		
		Teleports.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			Teleports.Add(Dungeons.TeleportEnter.Load(reader));
		}

		HelperAreaTriggers.Clear();
		ObjectVisibilityTriggers.Clear();
		if (ver >= 7)
		{
			count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				HelperAreaTriggers.Add(HelperAreaTrigger.Load(reader));
			}

			count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				ObjectVisibilityTriggers.Add(ObjectVisibilityTrigger.Load(reader));
			}
		}

		// DescribedTypes, Restrictions and Weights are cleared first, as the other lists are, so
		// each load replaces what is already there.
		DescribedTypes.Clear();
		Restrictions.Clear();
		Weights.Clear();
		if (ver >= 1)
		{
			// In the old layout, listed spawners sit here and always go to the live list, whatever
			// DoSmallLoad says.
			if (ver < 6)
			{
				count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					ListedSpawnRandomizerServer spawner = new ListedSpawnRandomizerServer();
					spawner.Load(reader);
					ListedObjectSpawners.Add(spawner);
				}
			}

			count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				DescribedTypes.Add(reader.ReadInt32());
				Restrictions.Add(reader.ReadInt32());
				Weights.Add(reader.ReadSingle());
			}
		}

		SpecialObjects.Clear();
		if (ver >= 2)
		{
			count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				// Each special object is instantiated at once from its prefab at the saved
				// position and rotation. Only objects not marked oneTime are registered with
				// SpawnRandomizerServer.
				SpecialObject so = new SpecialObject();
				so.Load(reader);

				GameObject prefabbed = ResourcesLoader.LoadGameObject(so.prefab);
				prefabbed = (GameObject)GameObject.Instantiate(prefabbed, so.pos, Quaternion.Euler(so.rot));
				prefabbed.transform.parent = G.S.GetObjectParent(prefabbed);

				if (!so.oneTime)
					SpawnRandomizerServer.RegisterPrefabObject(prefabbed, so.prefab);
			}
		}

		QuestActivationTriggers.Clear();
		if (ver >= 4)
		{
			count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				QuestActivationTriggers.Add(QuestSystemActivationTrigger.Load(reader));
			}
		}

        WavesControllers.Clear();
        if (ver >= 9)
        {
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                WavesController controller = new WavesController();
                controller.Load(reader);
                WavesControllers.Add(controller);
            }
        }
    }

	/// <summary>
	/// Scene save layout: scene version byte, the Save blocks, a flag followed by the outburst
	/// controller's data when one exists, then the SpawnRandomizerServer scene state. LoadScene
	/// reads these parts in the same order.
	/// </summary>
	public void SaveScene(BinaryWriter writer)
	{
		writer.Write(sceneVersion);

		Save(writer);

		bool hasOutburstController = OutburstController.S != null;

		writer.Write(hasOutburstController);
		if (hasOutburstController)
			OutburstController.S.Save(writer);

		SpawnRandomizerServer.SaveScene(writer, IsStreaming);
	}

	/// <summary>
	/// Restores the saved spawners, then reconciles them with the current data file by spawner ID.
	/// IDs that vanished from the file are removed from the live lists; IDs new in the file are
	/// added and spawned at once. A save with no IDs is rebuilt from scratch instead.
	/// </summary>
	public void LoadScene(BinaryReader reader)
	{
		if (globalPlayerData == null) globalPlayerData = GlobalPlayerData.S;
        Player pl = GameClient.player;
		DayController dayController = DayController.S;
		byte savedSceneVersion = reader.ReadByte();
		Load(reader);

		bool hasOutburstController = reader.ReadBoolean();

		OutburstController.ResetSearch();
		if (hasOutburstController && OutburstController.S != null)
			OutburstController.S.Load(reader);
		else if (hasOutburstController && OutburstController.S == null)
			Debug.LogError("Scene was saved with outburst controller, but is trying to load without it");


		SpawnRandomizerServer.LoadScene(reader, IsStreaming);

		// Saves older than version 6, and saves that stored no IDs, take this path. RerollSpawn
		// rebuilds everything from the data file.
		if (SpawnersIDs.Count == 0)
		{
			Debug.Log("Scene rerolled, because of spawner system renewal");
			RerollSpawn();
		}
		else
		{
			// The small load reads the current map's file into the Small lists and leaves the
			// restored live lists untouched.
			MyPath = CurrentMapDescrition.SpawnerDataFile;
			DoSmallLoad = true;
			LoadData();
			DoSmallLoad = false;

			SpawnRandomizerServer.RecheckObjects(SmallSpawnersIDs);

			// The first pass removes IDs the file no longer has. Example: saved IDs [1,2,3] and
			// file IDs [2,3,4]: ID 1 is removed here along with its spawner, which is looked for
			// first in ObjectSpawners and then in ListedObjectSpawners. The i-- stops the scan
			// from skipping the entry that shifts down.
			for (int i = 0; i < SpawnersIDs.Count; i++)
			{
				int id = SpawnersIDs[i];
				if (!SmallSpawnersIDs.Contains(id))
				{
					SpawnersIDs.RemoveAt(i);
					i--;

					bool removedHere = false;

					for (int j = 0; j < ObjectSpawners.Count; j++)
					{
						if (ObjectSpawners[j].ID == id)
						{
							ObjectSpawners.RemoveAt(j);
							removedHere = true;
							break;
						}
					}

					if (!removedHere)
					{
						for (int j = 0; j < ListedObjectSpawners.Count; j++)
						{
							if (ListedObjectSpawners[j].ID == id)
							{
								ListedObjectSpawners.RemoveAt(j);
								removedHere = true;
								break;
							}
						}
					}
				}
			}
            // The limit is set before the second pass because spawners found there spawn
            // immediately.
            SpawnRandomizerServer.SetSpawnLimit(globalPlayerData.Settings.GlobalVisibilityDistance, SpawnLimit);
            // The second pass adds IDs found only in the file; in the example, ID 4 is appended to
            // SpawnersIDs. A plain spawner is spawned at once as an initial spawn at its new last
            // index. A listed one only joins ListedObjectSpawners and is expanded below.
            for (int i = 0; i < SmallSpawnersIDs.Count; i++)
			{
				int id = SmallSpawnersIDs[i];
				if (!SpawnersIDs.Contains(id))
				{
					SpawnersIDs.Add(id);

					bool addedHere = false;

					for (int j = 0; j < SmallObjectSpawners.Count; j++)
					{
						SpawnRandomizerServer objSpawner = SmallObjectSpawners[j];
						if (objSpawner.ID == id)
						{
							ObjectSpawners.Add(objSpawner);
							objSpawner.SpawnOnline(pl, dayController, LayersMask, CollisionModifier, ObjectSpawners.Count - 1, true, IsStreaming,
								dayController.CurrentHour, pl.PlayerData.Day, false, UseNewSpawnConcept);
							addedHere = true;
							break;
						}
					}

					if (!addedHere)
					{
						for (int j = 0; j < SmallListedSpawners.Count; j++)
						{
							if (SmallListedSpawners[j].ID == id)
							{
								ListedObjectSpawners.Add(SmallListedSpawners[j]);
								addedHere = true;
								break;
							}
						}
					}
				}
			}

			// Expands every listed spawner now held, both restored and new, without the stored
			// seed that InitListedSpawners applies. Each result is appended and spawned online as
			// an initial spawn. The listed list is cleared afterwards, so these spawners are
			// expanded only here.
			List<SpawnRandomizerServer> resSpawners = ListedSpawnRandomizerServer.SetUpSpawners(ListedObjectSpawners, DescribedTypes, Restrictions, Weights);
			for (int i = 0; i < resSpawners.Count; i++)
			{
				SpawnRandomizerServer curr = resSpawners[i];
				ObjectSpawners.Add(curr);
				curr.SpawnOnline(pl, dayController, LayersMask, CollisionModifier, ObjectSpawners.Count - 1, true, IsStreaming, dayController.CurrentHour,
					pl.PlayerData.Day, false, UseNewSpawnConcept);
			}

			SmallSpawnersIDs.Clear();
			SmallObjectSpawners.Clear();
			SmallListedSpawners.Clear();
			ListedObjectSpawners.Clear();
		}
	}
	#endregion

	#region UPDATES
	
	/// <summary>
	/// One spawn pass over ObjectSpawners, passing each spawner its current index. A Once-type
	/// spawner that produced something is removed at once so it never fires again, and the i--
	/// keeps the loop on the entry that shifted into the gap. Quest passes also refresh markers
	/// afterwards.
	/// </summary>
	public void Spawn(Player player, DayController dayController, bool isInitial, byte hour, int curDay, bool questSpawn)
	{
		for (int i = 0; i < ObjectSpawners.Count; i++)
		{
			SpawnRandomizerServer curr = ObjectSpawners[i];
			curr.SpawnOnline(player, dayController, LayersMask, CollisionModifier, i, isInitial, IsStreaming, hour, curDay, questSpawn, UseNewSpawnConcept);
			if (curr.SomethingSpawned && curr.SpawnType == SpawnRandomizerServer.SpawnTypeEnum.Once)
			{
				ObjectSpawners.RemoveAt(i);
				i--;
			}
		}

		if (questSpawn) SpawnRandomizerServer.SetUpMarkers();
	}

	/// <summary>
	/// Spawns a single spawner that is outside the list, passing -1 as its index, and returns the
	/// result of SpawnOnline.
	/// </summary>
	public int SpawnSpecificSpawner(SpawnRandomizerServer srs, bool isInitial, byte hour, int curDay, bool questSpawn)
	{
		return
		srs.SpawnOnline(GameClient.player, DayController.S, LayersMask, CollisionModifier, -1, isInitial, IsStreaming, hour, curDay, questSpawn, UseNewSpawnConcept);
	}

	private bool isStarted = false;
	/// <summary>
	/// Runs once until ResetDestuctive clears isStarted. When streaming, the file path comes from
	/// the map description, and a missing description returns before IsReady is set; StartMe is not
	/// retried after that. Offline, a player without saved data gets a full load and initial spawn,
	/// and HasSavedData is then set so later starts skip that step. In any other mode an error is
	/// logged and start-up continues.
	/// </summary>
	public void StartMe()
	{
        
        if (isStarted)
            return;
        
	    isStarted = true;
        LastHour = DayController.S.CurrentHour;

		if (GridStreaming.S != null)
		{
			if (CurrentMapDescrition ==null)
			{
				int mapId = GlobalPlayerData.S.CurrentMapID;
				Debug.LogError("Map id "+mapId+" is not described");
				return;
			}
			MyPath = CurrentMapDescrition.SpawnerDataFile;
		}
		if (GameClient.S.IsOfflineMode())
		{


		    Player player = GameClient.player;

		    if (!player.PlayerData.HasSavedData)
		    {
		        DoSmallLoad = false;
		        LoadData();
		        InitListedSpawners();
                if (globalPlayerData == null) globalPlayerData = GlobalPlayerData.S;
                SpawnRandomizerServer.SetSpawnLimit(globalPlayerData.Settings.GlobalVisibilityDistance, SpawnLimit);
                Spawn(player, DayController.S, true, LastHour, player.PlayerData.Day, false);
		        player.PlayerData.HasSavedData = true;
		    }
		}
		else
		{ 
			Debug.LogError("Stuff you are trying to use is not yet implemented. Maybe you should disable server support? Or ask someone to fix stuff :)");
		}

		// Created after the initial spawn, so in streaming mode LoadChunk must not be called
		// before StartMe.
		if (IsStreaming)
			SpawnStuffHere = new BetterList<TwoInts>();

		IsReady = true;
	}

	/// <summary>
	/// Runs a quest spawn pass at the current hour, then a quest-mode removal; Update calls it when
	/// RefreshQuests is set.
	/// </summary>
	public void UpdateSpawnersQuest()
	{
		Player player = GameClient.player;

		int curDay = player.PlayerData.Day;
		byte hour = DayController.S.CurrentHour;

		Spawn(player, DayController.S, false, hour, curDay, true);
		SpawnRandomizerServer.RemoveStuff(curDay, hour, true);
	}

	/// <summary>
	/// Per-frame order: refresh the spawn limit, start if needed, handle a quest refresh, process
	/// delayed actions, then run an hourly pass if the hour changed. In that hourly pass, old
	/// objects are removed before new ones spawn. While streaming, pending chunks are retried and
	/// dropped once SpawnAt returns false; finished wave controllers are removed last.
	/// </summary>
	public void Update()
	{
	    // Reads globalPlayerData, which Awake set, so it works before StartMe has run.
	    SpawnRandomizerServer.SetSpawnLimit(globalPlayerData.Settings.GlobalVisibilityDistance, SpawnLimit);
	    if (!isStarted)
		{
			StartMe();
		}
		if (RefreshQuests)
		{
			UpdateSpawnersQuest();
			RefreshQuests = false;
		}

		SpawnRandomizerServer.ProcessDelayedActions();


		byte hour = DayController.S.CurrentHour;
		
		// Runs one pass per change, so if several hours passed between frames, only the new hour
		// gets a pass. Multi-hour jumps go through SkipHours instead.
		if (hour != LastHour)
		{
			Player player = GameClient.player;

			int curDay = player.PlayerData.Day;
			SpawnRandomizerServer.RemoveStuff(curDay, hour, false);
			Spawn(player, DayController.S, false, hour, curDay, false);
			LastHour = hour;
		}
		
		ResourcesLoader.ClearAll();

		if (IsStreaming)
		{
			for (int i = 0; i < SpawnStuffHere.size; i++)
			{
				TwoInts curr = SpawnStuffHere[i];
				if (!SpawnRandomizerServer.SpawnAt(curr.x, curr.z))
				{
					SpawnStuffHere.RemoveAt(i);
					i--;
				}
			}
		}

        for (int i = 0; i < WavesControllers.Count; i++)
        {
            if (WavesControllers[i].IsComplete())
            {
                WavesControllers.RemoveAt(i);
                i--;
            }
        }
	}

	/// <summary>
	/// Gives each skipped hour its own spawn pass, wrapping at 24 and starting a new day when the
	/// hour reaches StartTime. Example: LastHour 22, amount 3, StartTime 0: passes run at 23, at 0
	/// on day+1 and at 1, then LastHour becomes 1. Removal runs once at the end with the final day
	/// and hour; with amount 0 it runs at LastHour.
	/// </summary>
	public void SkipHours(byte amount)
	{
		Player player = GameClient.player;
		DayController dayController = DayController.S;
		byte hour = LastHour;
		int curDay = player.PlayerData.Day;

		for (int i = 0; i < amount; i++)
		{
			hour++;

			if (hour >= 24)
				hour -= 24;

			if (hour == DayController.S.StartTime)
				curDay++;

			Spawn(player, dayController, false, hour, curDay, false);
		}

		ResourcesLoader.ClearAll();
		SpawnRandomizerServer.SkipHours(amount);
		SpawnRandomizerServer.RemoveStuff(curDay, hour, false);

		LastHour = hour;
	}

	/// <summary>
	/// The chunk is queued when SpawnAt returns true, and Update keeps retrying it until SpawnAt
	/// returns false. This needs the list that StartMe creates in streaming mode.
	/// </summary>
	public void LoadChunk(int x, int z)
	{
		SpawnRandomizerServer.LoadChunk(x, z);
		if (SpawnRandomizerServer.SpawnAt(x, z))
			SpawnStuffHere.Add(new TwoInts(x, z));
	}

	public void UnloadChunk(int x, int z)
	{
		SpawnRandomizerServer.UnloadChunk(x, z);
	}
	
	#endregion

	#region AWAKES

	/// <summary>
	/// Claims the static instance and clears IsReady; StartMe sets IsReady to true later.
	/// </summary>
	void Awake()
	{
		IsReady = false;
		_S = this;
		globalPlayerData = GlobalPlayerData.S;
	}

	/// <summary>
	/// Also drops the cached map description so the next scene resolves it again.
	/// </summary>
	void OnDestroy()
	{
		IsReady = false;
		_S = null;
		_CurrentMapDescrition = null;
	}



    #endregion

    #region QUEUEING

    /// <summary>
    /// Picks a random zone, different from previousIndex when more than one zone exists, and spawns
    /// there. randomIndex stays -1 when there are no zones.
    /// </summary>
    public PlayerSpawnZoneServer SpawnPlayerInRandomZone(out int randomIndex, int previousIndex = -1)
	{
		randomIndex = -1;

		if (PlayerSpawners.Count == 0)
		{
			Debug.LogError("Can't spawn player, because no spawn zones are present!");
			return null;
		}

		PlayerSpawnZoneServer spawnZone = GetRandomPlayerSpawnZone(out randomIndex, previousIndex);
		spawnZone.Spawn(CollisionModifier, LayersMask);

		return spawnZone;
	}

	public void SpawnPlayer(PlayerSpawnZoneServer spawnZone)
	{
		spawnZone.Spawn(CollisionModifier, LayersMask);
	}

	/// <summary>
	/// Rerolls until the index differs from previousIndex, but with a single zone the loop accepts
	/// it anyway, so it cannot spin forever. With an empty list, randomIndex stays 0 and null is
	/// returned.
	/// </summary>
	public PlayerSpawnZoneServer GetRandomPlayerSpawnZone(out int randomIndex, int previousIndex = -1)
	{
		randomIndex = 0;

		if (PlayerSpawners.Count == 0)
		{
			return null;
		}

		do
		{
			randomIndex = UnityEngine.Random.Range(0, PlayerSpawners.Count);
		} while (randomIndex == previousIndex && PlayerSpawners.Count > 1);

		return PlayerSpawners[randomIndex];
	}

	/// <summary>
	/// Tries one zone and, if its Spawn fails, up to five more chosen afresh, loading chunks near
	/// each zone before spawning. After a success, chunks near the player's current position are
	/// loaded.
	/// </summary>
	public bool WarpInsanePlayer(int playerZoneIndex)
	{
		InsanitySpawnZoneServer spawnZone = FindOptimalSpawnZone(playerZoneIndex);

		if (spawnZone == null)
		{
			return false;
		}

		if (GridStreaming.S != null) GridStreaming.S.LoadChunksNearPoint(spawnZone.position);

		int remediesCount = 5;
		bool didSpawn = spawnZone.Spawn(CollisionModifier, LayersMask);
		while (!didSpawn && remediesCount > 0)
		{
			spawnZone = FindOptimalSpawnZone(playerZoneIndex);
			if (GridStreaming.S != null) GridStreaming.S.LoadChunksNearPoint(spawnZone.position);
			remediesCount--;
			didSpawn = spawnZone.Spawn(CollisionModifier, LayersMask);
		}

		if (!didSpawn)
		{
			return false;
		}

		if (GridStreaming.S != null) GridStreaming.S.LoadChunksNearPoint(FPSPlayer.Instance.CachedTransform.position);

		return true;
	}

	/// <summary>
	/// Search distances grow with the player's day. Example: day 10, step 4, factor 0.5, min 20,
	/// max 50: floor(10/4)=2 gives a modifier of 1+0.5*2=2, so zones 40 to 80 units away qualify. A
	/// MapZoneIndex of -1 matches any player zone. A random qualifying zone is returned; otherwise
	/// the fallback below is used.
	/// </summary>
	public InsanitySpawnZoneServer FindOptimalSpawnZone(int playerZoneIndex)
	{
		if (InsanitySpawners.Count == 0)
		{
			Debug.LogError("Can't find optimal insanity zone, because no insanity spawn zones are present!");
			return null;
		}

		// A negative player zone index is treated as zone 0.
		if (playerZoneIndex < 0)
			playerZoneIndex = 0;

		float distanceScalingFactorsCount = Mathf.Floor((float)GameClient.player.PlayerData.Day/(float)GameSettings.S.InsanitySpawnZonesDistanceScalingStep);
		float scalingModifier = 1.0f + GameSettings.S.InsanitySpawnZonesDistanceScalingFactor * distanceScalingFactorsCount;

		float minDistance = GameSettings.S.InsanitySpawnZonesMinDistance * scalingModifier;
		float maxDistance = GameSettings.S.InsanitySpawnZonesMaxDistance * scalingModifier;

		// Comparing squared distances avoids a square root per zone.
		float minDistanceSqr = minDistance * minDistance;
		float maxDistanceSqr = maxDistance * maxDistance;

		// Holds the smallest squared distance seen, so when no zone is in range the fallback is
		// the nearest eligible zone.
		float furthestZoneDistance = float.MaxValue;
		int furthestZoneIndex = -1;
		Vector3 playerPosition = FPSPlayer.Instance.CachedTransform.position;

		List<int> acceptedZones = new List<int>();

		for (int i = 0; i < InsanitySpawners.Count; ++i)
		{
			InsanitySpawnZoneServer testedZone = InsanitySpawners[i];
			if (testedZone.MapZoneIndex != -1 && testedZone.MapZoneIndex != playerZoneIndex)
				continue;

			float zoneDistanceSqr = (testedZone.position - playerPosition).sqrMagnitude;

			if (zoneDistanceSqr >= minDistanceSqr && zoneDistanceSqr <= maxDistanceSqr)
			{
				acceptedZones.Add(i);
			}

			if (zoneDistanceSqr < furthestZoneDistance)
			{
				furthestZoneDistance = zoneDistanceSqr;
				furthestZoneIndex = i;
			}
		}

		if (acceptedZones.Count > 0)
		{
			int randomIndex = acceptedZones[UnityEngine.Random.Range(0, acceptedZones.Count)];
			return InsanitySpawners[randomIndex];
		}
		else
		{
			// If every zone was filtered out by map zone, the index is still -1 and no zone is
			// returned.
			if (furthestZoneIndex < 0)
				return null;
			return InsanitySpawners[furthestZoneIndex];
		}
	}

	/// <summary>
	/// Destroys spawned objects and trigger GameObjects, then clears isStarted and IsReady so the
	/// next Update calls StartMe again. ListedObjectSpawners, SpawnersIDs and the described-type
	/// lists keep their contents.
	/// </summary>
	public void ResetDestuctive()
	{
		SpawnRandomizerServer.CompleteSpawnDestruction();

		AllTriggerableObjects.Clear();
        ObjectSpawners.Clear();
		PlayerSpawners.Clear();
		InsanitySpawners.Clear();

		for (var i = 0; i < QuestTriggers.Count; ++i)
		{
			QuestTriggers[i].ForceRemove();
			Destroy(QuestTriggers[i].CachedGameObject);
		}
		QuestTriggers.Clear();

		for (var i = 0; i < QuestActivationTriggers.Count; ++i)
		{
			Destroy(QuestActivationTriggers[i].CachedGameObject);
		}
		QuestActivationTriggers.Clear();

		for (var i = 0; i < MapIcons.Count; ++i)
		{
			Destroy(MapIcons[i].CachedGameObject);
		}
		MapIcons.Clear();

		for (var i = 0; i < MessageTriggers.Count; ++i)
		{
			Destroy(MessageTriggers[i].CachedGameObject);
		}
		MessageTriggers.Clear();

		for (var i = 0; i < WaterFreeZoneTriggers.Count; ++i)
		{
			Destroy(WaterFreeZoneTriggers[i].CachedGameObject);
		}
		WaterFreeZoneTriggers.Clear();

		for (var i = 0; i < Teleports.Count; ++i)
		{
			Teleports[i].DestroyMe();
		}
		Teleports.Clear();

		for (var i = 0; i < HelperAreaTriggers.Count; ++i)
		{
			Destroy(HelperAreaTriggers[i].CachedGameObject);
		}
		HelperAreaTriggers.Clear();

		for (var i = 0; i < ObjectVisibilityTriggers.Count; ++i)
		{
			Destroy(ObjectVisibilityTriggers[i].CachedGameObject);
		}
		ObjectVisibilityTriggers.Clear();

        WavesControllers.Clear();

		isStarted = false;
		IsReady = false;

		System.GC.Collect();
	}

	/// <summary>
	/// Destroys the current spawn state and rebuilds it from the data file as a fresh start does:
	/// full load, listed expansion with the stored seed, spawn limit, then an initial spawn at
	/// LastHour. HasSavedData is set afterwards.
	/// </summary>
	public void RerollSpawn()
	{
		SpawnRandomizerServer.CompleteSpawnDestruction();

		AllTriggerableObjects.Clear();
		ObjectSpawners.Clear();
		ListedObjectSpawners.Clear();
		PlayerSpawners.Clear();
		InsanitySpawners.Clear();

		for (int i = 0; i < QuestTriggers.Count; i++)
			Destroy(QuestTriggers[i].CachedGameObject);
		QuestTriggers.Clear();

		for (int i = 0; i < QuestActivationTriggers.Count; i++)
			Destroy(QuestActivationTriggers[i].CachedGameObject);
		QuestTriggers.Clear();

		for (int i = 0; i < MapIcons.Count; i++)
			Destroy(MapIcons[i].CachedGameObject);
		MapIcons.Clear();

		for (int i = 0; i < MessageTriggers.Count; i++)
			Destroy(MessageTriggers[i].CachedGameObject);
		MessageTriggers.Clear();

		for (int i = 0; i < WaterFreeZoneTriggers.Count; i++)
			Destroy(WaterFreeZoneTriggers[i].CachedGameObject);
		WaterFreeZoneTriggers.Clear();

		for (int i = 0; i < Teleports.Count; i++)
			Teleports[i].DestroyMe();
		Teleports.Clear();

		System.GC.Collect();

		byte hour = DayController.S.CurrentHour;
		int curDay = GameClient.player.PlayerData.Day;
        
        // Forcing a full load makes Load refill the live spawner lists and every trigger list.
        DoSmallLoad = false;
		LoadData();
		InitListedSpawners();
        if (globalPlayerData == null) globalPlayerData = GlobalPlayerData.S;
        SpawnRandomizerServer.SetSpawnLimit(globalPlayerData.Settings.GlobalVisibilityDistance, SpawnLimit);
        Spawn(GameClient.player, DayController.S, true, LastHour, GameClient.player.PlayerData.Day, false);
		GameClient.player.PlayerData.HasSavedData = true;
	}

	/// <summary>
	/// Makes the listed-spawner expansion repeat the same way for each player. The first call
	/// stores the current Unity random seed in the player data. Later calls seed Random with the
	/// stored value, expand, and then restore the previous seed so other random draws are
	/// unaffected. Expanded spawners are appended to ObjectSpawners.
	/// </summary>
	private void InitListedSpawners()
	{
		int seedState = UnityEngine.Random.seed;
		if (GameClient.player.PlayerData.HasSavedListSpawnersSeed)
		{
			UnityEngine.Random.seed = GameClient.player.PlayerData.ListSpawnersSeed;
		}
		else
		{
			GameClient.player.PlayerData.ListSpawnersSeed = seedState;
		}
		
		var listSpawners = ListedSpawnRandomizerServer.SetUpSpawners(ListedObjectSpawners, DescribedTypes, Restrictions, Weights);
		ObjectSpawners.AddRange(listSpawners);
		
		if (GameClient.player.PlayerData.HasSavedListSpawnersSeed)
		{
			UnityEngine.Random.seed = seedState;
		}
		else
		{
			GameClient.player.PlayerData.HasSavedListSpawnersSeed = true;
		}
	}

    /// <summary>
    /// Reports one kill to every wave controller still in the list.
    /// </summary>
    public void PassKillToWave()
    {
        for (int i = 0; i < WavesControllers.Count; i++)
        {
            WavesControllers[i].KillOne();
        }
    }
    #endregion
}
