public enum TaskTypes
{
  FIND_ITEM = 0,
  KILL_MOB = 1,
  RECOVER_INVENTORY = 2,
  GATHER_PLASM = 3,
  REACH_ZONE = 4,
  SURVIVE = 5,
  KILL_OBJECT = 6,
  USE_ITEM = 7,
  BLOW_ITEM = 8,
  LEARN_RECIPE = 9,
  HOLD_OUT = 10,
  KILL_MOB_FAMILY = 11,
  SLEEP = 12,
  CHOICE = 13,
  OPEN_DOOR = 14,
  OPEN_LOOTBOX = 15,
  PRIMARY_QUEST_COMPLETION = 16,
  SECONDARY_QUEST_COMPLETION = 17,
  CONTRACT_COMPLETION = 18,
  /// <summary>
  /// UNKNOWN is 999, apart from 0 to 18. An unset field reads as FIND_ITEM, not UNKNOWN.
  /// </summary>
  UNKNOWN = 999,
}
