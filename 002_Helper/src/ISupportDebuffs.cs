/*
 * Contract for any object that debuffs act on. It takes debuffs, damage and changes to max HP,
 * satiation and morale, each change tagged with a DeathReason. It exposes HP along with many
 * settable multipliers and flags, and it can run coroutines.
 */
using System.Collections;
using UnityEngine;

public interface ISupportDebuffs
{
  void ApplyDebuff(Debuffs.BaseDebuff debuffData);

  /// <summary>
  /// painColor is a nullable Color, so null is a valid argument.
  /// </summary>
  void ApplyDamage(
    Transform attacker,
    float damage,
    Debuffs.DamageType damageType,
    bool bAttackedByPlayer,
    DeathReason source,
    bool bFromDebuff,
    bool bRangedAttack,
    float impulse,
    Color? painColor);

  void ChangeMaxHP(float amount, DeathReason source);

  void ChangeSatiation(float amount, DeathReason source);

  void ChangeMorale(float amount, DeathReason source);

  float HP { get; }

  bool IsParalyzed { get; set; }

  bool IsKnockedDown { get; set; }

  float SlowdownMultiplier { get; set; }

  float StrengthMultiplier { get; set; }

  float VitalityMultiplier { get; set; }

  float StaminaMultiplier { get; set; }

  float AccuracyMultiplier { get; set; }

  float RecoilMultiplier { get; set; }

  float DrunkMultiplier { get; set; }

  float MaxHPModificator { get; set; }

  float SilencerMult { get; set; }

  float FullResistance { get; set; }

  float InvisibleMult { get; set; }

  float BlackoutPower { get; set; }

  float MeleeDamageMultiplier { get; set; }

  float WeaponDurabMultiplier { get; set; }

  float ArmorDurabMultiplier { get; set; }

  float CraftSpeedMultiplier { get; set; }

  float OverweightValue { get; set; }

  float RadiationMult { get; set; }

  bool RadiationBlock { get; set; }

  bool MoraleReductionBlock { get; set; }

  string Name { get; }

  float MaxHP { get; }

  bool IsPlayer { get; }

  Transform CachedTransform { get; }

  /// <summary>
  /// These match MonoBehaviour's StartCoroutine and StopCoroutine signatures, so a MonoBehaviour
  /// implementer satisfies both members without extra code.
  /// </summary>
  Coroutine StartCoroutine(IEnumerator s);

  void StopCoroutine(string method);

  void AddDamageMod(Debuffs.DamageType type, float mul, bool bRemoveModifier);
}
