using UnityEngine;

/// <summary>
/// A placed explosive. Once activated it goes off after the item's activation delay: the blast
/// is heard (its sound range, memory and aggression), and DamageDelay later mobs and the player
/// within ExplosionRadius take the item's damage, less with distance.
/// </summary>
public class ExplosivePickup : PickupObject
{
	public float ExplosionRadius = 5f;

	private float explosionTime;
	private float damageTime;

	public void Activate()
	{
		ExplosiveItem explosive = itemData as ExplosiveItem;
		explosionTime = Time.time + (explosive != null ? explosive.ActivationDelay : 0f);
		damageTime = 0f;
	}

	protected virtual void Update()
	{
		if (explosionTime > 0f && Time.time >= explosionTime)
		{
			explosionTime = 0f;
			ExplosiveItem explosive = itemData as ExplosiveItem;
			if (explosive != null)
			{
				AI.OnHeardSound(new HeardSoundData(explosive.BlastSoundRange, CachedTransform.position,
					explosive.BlastSoundMemoryTime, explosive.BlastSoundAgressionPoints, true));
				damageTime = Time.time + explosive.DamageDelay;
			}
			else
			{
				Destroy(CachedGameObject);
			}
		}
		if (damageTime > 0f && Time.time >= damageTime)
		{
			damageTime = 0f;
			explode((ExplosiveItem)itemData);
			Destroy(CachedGameObject);
		}
	}

	private void explode(ExplosiveItem explosive)
	{
		Vector3 center = CachedTransform.position;
		float sqrRadius = ExplosionRadius * ExplosionRadius;
		foreach (CharacterDamage cd in Object.FindObjectsOfType<CharacterDamage>())
		{
			Vector3 to = cd.CachedTransform.position - center;
			if (to.sqrMagnitude <= sqrRadius)
				cd.ApplyDamage(explosive.ExplosionDamage * (1f - to.magnitude / ExplosionRadius), to, CachedTransform, Debuffs.DamageType.PHYSICAL, explosive.BlastForce, true);
		}
		if (FPSPlayer.Instance != null && GameClient.HasPlayer)
		{
			float distance = (FPSPlayer.Instance.CachedTransform.position - center).magnitude;
			if (distance <= ExplosionRadius)
				GameClient.player.PlayerData.ApplyDamage(CachedTransform, explosive.ExplosionDamage * (1f - distance / ExplosionRadius),
					Debuffs.DamageType.PHYSICAL, false, DeathReason.EXPLOSION, false, false, explosive.BlastForce, null);
		}
	}
}
