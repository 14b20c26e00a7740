using Anomalies;

/// <summary>
/// Objects a random anomaly shows around itself (debris, props): placed by the engine with the scene.
/// </summary>
public class AnomalyPrefabsController : CachedMonoBehaviour
{
	public RandomAnomaly myAnomaly;
}
