/// <summary>
/// Day phases are declared Day, Evening, Morning, Night, so value order does not follow the clock.
/// </summary>
public enum TimeOfTheDay
{
  Day,
  Evening,
  Morning,
  Night,
}
