/// <summary>
/// Each value is the name in upper case, with the prefix turned into ACHIEVEMENT_ID_ or
/// LEADERBOARD_ID_, e.g. logger_i gives ACHIEVEMENT_ID_LOGGER_I. Members are const, so other
/// assemblies keep old values until they are rebuilt.
/// </summary>
public static class GooglePlayConstants
{
  public const string achievement_scavenger_ii = "ACHIEVEMENT_ID_SCAVENGER_II";
  public const string achievement_scavenger_iii = "ACHIEVEMENT_ID_SCAVENGER_III";
  public const string achievement_logger_i = "ACHIEVEMENT_ID_LOGGER_I";
  public const string achievement_scavenger_iv = "ACHIEVEMENT_ID_SCAVENGER_IV";
  public const string achievement_stonecutter_iii = "ACHIEVEMENT_ID_STONECUTTER_III";
  /// <summary>
  /// Survive-day ids spell days one to ten as words and days 11 to 20 as digits, so day 4 is
  /// SURVIVE_DAY_FOUR but day 12 is SURVIVE_DAY_12.
  /// </summary>
  public const string achievement_survive_day_four = "ACHIEVEMENT_ID_SURVIVE_DAY_FOUR";
  public const string achievement_ratcatcher_i = "ACHIEVEMENT_ID_RATCATCHER_I";
  public const string achievement_survive_day_ten = "ACHIEVEMENT_ID_SURVIVE_DAY_TEN";
  /// <summary>
  /// The only leaderboard id. All the others are achievements.
  /// </summary>
  public const string leaderboard_leader_top = "LEADERBOARD_ID_LEADER_TOP";
  public const string achievement_mushroom_picker_i = "ACHIEVEMENT_ID_MUSHROOM_PICKER_I";
  public const string achievement_stonecutter_i = "ACHIEVEMENT_ID_STONECUTTER_I";
  public const string achievement_survive_day_five = "ACHIEVEMENT_ID_SURVIVE_DAY_FIVE";
  public const string achievement_survive_day_seven = "ACHIEVEMENT_ID_SURVIVE_DAY_SEVEN";
  public const string achievement_survive_day_two = "ACHIEVEMENT_ID_SURVIVE_DAY_TWO";
  public const string achievement_stonecutter_ii = "ACHIEVEMENT_ID_STONECUTTER_II";
  public const string achievement_ratcatcher_ii = "ACHIEVEMENT_ID_RATCATCHER_II";
  public const string achievement_survive_day_11 = "ACHIEVEMENT_ID_SURVIVE_DAY_11";
  public const string achievement_survive_day_12 = "ACHIEVEMENT_ID_SURVIVE_DAY_12";
  public const string achievement_survive_day_13 = "ACHIEVEMENT_ID_SURVIVE_DAY_13";
  public const string achievement_survive_day_14 = "ACHIEVEMENT_ID_SURVIVE_DAY_14";
  public const string achievement_survive_day_15 = "ACHIEVEMENT_ID_SURVIVE_DAY_15";
  public const string achievement_survive_day_16 = "ACHIEVEMENT_ID_SURVIVE_DAY_16";
  public const string achievement_survive_day_17 = "ACHIEVEMENT_ID_SURVIVE_DAY_17";
  public const string achievement_survive_day_18 = "ACHIEVEMENT_ID_SURVIVE_DAY_18";
  public const string achievement_survive_day_19 = "ACHIEVEMENT_ID_SURVIVE_DAY_19";
  public const string achievement_survive_day_nine = "ACHIEVEMENT_ID_SURVIVE_DAY_NINE";
  public const string achievement_ratcatcher_iv = "ACHIEVEMENT_ID_RATCATCHER_IV";
  public const string achievement_survive_day_three = "ACHIEVEMENT_ID_SURVIVE_DAY_THREE";
  public const string achievement_logger_iii = "ACHIEVEMENT_ID_LOGGER_III";
  public const string achievement_mushroom_picker_ii = "ACHIEVEMENT_ID_MUSHROOM_PICKER_II";
  public const string achievement_survive_day_six = "ACHIEVEMENT_ID_SURVIVE_DAY_SIX";
  public const string achievement_survive_day_one = "ACHIEVEMENT_ID_SURVIVE_DAY_ONE";
  public const string achievement_logger_ii = "ACHIEVEMENT_ID_LOGGER_II";
  public const string achievement_survive_day_20 = "ACHIEVEMENT_ID_SURVIVE_DAY_20";
  public const string achievement_mushroom_picker_iv = "ACHIEVEMENT_ID_MUSHROOM_PICKER_IV";
  public const string achievement_stonecutter_iv = "ACHIEVEMENT_ID_STONECUTTER_IV";
  public const string achievement_ratcatcher_iii = "ACHIEVEMENT_ID_RATCATCHER_III";
  public const string achievement_logger_iv = "ACHIEVEMENT_ID_LOGGER_IV";
  public const string achievement_scavenger_i = "ACHIEVEMENT_ID_SCAVENGER_I";
  public const string achievement_mushroom_picker_iii = "ACHIEVEMENT_ID_MUSHROOM_PICKER_III";
  public const string achievement_survive_day_eight = "ACHIEVEMENT_ID_SURVIVE_DAY_EIGHT";
}
