using Anomalies;

/// <summary>
/// The shadow a random anomaly casts on the ground: drawn by the engine.
/// </summary>
public class AnomalyShadowController : CachedMonoBehaviour
{
	public RandomAnomaly MyAnomaly;
}
