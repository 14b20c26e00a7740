/*
 * Declares AI enums for behaviour states, points of interest and target kinds. AIStateType has no
 * member with value 5, so QTE is 6.
 */
namespace AIHelpers
{
  public enum AIStateType
  {
    Wander = 0,
    Search = 1,
    MeleeAttack = 2,
    RangedAttack = 3,
    Unrest = 4,
    QTE = 6,
    Kite = 7,
    Nightmare = 8,
    Flying = 9,
    Holder = 10,
  }

  public enum POIType
  {
    TheTree = 1,
    SomeFood = 2,
    HereAndNow = 3,
  }

  public enum PossibleTargets
  {
    Nothing,
    Player,
    Buildings,
    Everything,
  }
}
