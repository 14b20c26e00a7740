using UnityEngine;

/// <summary>
/// A mine: it goes off when the player steps on it or when it is shot, with the same blast as
/// an explosive object.
/// </summary>
public class MineExplosion : MonoBehaviour
{
	public float ExplosionRadius = 4f;
	public float ExplosionDamage = 150f;
	public float SoundRange = 50f;
	public float SoundMemoryTime = 20f;
	public float SoundAgressionPoints = 50f;

	private bool exploded;

	public void ApplyDamage(float damage)
	{
		if (damage > 0f)
			explode();
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == (int)CollisionLayer.Player)
			explode();
	}

	private void explode()
	{
		if (exploded)
			return;
		exploded = true;
		ExplosiveObject.Explode(transform, ExplosionRadius, ExplosionDamage, SoundRange, SoundMemoryTime, SoundAgressionPoints);
		Destroy(gameObject);
	}
}
