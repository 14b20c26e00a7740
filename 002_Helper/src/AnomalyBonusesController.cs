using Anomalies;
using UnityEngine;

/// <summary>
/// The reward a random anomaly leaves: once it killed someone (BonusOnKill) or after an
/// activation (BonusOnCooldown), the items of DropListID are given to the player if the player
/// is within PickupDistance, once.
/// </summary>
public class AnomalyBonusesController : CachedMonoBehaviour
{
	public RandomAnomaly myAnomaly;
	public int DropListID = -1;
	public float PickupDistance = 5f;
	public bool itemDropped;

	protected virtual void Update()
	{
		if (itemDropped || myAnomaly == null || !myAnomaly.MayDropItem || DropListID < 0)
			return;
		bool bEarned = (myAnomaly.BonusOnKill && myAnomaly.SomeoneKilled) ||
			(myAnomaly.BonusOnCooldown && myAnomaly.OnCooldown);
		if (!bEarned || !GameClient.HasPlayer || FPSPlayer.Instance == null)
			return;
		if ((FPSPlayer.Instance.CachedTransform.position - CachedTransform.position).sqrMagnitude > PickupDistance * PickupDistance)
			return;
		itemDropped = true;
		GameClient.player.GiveItemsFromChest(DropListID);
	}
}
