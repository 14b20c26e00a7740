/// <summary>
/// A trap in a house: when the player first walks in it goes off, hurting the player for Damage and making a noise the mobs around hear.
/// It is saved with the special objects, so a fired trigger stays fired.
/// </summary>
public class HouseTrapTrigger : HouseTrigger<HouseTrapTrigger>
{
	public float Damage = 25f;
	public float SoundRange = 30f;
	public float SoundMemoryTime = 15f;
	public float SoundAgressionPoints = 30f;

	protected override void Fire()
	{
		if (GameClient.HasPlayer)
			GameClient.player.PlayerData.ApplyDamage(CachedTransform, Damage, Debuffs.DamageType.PHYSICAL, false, DeathReason.UNKNOWN, false, false, 0f, null);
		AI.OnHeardSound(new HeardSoundData(SoundRange, CachedTransform.position, SoundMemoryTime, SoundAgressionPoints, true));
	}
}
