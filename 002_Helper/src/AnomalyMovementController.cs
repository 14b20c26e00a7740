using Anomalies;
using UnityEngine;

/// <summary>
/// Moves a random anomaly towards the victim it chose (the first one inside) at Speed, and lets
/// go of a victim that died.
/// </summary>
public class AnomalyMovementController : CachedMonoBehaviour
{
	public RandomAnomaly MyAnomaly;
	public float Speed = 1f;

	private GameObject target;

	public void EnemyDied(GameObject go)
	{
		if (target == go)
			target = null;
	}

	protected virtual void Update()
	{
		if (MyAnomaly == null)
			return;
		if (target == null && MyAnomaly.VictimsList.size > 0)
			target = MyAnomaly.VictimsList.buffer[0].VictimObject;
		if (target == null)
			return;
		Vector3 to = target.transform.position - CachedTransform.position;
		to.y = 0f;
		float step = Speed * Time.deltaTime;
		CachedTransform.position += to.sqrMagnitude <= step * step ? to : to.normalized * step;
	}
}
