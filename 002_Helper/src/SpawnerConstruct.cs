using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

// Construct that periodically spawns items of a spawn zone around itself
// until its lifetime runs out.
public class SpawnerConstruct : Construction 
{

	public static HashSet<SpawnerConstruct> AllSpawnerConstructs = new HashSet<SpawnerConstruct>();

	SpawnRandomizerServer MySpawner;

	// Time to live: after this amount of seconds, construct will be removed
	[NonSerialized]
	[HideInInspector]
	public float TTL = 120;

	// Amount of hit points construct losts per second
	[NonSerialized]
	[HideInInspector]
	public float HPPerSecond = .5f;

	[NonSerialized]
	[HideInInspector]
	public int SpawnZoneID = -1;

	[NonSerialized]
	[HideInInspector]
	public float SpawnIterationDelay = 30;

	public float LabelVisibilityDistance = 10;
	public float LabelHeightOffset = 1.5f;
	public float Width = 10;
	public float Depth = 10;

	// Sqrt distance to player for label visibility
	float sqrLabelVisibilityDistance;

	// Label to show time
	ThreeDimensionalClock clock;

	// Time, when spawner should end it's live
	float endTime;

	static byte version = 1;

	bool IsLoaded = false;

	float NextSpawnTime;

	/// <summary>
	/// Lifetime is stored as an absolute end time, so it counts down with no per-frame work;
	/// setting it to 0 ends it on the next Update.
	/// </summary>
	float curLifetime
	{
		get
		{
			return endTime - Time.time;
		}
		set 
		{
			endTime = Time.time + value;
		}
	}

	// Methods
	#region static_methods
	public static void GetSpawnerConstructs (float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 playerpos = FPSPlayer.Instance.CachedTransform.position;

		foreach (var construct in AllSpawnerConstructs) 
		{
			// If construct manually placed - it has no ConstructItem, but
			// prefabName, so, we can't restore it.
			if(construct.IsPlacedManually)
				continue;

			// The player's height is set to the construct's, so the distance test is horizontal
			// only.
			playerpos.y = construct.CachedTransform.position.y;
			// Get square distance
			float sqrDistance = (playerpos - construct.CachedTransform.position).sqrMagnitude;
			if(sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(construct.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.SPAWNER_CONSTRUCT, true));
		}
	}

	public static int GetSpawnerConstructsCount (int itemID)
	{
		int res = 0;
		foreach (var construct in AllSpawnerConstructs) 
		{
			if(construct.ItemID == itemID)
				res++;
		}
		
		return res;
	}
	#endregion

	#region init

	// Initialize construction with special item data
	public override void Initialize (Item item)
	{ 
		SpawnConstructItem spawnItem = (SpawnConstructItem)item;
		// TTL is converted from game hours to real seconds and scaled by the player's craft
		// mastery boost.
		TTL = DayController.GHoursToRSeconds(spawnItem.TTL) * GameClient.player.PlayerData.Boosts.CraftMasteryFactor;
		PrefabName = spawnItem.PrefabName;
		ItemID = spawnItem.ID;

		SpawnZoneID = spawnItem.SpawnZoneID;
		SpawnIterationDelay = spawnItem.SpawnIterationDelay;

		curLifetime = TTL;
	}

	// Get time to live of the building
	public override float GetTTL ()
	{
		return curLifetime;
	}

	// Check if we can deactivate this construction or not
	public override bool CanBeDeactivated ()
	{
		return false;
	}

	// Awake - called only once - when whole scene becomes available
	protected override void Awake ()
	{ 
		base.Awake();

		sqrLabelVisibilityDistance = LabelVisibilityDistance * LabelVisibilityDistance;
	}
	
	// Start is called just once per instance - before Update
	protected override void Start ()
	{ 
		base.Start();

		// Ask player to register us, so it will add us to special objects list
		// we should do this, because some of the fields of object could be
		// filled after objects awake, so, in start, for new construct they will 
		// be already filled
		if(!IsLoaded)
		{
			curLifetime = TTL;

			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.SpawnerConstruct);
		}

		AllSpawnerConstructs.Add(this);

		IsLoaded = true;
		// The first spawn comes at a random point within one delay, so constructs made together do
		// not all spawn on the same frame.
		NextSpawnTime = Time.time + UnityEngine.Random.Range(0, SpawnIterationDelay);
	}

	// Callback called to get hudtime
	float timeCallback ()
	{
		return curLifetime;
	}

	// Kill the construct at once
	public void Extinguish ()
	{
		curLifetime = 0;
	}

	// Call this when time is skipped in the game
	public void OnTimeSkipped (float seconds)
	{
		// Decrease the time to live
		float activeSeconds = Mathf.Min(seconds, curLifetime);
		float newLifetime = curLifetime - seconds;
		// Lifetime is clamped at 0; Update destroys the construct on the next frame.
		if(newLifetime < 0)
			newLifetime = 0;

		curLifetime = newLifetime;

		// Perform spawning iterations
		float nextSpawnTime = NextSpawnTime - Time.time;

		// Runs one spawn for each delay period that fits into the skipped time the construct was
		// still alive for. With next spawn in
		// 10s, a delay of 30 and a skip of 70, spawns happen at 10, 40 and 70. Every ProcessSpawn
		// resets NextSpawnTime from the current time.
		while(nextSpawnTime <= activeSeconds)
		{
			// Spawn when we have the time to do this
			ProcessSpawn();
			nextSpawnTime += SpawnIterationDelay;
		}
	}

	private void ProcessSpawn ()
	{
		// The next spawn is rescheduled first, so a failing spawn does not retry every frame
		// before the object is destroyed.
		NextSpawnTime = Time.time + SpawnIterationDelay;
		if(SpawnZoneID >= 0)
		{
			if(MySpawner==null)
			{
				if(SpawnZonesDescriptions.S.Descriptions.ContainsKey(SpawnZoneID))
				{
					// The spawner is created lazily, once, at the construct's position, and covers
					// all hours and levels.
					MySpawner = new SpawnRandomizerServer();
					MySpawner.SelectedZone = SpawnZoneID;
					MySpawner.SpawnType = SpawnZoneType.Once;
					MySpawner.name = CachedTransform.name;

					MySpawner.MinLevel			= 0;			
					MySpawner.MaxLevel			= 1000;				
					MySpawner.TimeFrom			= 0;			
					MySpawner.TimeTo			= 24;								
					MySpawner.MaxDotValue		= 1;	
					MySpawner.MinDisappearDistance = 0;				
					MySpawner.position = CachedTransform.position;
					MySpawner.Width = Width;
					MySpawner.Depth = Depth;
					MySpawner.Height = 5f;
					MySpawner.MaxHeightIsOffset = true;
					MySpawner.MaxHeight = 10;
						
					MySpawner.ConsiderCollision = true;
					MySpawner.HeightMargin 		= .1f;

					MySpawner.DestroyOffTime	= false;
					MySpawner.IsPrefabbedSpawner= false;
					MySpawner.NoSave			= false;
					MySpawner.JustSpawnItThere	= false;
					MySpawner.IsAroundPlayer	= false;	
					MySpawner.RemovalQuestID	= -1;
					MySpawner.RequiredQuestTaskID= -1;
					MySpawner.RotateYAxis 		= true;
				}
				else
				{
					Debug.LogError("Unknown spawn zone ID used: " + SpawnZoneID.ToString() + " in construct: " + name);
					GameObject.Destroy(gameObject);
					return;
				}
			}
			// The flag is reset before each spawn so the result of this attempt can be read
			// afterwards.
			MySpawner.SomethingSpawned=false;
				MySpawner.SpawnOnline(GameClient.player, 
				                      DayController.S, 
				                      MasterSpawner.S.LayersMask,
				                      1,
				                      -1, 
				                      true,
				                      GridStreaming.S!=null,
				                      DayController.S.CurrentHour,
				                      GameClient.player.PlayerData.Day,false,
				                      MasterSpawner.S.UseNewSpawnConcept
				                      );
		}
		else
		{
			// ID is not set
			Debug.LogError("Sspawn zone ID is not set in construct: " + name);
			GameObject.Destroy(gameObject);
			return;
		}
	}

	// Update is called once per frame before any other object calculation logic
	protected override void Update ()
	{
		base.Update();

		if(curLifetime <= 0)
		{
			// Destroy the construct
			GameObject.Destroy(gameObject);
			return;
		}

		if(Time.time > NextSpawnTime)
		{
			ProcessSpawn();
		}
	}

	protected override void OnUpdate (float sqrDistanceToPlayer)
	{
		bool diplayLabel = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrLabelVisibilityDistance;
		// check if we have label already created or not
		if(diplayLabel && clock == null)
		{
			// 3D clock
			clock = HUD.Instance.Register3DClock(CachedTransform.position, LabelHeightOffset, UIColors.Instance.CampFireLabelColor, timeCallback);
		}
		else if(!diplayLabel && clock != null)
		{
			freeLabel();
		}

		// Update label
		if(diplayLabel && clock != null)
		{
			clock.Initialize(CachedTransform.position, LabelHeightOffset);
		}
	}

	// Called on destroy of the construct
	protected override void OnDestroy ()
	{ 
		base.OnDestroy();
		freeLabel();
		AllSpawnerConstructs.Remove(this);
	}

	void freeLabel ()
	{
		// Free label
		if(clock != null)
		{
			HUD.Instance.FreeStatic3DClock(clock);
			clock = null;
		}
	}
	#endregion
	
	#region serialization
	// Save construct
	public static void Save (BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		
		SpawnerConstruct construct = go.GetComponent<SpawnerConstruct>();
		
		writer.Write(construct.PrefabName);
		writer.Write(construct.ItemID);
		writer.Write(construct.IsPlacedManually);
		writer.Write(construct.TTL);
		writer.Write(construct.HPPerSecond);
		writer.Write(construct.curLifetime);
	}
	
	// Load construct
	public static GameObject Load (BinaryReader reader)
	{
		byte bVersion = reader.ReadByte();

		string prefabName = reader.ReadString();

		SpawnerConstruct prefab = Resources.Load<SpawnerConstruct>(prefabName);
		// Initialize reads the shop item to set zone and delay, but it also resets TTL and
		// lifetime, so the saved values have to be read after it.
		SpawnerConstruct construct = (SpawnerConstruct)GameObject.Instantiate(prefab);
		construct.PrefabName = prefabName;
		construct.ItemID = reader.ReadInt32();
		
		if(bVersion >= 1)
		{
			construct.IsPlacedManually = reader.ReadBoolean();
		}

		Item myItem = ShopsManager.S.GetAnyShopItem(construct.ItemID);
		construct.Initialize((SpawnConstructItem)myItem);
		
		construct.TTL = reader.ReadSingle();
		construct.HPPerSecond = reader.ReadSingle();
		// The lifetime setter adds the current Time.time, turning the saved remaining seconds into
		// a new end time.
		construct.curLifetime = reader.ReadSingle();
		construct.ManualConstructionItemID = -1;

		// IsLoaded stops Start from resetting the lifetime to TTL and from registering the object
		// again.
		construct.IsLoaded = true;
		
		return construct.CachedGameObject;
	}
	#endregion
}
