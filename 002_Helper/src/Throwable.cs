using UnityEngine;

/// <summary>
/// A thrown object or a shot arrow. It flies at Speed towards its target (a transform it
/// follows, or a point); on arrival it hurts the target mob (MinDamage..MaxDamage, times the
/// arrow multiplier) and, with an explosion radius, everything around. Afterwards it lies where
/// it fell and the player can take it back (ItemID) from within the manual pickup distance, by
/// itself with automatic pickup.
/// </summary>
public class Throwable : CachedMonoBehaviour
{
	private static NearestPickups<Throwable> landedThrowables = new NearestPickups<Throwable>(throwable => throwable.ItemID >= 0);

	public int ItemID = -1;
	public Vector3 ThrowOffset = new Vector3(0f, 1.5f, 0.5f);
	public LayerMask CollisionMask = -1;
	public float AutoAimAngle = 10f;
	public float Speed = 20f;

	[System.NonSerialized] public Vector3 TargetPosition;
	[System.NonSerialized] public Transform TargetTransform;
	[System.NonSerialized] public bool ShouldCheck;
	[System.NonSerialized] public float MinDamage;
	[System.NonSerialized] public float MaxDamage;
	[System.NonSerialized] public float ExplosionRadius;
	[System.NonSerialized] public float ExplosionDamage;
	[System.NonSerialized] public float ArrowDamageMultiplier = 1f;
	[System.NonSerialized] public Transform ArrowCurrentAATarget;
	[System.NonSerialized] public Vector3 ArrowCurrentAAOffset;

	private bool bLanded;

	public static Throwable NearestThrowableObject
	{
		get { return landedThrowables.NearestVisible; }
	}

	public static Throwable NearestNonVisbileThrowableObject
	{
		get { return landedThrowables.NearestNonVisible; }
	}

	protected virtual void Update()
	{
		if (bLanded)
		{
			if (landedThrowables.IsTakenAutomatically(this))
				TryToPick();
			return;
		}

		Transform aim = ArrowCurrentAATarget != null ? ArrowCurrentAATarget : TargetTransform;
		Vector3 target = aim != null ? aim.position + (aim == ArrowCurrentAATarget ? ArrowCurrentAAOffset : Vector3.zero) : TargetPosition;
		Vector3 to = target - CachedTransform.position;
		float step = Speed * Time.deltaTime;
		if (to.sqrMagnitude > step * step)
		{
			CachedTransform.position += to.normalized * step;
			return;
		}

		CachedTransform.position = target;
		land(aim);
	}

	private void land(Transform aim)
	{
		bLanded = true;
		landedThrowables.Add(this);

		if (aim != null)
		{
			CharacterDamage cd = aim.GetComponent<CharacterDamage>();
			if (cd != null)
				cd.ApplyDamage(Random.Range(MinDamage, MaxDamage) * ArrowDamageMultiplier, aim.position - CachedTransform.position, CachedTransform, Debuffs.DamageType.PHYSICAL, 0f, true);
		}

		if (ExplosionRadius > 0f && ExplosionDamage > 0f)
		{
			Vector3 center = CachedTransform.position;
			foreach (CharacterDamage cd in Object.FindObjectsOfType<CharacterDamage>())
			{
				Vector3 to = cd.CachedTransform.position - center;
				if (to.sqrMagnitude <= ExplosionRadius * ExplosionRadius)
					cd.ApplyDamage(ExplosionDamage * (1f - to.magnitude / ExplosionRadius), to, CachedTransform, Debuffs.DamageType.PHYSICAL, 0f, true);
			}
		}
	}

	/// <summary>
	/// Puts the thrown item back into the inventory and removes the object.
	/// </summary>
	public void TryToPick()
	{
		if (!bLanded || ItemID < 0 || !GameClient.HasPlayer)
			return;
		Item item = ShopsManager.S.GetAnyShopItem(ItemID);
		if (item == null)
			return;
		Item copy = item.Clone();
		copy.Amount = 1;
		if (GameClient.player.Inventory.AddItem(copy, true) == ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
			return;
		if (FPSPlayer.Instance != null)
			FPSPlayer.Instance.OnItemPickup(item, 1, true);
		landedThrowables.Remove(this);
		landedThrowables.Reset();
		Destroy(CachedGameObject);
	}

	protected virtual void OnDestroy()
	{
		landedThrowables.Remove(this);
	}
}
