using System.Collections.Generic;
using Anomalies;
using UnityEngine;

/// <summary>
/// Places a random anomaly at a random point of its zone (ZoneCenter ± ZoneExtents, on the
/// ground height it was given). ReAwake moves it to a new point and puts it at the end of the
/// anomalies list, which is what RandomAnomaly.ReGenerateAnomalies expects.
/// </summary>
public class RandomAnomalyGenerator : CachedMonoBehaviour
{
	public Vector3 ZoneCenter;
	public Vector3 ZoneExtents = new Vector3(10f, 0f, 10f);
	/// <summary>
	/// The artifacts that sense the anomaly, given to it when the level starts.
	/// </summary>
	public List<int> ArtifactReactionIDs = new List<int>();

	void Start()
	{
		CachedGameObject.GetComponent<RandomAnomaly>().ArtifactReactionIDs.AddRange(ArtifactReactionIDs);
	}

	public void ReAwake()
	{
		Vector3 position = ZoneCenter + new Vector3(
			Random.Range(-ZoneExtents.x, ZoneExtents.x),
			Random.Range(-ZoneExtents.y, ZoneExtents.y),
			Random.Range(-ZoneExtents.z, ZoneExtents.z));
		CachedTransform.position = position;

		RandomAnomaly anomaly = CachedGameObject.GetComponent<RandomAnomaly>();
		if (anomaly != null)
		{
			RandomAnomaly.AnomaliesList.Remove(anomaly);
			RandomAnomaly.AnomaliesList.Add(anomaly);
			anomaly.SomeoneKilled = false;
		}
	}
}
