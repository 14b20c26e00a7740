using UnityEngine;

/// <summary>
/// A placed siren. After its activation delay it calls the mobs around every AINotificationPeriod
/// seconds (a noise of the item's range, memory and aggression) until its TTL runs out, then it
/// is gone.
/// </summary>
public class SirenPickup : PickupObject
{
	private float startTime;
	private float endTime;
	private float nextNotificationTime;
	private bool bActive;

	public void Activate(float activationDelay)
	{
		SirenItem siren = itemData as SirenItem;
		startTime = Time.time + activationDelay;
		endTime = siren != null && siren.TTL > 0f ? startTime + siren.TTL : 0f;
		nextNotificationTime = startTime;
		bActive = true;
	}

	protected virtual void Update()
	{
		if (!bActive || Time.time < startTime)
			return;
		SirenItem siren = itemData as SirenItem;
		if (siren == null || (endTime > 0f && Time.time >= endTime))
		{
			bActive = false;
			Destroy(CachedGameObject);
			return;
		}
		if (Time.time >= nextNotificationTime)
		{
			nextNotificationTime = Time.time + Mathf.Max(0.1f, siren.AINotificationPeriod);
			AI.OnHeardSound(new HeardSoundData(siren.SoundRange, CachedTransform.position, siren.SoundMemoryTime, siren.AgressionPoints, true));
		}
	}
}
