/// <summary>
/// A mob's attack values, set from its monster description when it spawns: base damage with a
/// random spread, damage types, and how inaccurate its melee and ranged attacks are.
/// </summary>
public class NPCAttack : CachedMonoBehaviour
{
	public float inaccuracy = 0.6f;
	public float RangedInaccuracy = 0.6f;
	public float damage = 10f;
	public float rangedDamage = 10f;
	public float minDamageDelta = 5f;
	public float maxDamageDelta = 5f;
	public Debuffs.DamageType damageType = Debuffs.DamageType.PHYSICAL;
	public Debuffs.DamageType rangedDamageType = Debuffs.DamageType.PHYSICAL;
	public float StandaloneBuildDamageMultiplier = 1f;
}
