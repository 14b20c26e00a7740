/*
 * Declares delegate signatures and enums used for anomalies. AnomalyPropertyType is a bit-flag
 * set, so its values combine with | and are tested with &. The remaining enums are plain lists.
 */
using System;
using UnityEngine;

namespace Anomalies
{
  public delegate void AOEActivation();

  public delegate void EffectApplied();

  public delegate void EffectsRefresher(AnomalyVictimData victim, float value);

  public delegate void OnAnomalyExit(AnomalyVictimData col);

  public delegate void OnScrewNut(Collider col, int id);

  public delegate bool ScrewNutEffects(Transform trans, int itemId);

  [Flags]
  public enum AnomalyPropertyType
  {
    Nothing = 0,

    /// <summary>
    /// Bit 0x1 has no member, so the first flag starts at 2.
    /// </summary>
    HIDDEN = 2,
    EFFECTS = 0x4,
    VISUALS = 0x8,
    GROWCURVE = 0x10, // 0x00000010
    SCALEMOD = 0x20, // 0x00000020
    DAMAGEMOD = 0x40, // 0x00000040
    MONSTERSPAWN = 0x80, // 0x00000080
    NOISEEFFECT = 0x100, // 0x00000100
    MOVEMENT = 0x200, // 0x00000200
    CONDITIONS = 0x400, // 0x00000400
    BONUS = 0x800, // 0x00000800
    SHADOW = 0x1000, // 0x00001000
    SUBGRAPH = 0x2000, // 0x00002000
    COLLIDER = 0x4000, // 0x00004000
    END = 0x8000, // 0x00008000
    PREFAB = 0x10000, // 0x00010000

    /// <summary>
    /// -1 has every bit set, so it contains every flag above, as well as any flag added later.
    /// </summary>
    Everything = -1, // 0xFFFFFFFF
  }

  public enum AnomalyReactionType
  {
    THROW = 0,
    INVENTORY = 1,
    SLOT = 2,
    /// <summary>
    /// No member has value 3, so ANY is 4.
    /// </summary>
    ANY = 4,
  }

  public enum BonusType
  {
    NOTHING = -1,
    ARTIFACT = 0,
    DROPLIST = 1,
    MONSTER = 2,
  }

  public enum ConnectionType
  {
    WHITE,
    GREEN,
    RED,
    BLUE,
    WHITEDOTTED,
    BLUEDOTTED,
  }
}
