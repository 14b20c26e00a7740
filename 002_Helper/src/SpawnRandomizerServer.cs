using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One spawner of the map: a box (position, Width x Height x Depth) where the content of spawn
/// zone SelectedZone appears, for player levels MinLevel..MaxLevel and hours TimeFrom..TimeTo.
/// A Once spawner fills its box one time; a Periodic one refills it whenever all it spawned is
/// gone. Objects farther than the visibility distance may appear at once. The static side keeps every spawned object (StreamingObject), loads and unloads them
/// with the streaming chunks, spawns delayed objects when the player cannot see them appear,
/// removes time- and quest-bound objects, and saves it all with the scene.
/// </summary>
public class SpawnRandomizerServer
{
	/// <summary>Spawner kinds under the names the game compares against.</summary>
	public static class SpawnTypeEnum
	{
		public const SpawnZoneType Once = SpawnZoneType.Once;
		public const SpawnZoneType Periodic = SpawnZoneType.Periodic;
	}

	private const byte version = 1;
	private const float ChunkSize = 20f;
	private const int DelayedSpawnsPerFrame = 4;

	public static HashSet<Transform> LockedTransforms = new HashSet<Transform>();
	/// <summary>Spawned items a quest points at (see SetUpMarkers).</summary>
	public static BetterList<Transform> MarkeredItems = new BetterList<Transform>();

	private static List<StreamingObject> allObjects = new List<StreamingObject>();
	private static List<StreamingObject> delayedObjects = new List<StreamingObject>();
	private static HashSet<long> loadedChunks = new HashSet<long>();
	private static Dictionary<long, List<StreamingObject>> pendingChunks = new Dictionary<long, List<StreamingObject>>();
	private static int spawnLimit = 50;
	private static float visibilityDistance = 100f;

	public int ID = -1;
	public string name = string.Empty;
	public Vector3 position;
	public float Width = 1f;
	public float Depth = 1f;
	public float Height = 1f;
	public float MaxHeight = 10f;
	public bool MaxHeightIsOffset = true;
	public int SelectedZone = -1;
	public SpawnZoneType SpawnType = SpawnZoneType.Once;
	public int MinLevel;
	public int MaxLevel = 1000;
	public byte TimeFrom;
	public byte TimeTo = 24;
	public float MaxDotValue = 1f;
	public float MinDisappearDistance;
	public bool ConsiderCollision;
	public float HeightMargin = 0.1f;
	public bool DestroyOffTime;
	public bool IsPrefabbedSpawner;
	public bool NoSave;
	public bool JustSpawnItThere;
	public bool IsAroundPlayer;
	public int RemovalQuestID = -1;
	public int RequiredQuestTaskID = -1;
	public bool RotateYAxis = true;

	public bool SomethingSpawned;
	private bool spawnedOnce;
	private List<StreamingObject> myObjects = new List<StreamingObject>();

	#region Spawning

	private static bool isHourInRange(byte hour, byte from, byte to)
	{
		if (from <= to)
			return hour >= from && hour < to;
		return hour >= from || hour < to;
	}

	/// <summary>
	/// Spawns this spawner's content if its conditions hold now; returns how many objects were
	/// placed. With questSpawn only quest-bound spawners run.
	/// </summary>
	public int SpawnOnline(Player player, DayController dayController, LayerMask layers, float collisionModifier, int index,
		bool isInitial, bool isStreaming, byte hour, int curDay, bool questSpawn, bool useNewSpawnConcept)
	{
		if (questSpawn && RequiredQuestTaskID < 0)
			return 0;
		if (SpawnType == SpawnZoneType.Once && spawnedOnce)
			return 0;
		if (player != null)
		{
			int level = player.PlayerData.Level;
			if (level < MinLevel || level > MaxLevel)
				return 0;
			if (RequiredQuestTaskID >= 0 && !player.PlayerData.IsQuestActive(RequiredQuestTaskID))
				return 0;
			if (RemovalQuestID >= 0 && player.PlayerData.IsQuestTaskCompleted(RemovalQuestID))
				return 0;
		}
		if (!isHourInRange(hour, TimeFrom, TimeTo))
			return 0;

		myObjects.RemoveAll(so => !allObjects.Contains(so));
		if (SpawnType == SpawnZoneType.Periodic && myObjects.Count > 0)
			return 0;

		List<SpawnZonePosition> positions = SpawnZonesDescriptions.S.GenerateAsList(SelectedZone, ID);
		if (positions == null)
			return 0;

		Vector3 center = position;
		if (IsAroundPlayer && FPSPlayer.Instance != null)
			center = FPSPlayer.Instance.CachedTransform.position;

		int spawned = 0;
		for (int i = 0; i < positions.Count; i++)
		{
			SpawnZonePosition pos = positions[i];
			if (pos.type == ObjectType.MONSTER && countAlive(ObjectType.MONSTER) >= spawnLimit)
				continue;

			StreamingObject so = new StreamingObject();
			so.Kind = pos.type;
			so.ObjectID = pos.id;
			so.Amount = Mathf.Max(1, pos.amount);
			so.Prefab = pos.prefab;
			so.SpawnerID = ID;
			so.DestroyOffTime = DestroyOffTime;
			so.TimeFrom = TimeFrom;
			so.TimeTo = TimeTo;
			so.RemovalQuestID = RemovalQuestID;
			so.MaxDotValue = MaxDotValue;
			so.MinDisappearSqrDist = MinDisappearDistance * MinDisappearDistance;
			so.Position = JustSpawnItThere ? center : randomPoint(center, layers, collisionModifier);
			so.EulerAngles = RotateYAxis ? new Vector3(0f, Random.Range(0f, 360f), 0f) : Vector3.zero;

			allObjects.Add(so);
			myObjects.Add(so);
			if (!isStreaming || loadedChunks.Contains(chunkKey(so.Position)))
				instantiate(so);
			else
				addPending(so);
			spawned++;
		}

		if (spawned > 0)
		{
			SomethingSpawned = true;
			spawnedOnce = true;
		}
		return spawned;
	}

	private Vector3 randomPoint(Vector3 center, LayerMask layers, float collisionModifier)
	{
		Vector3 point = center + new Vector3(Random.Range(-Width, Width) * 0.5f, 0f, Random.Range(-Depth, Depth) * 0.5f);
		float top = MaxHeightIsOffset ? center.y + MaxHeight : MaxHeight;
		RaycastHit hit;
		if (Physics.Raycast(new Vector3(point.x, top, point.z), Vector3.down, out hit, top - center.y + Height, layers.value))
			point.y = hit.point.y + HeightMargin * collisionModifier;
		return point;
	}

	private static int countAlive(ObjectType kind)
	{
		int count = 0;
		for (int i = 0; i < allObjects.Count; i++)
			if (allObjects[i].Kind == kind)
				count++;
		return count;
	}

	/// <summary>
	/// Builds the live object of a record: a monster from its description, an item as a pickup
	/// holding a copy of the item, anything else from its prefab path.
	/// </summary>
	private static void instantiate(StreamingObject so)
	{
		GameObject prefab = null;
		Item item = null;
		switch (so.Kind)
		{
			case ObjectType.MONSTER:
				prefab = MonstersDescriptions.S.GenerateMonsterById(so.ObjectID);
				break;
			case ObjectType.ITEM:
			case ObjectType.ARTIFACT:
				item = ShopsManager.S.GetAnyShopItem(so.ObjectID);
				if (item == null)
					item = ArtifactsDescriptions.S.GetItemByID(so.ObjectID);
				if (item != null)
					prefab = Resources.Load<GameObject>("Pickups/" + item.PrefabName);
				break;
			default:
				if (!string.IsNullOrEmpty(so.Prefab))
					prefab = ResourcesLoader.LoadGameObject(so.Prefab);
				break;
		}
		if (prefab == null)
			return;

		GameObject go = (GameObject)Object.Instantiate(prefab, so.Position, Quaternion.Euler(so.EulerAngles));
		go.transform.parent = G.S != null ? G.S.GetObjectParent(go) : null;
		so.Instance = go;

		if (so.Kind == ObjectType.MONSTER)
		{
			MonstersDescriptions.S.CompleteMonsterSpawn(so.ObjectID, go);
		}
		else if (item != null)
		{
			PickupObject pickup = go.GetComponent<PickupObject>();
			if (pickup != null)
			{
				Item copy = item.Clone();
				copy.Amount = so.Amount;
				pickup.SetItemData(copy);
			}
		}
	}

	// The streaming grid's chunk the point lies in (the chunks LoadChunk and UnloadChunk are given).
	private static long chunkKey(Vector3 point)
	{
		if (GridStreaming.S == null)
			return chunkKey(Mathf.FloorToInt(point.x / ChunkSize), Mathf.FloorToInt(point.z / ChunkSize));
		int x, z;
		GridStreaming.S.GetPosition(point, out x, out z);
		return chunkKey(x, z);
	}

	private static long chunkKey(int x, int z)
	{
		return ((long)x << 32) | (uint)z;
	}

	private static void addPending(StreamingObject so)
	{
		long key = chunkKey(so.Position);
		List<StreamingObject> list;
		if (!pendingChunks.TryGetValue(key, out list))
		{
			list = new List<StreamingObject>();
			pendingChunks.Add(key, list);
		}
		list.Add(so);
	}

	#endregion

	#region Streaming

	public static void LoadChunk(int x, int z)
	{
		loadedChunks.Add(chunkKey(x, z));
	}

	/// <summary>
	/// A chunk leaves the view: its live objects are taken down and kept as pending records.
	/// </summary>
	public static void UnloadChunk(int x, int z)
	{
		long key = chunkKey(x, z);
		loadedChunks.Remove(key);
		for (int i = 0; i < allObjects.Count; i++)
		{
			StreamingObject so = allObjects[i];
			if (so.Instance == null || chunkKey(so.Instance.transform.position) != key)
				continue;
			so.Position = so.Instance.transform.position;
			so.EulerAngles = so.Instance.transform.eulerAngles;
			Object.Destroy(so.Instance);
			so.Instance = null;
			addPending(so);
		}
	}

	/// <summary>
	/// Brings a few pending objects of a loaded chunk to life; true while some are left.
	/// </summary>
	public static bool SpawnAt(int x, int z)
	{
		long key = chunkKey(x, z);
		List<StreamingObject> list;
		if (!loadedChunks.Contains(key) || !pendingChunks.TryGetValue(key, out list))
			return false;
		int count = Mathf.Min(DelayedSpawnsPerFrame, list.Count);
		for (int i = 0; i < count; i++)
		{
			StreamingObject so = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			if (allObjects.Contains(so))
				instantiate(so);
		}
		if (list.Count == 0)
		{
			pendingChunks.Remove(key);
			return false;
		}
		return true;
	}

	public static void SetSpawnLimit(float globalVisibilityDistance, int limit)
	{
		visibilityDistance = globalVisibilityDistance;
		spawnLimit = limit;
	}

	#endregion

	#region Prefab objects and delayed spawns

	public static StreamingObject RegisterPrefabObject(GameObject go, string prefabPath)
	{
		StreamingObject so = new StreamingObject();
		so.Kind = ObjectType.PREFAB;
		so.Prefab = prefabPath;
		so.Instance = go;
		so.Position = go.transform.position;
		so.EulerAngles = go.transform.eulerAngles;
		allObjects.Add(so);
		return so;
	}

	/// <summary>
	/// The object stays hidden until ProcessDelayedActions finds the moment to show it.
	/// </summary>
	public static void DelayItemSpawn(StreamingObject so)
	{
		if (so.Instance != null)
			so.Instance.SetActive(false);
		delayedObjects.Add(so);
	}

	public static void ProcessDelayedActions()
	{
		Transform player = FPSPlayer.Instance != null ? FPSPlayer.Instance.CachedTransform : null;
		int processed = 0;
		for (int i = delayedObjects.Count - 1; i >= 0 && processed < DelayedSpawnsPerFrame; i--)
		{
			StreamingObject so = delayedObjects[i];
			if (so.Instance == null)
			{
				delayedObjects.RemoveAt(i);
				continue;
			}
			if (player != null && !canAppear(so, player))
				continue;

			delayedObjects.RemoveAt(i);
			processed++;
			so.Instance.SetActive(true);
			CharacterDamage cd = so.Instance.GetComponent<CharacterDamage>();
			if (cd != null)
				MonstersDescriptions.S.CompleteMonsterSpawn(cd.ID, so.Instance, so.StartAgression, so.SoungAgressionData);
		}
	}

	private static bool canAppear(StreamingObject so, Transform player)
	{
		Vector3 toObject = so.Instance.transform.position - player.position;
		if (toObject.sqrMagnitude > visibilityDistance * visibilityDistance)
			return true;
		if (toObject.y > so.MaxHeight)
			return false;
		if (toObject.sqrMagnitude < so.MinDisappearSqrDist)
			return false;
		if (so.CheckAngle && toObject.sqrMagnitude > 0f && Vector3.Dot(player.forward, toObject.normalized) > so.MaxDotValue)
			return false;
		return true;
	}

	#endregion

	#region Removal, markers and time

	/// <summary>
	/// Removes objects whose quest is completed, and (unless questOnly) time-bound objects
	/// outside their hours. Objects a trigger locked stay.
	/// </summary>
	public static void RemoveStuff(int curDay, byte hour, bool questOnly)
	{
		Player player = GameClient.HasPlayer ? GameClient.player : null;
		for (int i = allObjects.Count - 1; i >= 0; i--)
		{
			StreamingObject so = allObjects[i];
			if (so.Instance != null && LockedTransforms.Contains(so.Instance.transform))
				continue;
			bool bRemove = so.RemovalQuestID >= 0 && player != null && player.PlayerData.IsQuestTaskCompleted(so.RemovalQuestID);
			if (!bRemove && !questOnly)
				bRemove = so.DestroyOffTime && !isHourInRange(hour, so.TimeFrom, so.TimeTo);
			if (bRemove)
				removeAt(i);
		}
	}

	private static void removeAt(int index)
	{
		StreamingObject so = allObjects[index];
		allObjects.RemoveAt(index);
		delayedObjects.Remove(so);
		if (so.Instance != null)
			Object.Destroy(so.Instance);
	}

	/// <summary>
	/// Marks the spawned items that active FIND_ITEM quests look for, so the HUD can point at
	/// them.
	/// </summary>
	public static void SetUpMarkers()
	{
		MarkeredItems.Clear();
		if (!GameClient.HasPlayer)
			return;
		HashSet<int> wanted = new HashSet<int>();
		foreach (QuestTaskData quest in GameClient.player.tasksManager.QuestTasks)
			if (quest.Type == TaskTypes.FIND_ITEM && quest.State == BaseTaskData.States.ACTIVE)
				wanted.Add(quest.TargetID);
		for (int i = 0; i < allObjects.Count; i++)
		{
			StreamingObject so = allObjects[i];
			so.IsMarker = so.Instance != null && (so.Kind == ObjectType.ITEM || so.Kind == ObjectType.ARTIFACT) && wanted.Contains(so.ObjectID);
			if (so.IsMarker)
				MarkeredItems.Add(so.Instance.transform);
		}
	}

	/// <summary>
	/// Hours passed at once: objects waiting for the player to look away appear now.
	/// </summary>
	public static void SkipHours(byte amount)
	{
		for (int i = delayedObjects.Count - 1; i >= 0; i--)
		{
			StreamingObject so = delayedObjects[i];
			delayedObjects.RemoveAt(i);
			if (so.Instance == null)
				continue;
			so.Instance.SetActive(true);
			CharacterDamage cd = so.Instance.GetComponent<CharacterDamage>();
			if (cd != null)
				MonstersDescriptions.S.CompleteMonsterSpawn(cd.ID, so.Instance, so.StartAgression, so.SoungAgressionData);
		}
	}

	/// <summary>
	/// Drops the objects of spawners that are no longer in the map file.
	/// </summary>
	public static void RecheckObjects(List<int> spawnerIDs)
	{
		for (int i = allObjects.Count - 1; i >= 0; i--)
			if (allObjects[i].SpawnerID >= 0 && !spawnerIDs.Contains(allObjects[i].SpawnerID))
				removeAt(i);
	}

	public static void ClearAll()
	{
		allObjects.Clear();
		delayedObjects.Clear();
		pendingChunks.Clear();
		MarkeredItems.Clear();
	}

	/// <summary>
	/// Destroys every spawned object and forgets all spawn state (map reroll or reset).
	/// </summary>
	public static void CompleteSpawnDestruction()
	{
		for (int i = allObjects.Count - 1; i >= 0; i--)
			removeAt(i);
		ClearAll();
		LockedTransforms.Clear();
		loadedChunks.Clear();
	}

	#endregion

	#region Saving

	public static void SaveScene(BinaryWriter writer, bool isStreaming)
	{
		writer.Write(version);
		int count = 0;
		for (int i = 0; i < allObjects.Count; i++)
			if (isKept(allObjects[i], isStreaming))
				count++;
		writer.Write(count);
		for (int i = 0; i < allObjects.Count; i++)
			if (isKept(allObjects[i], isStreaming))
				allObjects[i].Save(writer);
	}

	// A record is saved while its object lives or, streaming, while it waits for its chunk (not once killed or taken).
	private static bool isKept(StreamingObject so, bool isStreaming)
	{
		if (so.Instance != null)
			return true;
		if (isStreaming)
			foreach (List<StreamingObject> list in pendingChunks.Values)
				if (list.Contains(so))
					return true;
		return false;
	}

	public static void LoadScene(BinaryReader reader, bool isStreaming)
	{
		CompleteSpawnDestruction();
		reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			StreamingObject so = new StreamingObject();
			so.Load(reader);
			allObjects.Add(so);
			if (isStreaming)
				addPending(so);
			else
				instantiate(so);
		}
	}

	public virtual void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write(name ?? string.Empty);
		writer.Write(position.x); writer.Write(position.y); writer.Write(position.z);
		writer.Write(Width);
		writer.Write(Depth);
		writer.Write(Height);
		writer.Write(MaxHeight);
		writer.Write(MaxHeightIsOffset);
		writer.Write(SelectedZone);
		writer.Write((int)SpawnType);
		writer.Write(MinLevel);
		writer.Write(MaxLevel);
		writer.Write(TimeFrom);
		writer.Write(TimeTo);
		writer.Write(MaxDotValue);
		writer.Write(MinDisappearDistance);
		writer.Write(ConsiderCollision);
		writer.Write(HeightMargin);
		writer.Write(DestroyOffTime);
		writer.Write(NoSave);
		writer.Write(JustSpawnItThere);
		writer.Write(IsAroundPlayer);
		writer.Write(RemovalQuestID);
		writer.Write(RequiredQuestTaskID);
		writer.Write(RotateYAxis);
		writer.Write(spawnedOnce);
	}

	public virtual void Load(BinaryReader reader)
	{
		reader.ReadByte();
		ID = reader.ReadInt32();
		name = reader.ReadString();
		position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		Width = reader.ReadSingle();
		Depth = reader.ReadSingle();
		Height = reader.ReadSingle();
		MaxHeight = reader.ReadSingle();
		MaxHeightIsOffset = reader.ReadBoolean();
		SelectedZone = reader.ReadInt32();
		SpawnType = (SpawnZoneType)reader.ReadInt32();
		MinLevel = reader.ReadInt32();
		MaxLevel = reader.ReadInt32();
		TimeFrom = reader.ReadByte();
		TimeTo = reader.ReadByte();
		MaxDotValue = reader.ReadSingle();
		MinDisappearDistance = reader.ReadSingle();
		ConsiderCollision = reader.ReadBoolean();
		HeightMargin = reader.ReadSingle();
		DestroyOffTime = reader.ReadBoolean();
		NoSave = reader.ReadBoolean();
		JustSpawnItThere = reader.ReadBoolean();
		IsAroundPlayer = reader.ReadBoolean();
		RemovalQuestID = reader.ReadInt32();
		RequiredQuestTaskID = reader.ReadInt32();
		RotateYAxis = reader.ReadBoolean();
		spawnedOnce = reader.ReadBoolean();
	}

	#endregion
}
