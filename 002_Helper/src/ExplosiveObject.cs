using UnityEngine;

/// <summary>
/// A barrel or tank that explodes once its hit points are gone, hurting mobs and the player
/// within ExplosionRadius (less with distance) and making a loud noise.
/// </summary>
public class ExplosiveObject : MonoBehaviour
{
	public float hitPoints = 50f;
	public float ExplosionRadius = 6f;
	public float ExplosionDamage = 100f;
	public float SoundRange = 60f;
	public float SoundMemoryTime = 20f;
	public float SoundAgressionPoints = 50f;

	private bool exploded;

	public void ApplyDamage(float damage)
	{
		if (exploded)
			return;
		hitPoints -= damage;
		if (hitPoints <= 0f)
		{
			exploded = true;
			Explode(transform, ExplosionRadius, ExplosionDamage, SoundRange, SoundMemoryTime, SoundAgressionPoints);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// The blast shared with mines: damage to mobs and the player within the radius, falling off
	/// with distance, and a noise that mobs hear.
	/// </summary>
	public static void Explode(Transform source, float radius, float damage, float soundRange, float soundMemoryTime, float soundAgressionPoints)
	{
		Vector3 center = source.position;
		float sqrRadius = radius * radius;
		foreach (CharacterDamage cd in Object.FindObjectsOfType<CharacterDamage>())
		{
			Vector3 to = cd.CachedTransform.position - center;
			if (to.sqrMagnitude <= sqrRadius)
				cd.ApplyDamage(damage * (1f - to.magnitude / radius), to, source, Debuffs.DamageType.PHYSICAL, 0f, true);
		}
		if (FPSPlayer.Instance != null && GameClient.HasPlayer)
		{
			float distance = (FPSPlayer.Instance.CachedTransform.position - center).magnitude;
			if (distance <= radius)
				GameClient.player.PlayerData.ApplyDamage(source, damage * (1f - distance / radius), Debuffs.DamageType.PHYSICAL,
					false, DeathReason.EXPLOSION, false, false, 0f, null);
		}
		AI.OnHeardSound(new HeardSoundData(soundRange, center, soundMemoryTime, soundAgressionPoints, true));
	}
}
