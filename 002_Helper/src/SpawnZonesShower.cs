/*
 * Holds day, hour and day-limit settings as public fields, with no behavior.
 */
using UnityEngine;

public class SpawnZonesShower : MonoBehaviour
{
    public int DayToShow;
    public int MaxPossibleDay = 2;
    public int TimeToShow = 23;
    public bool ShouldLimitDays = true;
}
