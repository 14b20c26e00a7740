/*
 * Enums for debuff addition results, attack and damage kinds, debuff sources and debuff effect
 * types.
 */
namespace Debuffs
{
  public enum AdditionReturnType
  {
    WTF = -1,
    THROWAWAY = 0,
    ADDSEPARATE = 1,
    KILLFIRSTADDSECOND = 2,
    KILLUSBOTH = 3,
    DUNNO = 4,
  }

  public enum AttackType
  {
    /// <summary>
    /// Numbering starts at 1, so the default value 0 names no attack type.
    /// </summary>
    MELEE = 1,
    RANGED = 2,
    EXPLOSION = 3,
  }

  public enum DamageType
  {
    NOTYPE = -1,
    PHYSICAL = 0,
    BIO = 1,
    RADIATION = 2,
    TERMAL = 3,
    ELECTRIC = 4,
    CHEMICAL = 5,
    /// <summary>
    /// No member has value 6, so PSI is 7.
    /// </summary>
    PSI = 7,
  }

  public enum DebuffSource
  {
    /// <summary>
    /// INDEPENDENT is -1, below the sources numbered 0 to 2.
    /// </summary>
    INDEPENDENT = -1,
    GAMEOBJECT = 0,
    POTION = 1,
    ARTIFACT = 2,
  }

  public enum DebuffType
  {
    /// <summary>
    /// -1 sits outside the run from 0 to 42, and that run has no gaps.
    /// </summary>
    NOTYETIMPLEMENTED = -1,
    EMPTY = 0,
    PARALYZATION = 1,
    POISON = 2,
    SLOWDOWN = 3,
    DAMAGE = 4,
    RADIATION = 5,
    BLEED = 6,
    CANCELLER = 7,
    PREVENTER = 8,
    DOTHEAL = 9,
    DOTDAMAGE = 10,
    STRENGTHDOWN = 11,
    VITALITYDOWN = 12,
    STAMINADOWN = 13,
    AOE = 14,
    DOTAOE = 15,
    PUSH = 16,
    RESISTANCE = 17,
    ACCURACYDOWN = 18,
    RECOILDOWN = 19,
    GETDRUNK = 20,
    LOUDSOUND = 21,
    DISABLEDETECTOR = 22,
    NOSHOOTING = 23,
    DISABLERADAR = 24,
    DISABLEINDICATOR = 25,
    FOGGY = 26,
    PERIODICHEAL = 27,
    SILENCER = 28,
    FULLRESISTANCE = 29,
    INVISIBILITY = 30,
    KNOCKDOWN = 31,
    SATIATION = 32,
    MORALE = 33,
    BLACKOUT = 34,
    MELEEDAMAGE = 35,
    WEAPONDURABILITY = 36,
    OVERWEIGHT = 37,
    ARMORDURABILITY = 38,
    CRAFTSPEED = 39,
    RADIATIONBLOCK = 40,
    RADIATIONMULT = 41,
    MORALEREDUCTIONBLOCK = 42,
  }
}
