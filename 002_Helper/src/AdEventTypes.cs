/// <summary>
/// What a rewarded ad was offered for, as reported to analytics.
/// </summary>
public enum AdEventTypes
{
	ARTIFACT_ACTIVATION,
	DAILY_BONUS_DOUBLING,
	MATERIAL_FOR_AD,
	PURCHASE_FOR_AD,
	RESURRECTION,
	SLEEP_TIME_REDUCTION,
	SURVIVED_DAY_DOUBLING,
	WAREHOUSE_UNLOCK,
}
