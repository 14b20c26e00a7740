/*
 * Switches the light on outside daytime hours, polling DayController every tenth of a second
 * rather than every frame.
 */
using UnityEngine;

public class LightSourceController : CachedMonoBehaviour
{
    public Light LightSource;
    public byte MinDayHour = 6, MaxDayHour = 22;
    private DayController dayController;
    private float nextVisibilityCheckTime;

    private void Start()
    {
        dayController = DayController.S;
    }

    private void Update()
    {
        if (Time.time >= nextVisibilityCheckTime)
        {
            byte dayHour = dayController.CurrentHour;
            // Day runs from MinDayHour inclusive to MaxDayHour exclusive, so with the defaults
            // hour 22 counts as night and the light comes on.
            bool bDay = dayHour >= MinDayHour && dayHour < MaxDayHour ? true : false;
            if (LightSource.enabled != !bDay)
            {
                LightSource.enabled = !bDay;
            }
            nextVisibilityCheckTime = Time.time + .1f;
        }
    }
}
