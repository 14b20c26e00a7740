using System.IO;
using UnityEngine;

/// <summary>
/// A built turret: every FirePeriod seconds it shoots the nearest mob within Range for Damage,
/// making a noise mobs hear.
/// </summary>
public class Turret : Construction
{
	private static byte version = 1;
	private static BetterList<Turret> allTurrets = new BetterList<Turret>();

	public float Range = 20f;
	public float Damage = 15f;
	public float FirePeriod = 1f;
	public float ShotSoundRange = 40f;
	public float ShotSoundMemoryTime = 10f;
	public float ShotSoundAgressionPoints = 10f;

	private float nextShotTime;
	private bool isLoaded;

	public static void GetTurrets(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		if (FPSPlayer.Instance == null)
			return;
		Vector3 playerpos = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < allTurrets.size; i++)
		{
			Turret turret = allTurrets[i];
			playerpos.y = turret.CachedTransform.position.y;
			float sqrDistance = (playerpos - turret.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(turret.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.TURRET, true));
		}
	}

	public static int GetTurretsCount(int itemID)
	{
		int count = 0;
		for (int i = 0; i < allTurrets.size; i++)
			if (allTurrets[i].ItemID == itemID)
				count++;
		return count;
	}

	protected override void Start()
	{
		base.Start();
		if (!allTurrets.Contains(this))
			allTurrets.Add(this);
		if (GameClient.HasPlayer && !isLoaded)
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Turret);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		allTurrets.Remove(this);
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
		Turret turret = go.GetComponent<Turret>();
		writer.Write(version);
		writer.Write(turret.PrefabName);
		writer.Write(turret.ItemID);
		writer.Write(turret.CachedTransform.position.x);
		writer.Write(turret.CachedTransform.position.y);
		writer.Write(turret.CachedTransform.position.z);
		writer.Write(turret.CachedTransform.eulerAngles.y);
	}

	public static GameObject Load(BinaryReader reader)
	{
		reader.ReadByte();
		string prefabName = reader.ReadString();
		int itemID = reader.ReadInt32();
		Vector3 position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		float yaw = reader.ReadSingle();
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
