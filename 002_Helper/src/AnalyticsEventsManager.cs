/*
 * Builds analytics event names and sends each event to both AppsFlyer and AppMetrica. The
 * three-argument TrackEvent is the single path to those services. The one-argument overload and
 * TrackAdEvent both end there; TrackAdEvent first composes a name from a fixed prefix, an ad
 * placement and an outcome.
 */
using CommonNetwork;
using Debuffs;

public static class AnalyticsEventsManager {

	public static void TrackEvent(string eventName)
	{
		TrackEvent (eventName, string.Empty, string.Empty);
	}

	/// <summary>
	/// The key must not be null, since its Length is read. An empty key sends the event to
	/// AppMetrica without parameters.
	/// </summary>
	public static void TrackEvent(string eventName, string key, string eventValue)
	{
        AppsFlyer.TrackEvent(eventName, eventValue);

        if(key.Length > 0){
            // TempMap is a shared static map, so it is cleared first to keep entries from an
            // earlier event out of this one.
            AppMetrica.TempMap.Clear();
            AppMetrica.TempMap[key] = eventValue;
            AppMetrica.Instance.ReportEvent(eventName,AppMetrica.TempMap);
        } else { 
            AppMetrica.Instance.ReportEvent(eventName);        
        }        
	}

	public static void TrackAdEvent( AdEventTypes eventType, AdEventStatusTypes eventStatus ){
		string name = string.Empty;

		name = "UnityAds ";

		if (name.Length == 0)
			return;

		
		// Example: ARTIFACT_ACTIVATION with AD_SHOWN gives "UnityAds Artifact Ad Shown". An enum
		// value with no case here adds nothing to the name.
		switch (eventType) {
		case AdEventTypes.ARTIFACT_ACTIVATION:
			name += "Artifact Ad ";
			break;
		case AdEventTypes.DAILY_BONUS_DOUBLING:
			name += "DailyX2 Ad ";
			break;
		case AdEventTypes.MATERIAL_FOR_AD:
			name += "Material Ad ";
			break;
		case AdEventTypes.PURCHASE_FOR_AD:
			name += "Shop Ad ";
			break;
		case AdEventTypes.RESURRECTION:
			name += "Revive Ad ";
			break;
		case AdEventTypes.SLEEP_TIME_REDUCTION:
			name += "Sleep Ad ";
			break;
		case AdEventTypes.SURVIVED_DAY_DOUBLING:
			name += "DayX2 Ad ";
			break;
		case AdEventTypes.WAREHOUSE_UNLOCK:
			name += "Chest Ad ";
			break;
		}

		switch (eventStatus) {
		case AdEventStatusTypes.AD_CANCELLED:
			name += "SKIPPED";
			break;
		case AdEventStatusTypes.AD_SHOWN:
			name += "Shown";
			break;
		case AdEventStatusTypes.NO_OFFER:
			name += "NO OFFER";
			break;
		}
					

		TrackEvent (name);
	}
}
