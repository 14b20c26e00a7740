using System.IO;
using UnityEngine;

/// <summary>
/// A built turret: every FirePeriod seconds it shoots the nearest mob within Range for Damage,
/// making a noise mobs hear.
/// </summary>
public class Turret : PlacedDevice<Turret>
{
	private static byte version = 1;

	public float Range = 20f;
	public float Damage = 15f;
	public float FirePeriod = 1f;
	public float ShotSoundRange = 40f;
	public float ShotSoundMemoryTime = 10f;
	public float ShotSoundAgressionPoints = 10f;

	private float nextShotTime;

	public static void GetTurrets(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		CollectDevices(minSquareDistance, maxSquareDistance, ConstructionData.ConstructionTypes.TURRET, ref objectsList);
	}

	public static int GetTurretsCount(int itemID)
	{
		return CountDevices(itemID);
	}

	protected override SpecialObjectType SpecialType
	{
		get { return SpecialObjectType.Turret; }
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		if (Time.time < nextShotTime)
			return;
		nextShotTime = Time.time + FirePeriod;

		CharacterDamage target = null;
		float best = Range * Range;
		foreach (CharacterDamage cd in Object.FindObjectsOfType<CharacterDamage>())
		{
			float sqr = (cd.CachedTransform.position - CachedTransform.position).sqrMagnitude;
			if (sqr <= best && !cd.IsInvincible)
			{
				best = sqr;
				target = cd;
			}
		}
		if (target == null)
			return;
		target.ApplyDamage(Damage, target.CachedTransform.position - CachedTransform.position, CachedTransform, Debuffs.DamageType.PHYSICAL, 0f, false);
		AI.OnHeardSound(new HeardSoundData(ShotSoundRange, CachedTransform.position, ShotSoundMemoryTime, ShotSoundAgressionPoints, true));
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		SavePlacement(writer, version, go.GetComponent<Turret>());
	}

	public static GameObject Load(BinaryReader reader)
	{
		string prefabName;
		int itemID;
		Vector3 position;
		float yaw;
		LoadPlacement(reader, out prefabName, out itemID, out position, out yaw);
		Turret prefab = Resources.Load<Turret>(prefabName);
		if (prefab == null)
			return null;
		Turret turret = (Turret)Instantiate(prefab, position, Quaternion.Euler(0f, yaw, 0f));
		Item item = ShopsManager.S.GetAnyShopItem(itemID);
		if (item != null)
			turret.Initialize(item);
		turret.ItemID = itemID;
		turret.PrefabName = prefabName;
		turret.isLoaded = true;
		return turret.CachedGameObject;
	}
}
