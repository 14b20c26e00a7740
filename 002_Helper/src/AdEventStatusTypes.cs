/// <summary>
/// How an ad offer ended, as reported to analytics.
/// </summary>
public enum AdEventStatusTypes
{
	AD_SHOWN,
	AD_CANCELLED,
	NO_OFFER,
}
