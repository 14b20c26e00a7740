/*
 * Runs a fire whose TTL drops every frame and on skipped time, faster while the shared rain flag
 * is set, and rises when fuel is fed. Each fire joins AllCampfires in Start and leaves it on
 * destroy. The generic static helpers search, count and collect over any such list, so subclasses
 * can pass their own. A player entering the trigger makes the fire a camp in the player's data,
 * and leaving ends it. saveFire and loadFire use one fixed field order, and loading rebuilds the
 * object from its prefab.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A fire the player builds. It burns while it has time left (TTL, in real seconds), loses time
/// faster in the rain, is fed with fuel, and cooks the campfire recipes handed to it. A player
/// standing in its trigger is at camp. Fireplace and Stove are fires of their own kinds.
/// </summary>
public class Campfire : Construction, ICampfireConstruction
{
	/// <summary>
	/// Filled and emptied through register and unregister, which subclasses override to use their
	/// own lists.
	/// </summary>
	public static List<Campfire> AllCampfires = new List<Campfire>();

	/// <summary>
	/// Shared by every fire and set only through ProcessRaining.
	/// </summary>
	private static bool bCampfiresInRain = false;
	private static byte version = 0;

	/// <summary>
	/// Longest burn time in real seconds.
	/// </summary>
	public float MaxLifetime = 0f;
	/// <summary>
	/// Burn seconds lost per real second.
	/// </summary>
	public float LifeLoss = 1f;
	/// <summary>
	/// Share of the fuel's burn time the fire gets.
	/// </summary>
	public float LifeRegenMod = 1f;
	public float HPPerSecond = 0f;
	public float MoralePerSecond = 0f;
	public float RainMultiplier = 1f;

	public bool HasPlayerInside { get; private set; }

	/// <summary>
	/// True once the fire is registered as a special object or was built from save data, so Start
	/// registers it with the player at most once.
	/// </summary>
	protected bool bLoaded = false;
	/// <summary>
	/// Remaining burn time in real seconds; zero means the fire is out.
	/// </summary>
	private float ttl = 0f;
	/// <summary>
	/// Whether this fire is currently added as a camp, so setCamp acts only on a change.
	/// </summary>
	private bool bIsCamp = false;

	public float TTL
	{
		get { return ttl; }
	}

	public float Efficiency
	{
		get { return LifeRegenMod; }
	}

	public bool IsActive
	{
		get { return ttl > 0f; }
	}

	public static bool IsActiveCampfirePresent
	{
		get { return anyActive(AllCampfires); }
	}

	public static void ProcessRaining(bool bRaining)
	{
		bCampfiresInRain = bRaining;
	}

	public static Campfire GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestSqrDistance)
	{
		return findNearest(AllCampfires, position, bCheckPlayerVisibility, out nearestSqrDistance);
	}

	public static void GetCampfires(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		collect(AllCampfires, minSquareDistance, maxSquareDistance, ConstructionData.ConstructionTypes.CAMPFIRE, ref objectsList);
	}

	public static int GetCampfiresCount(int itemID, bool bActiveOnly)
	{
		return count(AllCampfires, itemID, bActiveOnly);
	}

	/// <summary>
	/// Nearest fire of the list on the horizontal plane; null and float.MaxValue when none
	/// qualifies.
	/// </summary>
	protected static T findNearest<T>(List<T> fires, Vector3 position, bool bCheckPlayerVisibility, out float nearestSqrDistance) where T : Campfire
	{
		T nearest = null;
		// Starts at float.MaxValue so any fire that passes the check wins; because of the <=, a
		// later fire at the same distance replaces an earlier one.
		nearestSqrDistance = float.MaxValue;
		for (int i = 0; i < fires.Count; i++)
		{
			T fire = fires[i];
			if (bCheckPlayerVisibility && !fire.IsVisibleByPlayer)
				continue;
			Vector3 firePosition = fire.CachedTransform.position;
			// Setting the query point to each fire's height measures horizontal distance only; the
			// change stays local because Vector3 is passed by value.
			position.y = firePosition.y;
			float sqrDistance = (firePosition - position).sqrMagnitude;
			if (sqrDistance <= nearestSqrDistance)
			{
				nearest = fire;
				nearestSqrDistance = sqrDistance;
			}
		}
		return nearest;
	}

	protected static void collect<T>(List<T> fires, float minSquareDistance, float maxSquareDistance, ConstructionData.ConstructionTypes type, ref BetterList<ConstructionData> objectsList) where T : Campfire
	{
		// Without a player the list is left untouched.
		if (FPSPlayer.Instance == null)
			return;
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < fires.Count; i++)
		{
			T fire = fires[i];
			position.y = fire.CachedTransform.position.y;
			float sqrDistance = (position - fire.CachedTransform.position).sqrMagnitude;
			// Both bounds are inclusive and squared: for 2 to 10 metres pass 4 and 100.
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(fire.CachedTransform, sqrDistance, type, fire.IsActive));
		}
	}

	protected static bool anyActive<T>(List<T> fires) where T : Campfire
	{
		for (int i = 0; i < fires.Count; i++)
		{
			if (fires[i].IsActive)
				return true;
		}
		return false;
	}

	protected static int count<T>(List<T> fires, int itemID, bool bActiveOnly) where T : Campfire
	{
		int result = 0;
		for (int i = 0; i < fires.Count; i++)
		{
			// With bActiveOnly false, lit and unlit fires with the item id are both counted.
			if (fires[i].ItemID == itemID && (!bActiveOnly || fires[i].IsActive))
				result++;
		}
		return result;
	}

	protected virtual bool IsInRain
	{
		get { return bCampfiresInRain; }
	}

	protected virtual SpecialObjectType SpecialType
	{
		get { return SpecialObjectType.Campfire; }
	}

	protected virtual void register()
	{
		AllCampfires.Add(this);
	}

	protected virtual void unregister()
	{
		AllCampfires.Remove(this);
	}

	/// <summary>
	/// Sets the player's "near this kind of fire" flag; a campfire has only the camp itself.
	/// </summary>
	protected virtual void setPlayerNear(PlayerData playerData, bool value)
	{
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.CAMPFIRE;
	}

	/// <summary>
	/// Takes the fire settings from a campfire item and starts burning at full time.
	/// </summary>
	public override void Initialize(Item item)
	{
		base.Initialize(item);
		CampfireItem campfireItem = item as CampfireItem;
		if (campfireItem != null)
		{
			// The item's lifetime is in game hours; DayController turns it into real seconds.
			MaxLifetime = DayController.GHoursToRSeconds(campfireItem.MaxLifetime);
			LifeLoss = campfireItem.LifeLoss;
			LifeRegenMod = campfireItem.LifeRegenMod;
			HPPerSecond = campfireItem.HPPerSecond;
			MoralePerSecond = campfireItem.MoralePerSecond;
			RainMultiplier = campfireItem.RainMultiplier;
		}
		// Starts at MaxLifetime, which keeps its current value when the item is not a
		// CampfireItem.
		ttl = MaxLifetime;
	}

	public void Feed(float amount)
	{
		// Fuel adds amount times LifeRegenMod, capped at MaxLifetime, and a zero MaxLifetime means
		// no cap: ttl 500, max 600, amount 200, mod 0.5 gives min(600, 600) = 600.
		ttl = Mathf.Min(MaxLifetime > 0f ? MaxLifetime : float.MaxValue, ttl + amount * LifeRegenMod);
	}

	public void Extinguish()
	{
		ttl = 0f;
	}

	public void OnTimeSkipped(float seconds)
	{
		// Skipped time burns in one step under the same rule as each frame.
		burn(seconds);
	}

	private void burn(float seconds)
	{
		if (ttl <= 0f)
			return;
		// 10 seconds with LifeLoss 1 in rain with RainMultiplier 3 removes 30 seconds; ttl is
		// clamped at zero.
		float loss = seconds * LifeLoss * (IsInRain ? RainMultiplier : 1f);
		ttl = Mathf.Max(0f, ttl - loss);
	}

	/// <summary>
	/// A cooked batch is done once it reaches the fire: the player gets the result.
	/// </summary>
	public void AddCraftData(CraftedItemData craftData)
	{
		// Without a player the finished batch is dropped.
		if (GameClient.HasPlayer)
			GameClient.player.CompleteItemCraft(craftData);
	}

	protected override void Start()
	{
		base.Start();
		if (!bLoaded && GameClient.HasPlayer)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialType);
			bLoaded = true;
		}
		// register runs on every Start, whatever bLoaded is.
		register();
	}

	protected override void Update()
	{
		base.Update();
		burn(Time.deltaTime);
	}

	private void setCamp(bool value)
	{
		// Returning early on no change keeps AddCamp and RemoveCamp paired one to one.
		if (bIsCamp == value || !GameClient.HasPlayer)
			return;
		bIsCamp = value;
		PlayerData playerData = GameClient.player.PlayerData;
		if (value)
			playerData.AddCamp(this);
		else
			playerData.RemoveCamp(this);
		setPlayerNear(playerData, value);
	}

	public void OnTriggerEnter(Collider col)
	{
		// The HasPlayerInside flag keeps several player colliders from making the fire a camp more
		// than once.
		if (!HasPlayerInside && col.gameObject.layer == Layers.PlayerLayerIndex)
		{
			HasPlayerInside = true;
			setCamp(true);
		}
	}

	public void OnTriggerExit(Collider col)
	{
		if (HasPlayerInside && col.gameObject.layer == Layers.PlayerLayerIndex)
		{
			HasPlayerInside = false;
			setCamp(false);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The camp ends before the fire leaves the list, so the player's data holds no destroyed
		// fire.
		HasPlayerInside = false;
		setCamp(false);
		unregister();
	}

	protected static void saveFire(BinaryWriter writer, Campfire fire)
	{
		writer.Write(version);
		// A null name is written as empty, because BinaryWriter.Write(string) throws on null.
		writer.Write(fire.PrefabName ?? string.Empty);
		writer.Write(fire.ItemID);
		writer.Write(fire.IsPlacedManually);
		writer.Write(fire.ttl);
		writer.Write(fire.MaxLifetime);
		writer.Write(fire.LifeLoss);
		writer.Write(fire.LifeRegenMod);
		writer.Write(fire.HPPerSecond);
		writer.Write(fire.MoralePerSecond);
		writer.Write(fire.RainMultiplier);
	}

	protected static GameObject loadFire<T>(BinaryReader reader) where T : Campfire
	{
		byte loadedVersion = reader.ReadByte();
		string prefabName = reader.ReadString();
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		// If no prefab is found, an empty object with that name is created and the component is
		// added to it.
		GameObject loadedGO = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject(prefabName);
		T fire = loadedGO.GetComponent<T>();
		if (fire == null)
			fire = loadedGO.AddComponent<T>();
		fire.PrefabName = prefabName;
		fire.ItemID = reader.ReadInt32();
		fire.IsPlacedManually = reader.ReadBoolean();
		fire.ttl = reader.ReadSingle();
		fire.MaxLifetime = reader.ReadSingle();
		fire.LifeLoss = reader.ReadSingle();
		fire.LifeRegenMod = reader.ReadSingle();
		fire.HPPerSecond = reader.ReadSingle();
		fire.MoralePerSecond = reader.ReadSingle();
		fire.RainMultiplier = reader.ReadSingle();
		fire.ManualConstructionItemID = -1;
		// Marks the fire as loaded so Start skips special-object registration.
		fire.bLoaded = true;
		return fire.CachedGameObject;
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		saveFire(writer, go.GetComponent<Campfire>());
	}

	public static GameObject Load(BinaryReader reader)
	{
		return loadFire<Campfire>(reader);
	}
}
