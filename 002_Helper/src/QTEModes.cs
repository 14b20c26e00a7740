/// <summary>
/// Three quick-time-event input modes, numbered 0 to 2.
/// </summary>
public enum QTEModes
{
  BUTTON_MASHING,
  ADVANCED_BUTTON_MASHING,
  SWIPE_GESTURES,
}
