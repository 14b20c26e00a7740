using UnityEngine;

/// <summary>
/// A shot arrow: it flies forward at Speed and hurts the first mob it reaches with the damage
/// of the ammo it was shot with; the arrow then sticks where it hit.
/// </summary>
public class FlyingArrow : MonoBehaviour
{
	public float Speed = 40f;
	public float MaxFlightTime = 5f;
	public float HitDistance = 0.5f;

	private AmmoItem ammo;
	private float endTime;
	private bool bFlying;

	public void StartArrow(AmmoItem ammoItem)
	{
		ammo = ammoItem;
		endTime = Time.time + MaxFlightTime;
		bFlying = true;
	}

	/// <summary>
	/// The arrow hit target: a mob takes the ammo's damage; the arrow stays stuck in it.
	/// </summary>
	public void ProcessHit(GameObject target)
	{
		if (!bFlying)
			return;
		bFlying = false;
		CharacterDamage cd = target != null ? target.GetComponent<CharacterDamage>() : null;
		if (cd != null)
		{
			float damage = ammo != null ? Random.Range(ammo.MinDamage, ammo.MaxDamage) : 0f;
			cd.ApplyDamage(damage, transform.forward, transform, Debuffs.DamageType.PHYSICAL, 0f, true);
			transform.parent = target.transform;
		}
	}

	void Update()
	{
		if (!bFlying)
			return;
		if (Time.time >= endTime)
		{
			bFlying = false;
			Destroy(gameObject);
			return;
		}
		transform.position += transform.forward * Speed * Time.deltaTime;
		foreach (CharacterDamage cd in Object.FindObjectsOfType<CharacterDamage>())
		{
			if ((cd.CachedTransform.position + Vector3.up * cd.Height * 0.5f - transform.position).sqrMagnitude <= HitDistance * HitDistance)
			{
				ProcessHit(cd.CachedGameObject);
				break;
			}
		}
	}
}
