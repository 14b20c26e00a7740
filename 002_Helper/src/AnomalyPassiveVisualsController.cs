using Anomalies;

/// <summary>
/// Idle look of a random anomaly (particles, glow): drawn by the engine, nothing to compute here.
/// </summary>
public class AnomalyPassiveVisualsController : CachedMonoBehaviour
{
	public RandomAnomaly myAnomaly;
}
