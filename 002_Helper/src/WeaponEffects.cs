using UnityEngine;

/// <summary>
/// Shot effects: an impact effect and a bullet mark where a shot hits, and a tracer from the
/// muzzle. Each is an instance of its prefab, removed after its lifetime; no prefab, no effect.
/// </summary>
public class WeaponEffects : MonoBehaviour
{
	public GameObject ImpactEffectPrefab;
	public GameObject BulletMarkPrefab;
	public GameObject TracerPrefab;
	public float EffectLifetime = 2f;
	public float BulletMarkLifetime = 10f;
	/// <summary>
	/// Tracers spread less while the player holds the breath.
	/// </summary>
	public float TracerSpread = 0.02f;

	private void spawn(GameObject prefab, Vector3 position, Quaternion rotation, float lifetime)
	{
		if (prefab == null)
			return;
		GameObject effect = (GameObject)Instantiate(prefab, position, rotation);
		Destroy(effect, lifetime);
	}

	public void ImpactEffects(RaycastHit hit)
	{
		spawn(ImpactEffectPrefab, hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal), EffectLifetime);
	}

	public void BulletMarks(RaycastHit hit)
	{
		// Lifted slightly off the surface so the mark is not hidden inside it.
		spawn(BulletMarkPrefab, hit.point + hit.normal * 0.01f, Quaternion.FromToRotation(Vector3.forward, -hit.normal), BulletMarkLifetime);
	}

	public void BulletTracers(Vector3 direction, Transform muzzle, bool bSteady)
	{
		if (muzzle == null)
			return;
		Vector3 spread = bSteady ? Vector3.zero : Random.insideUnitSphere * TracerSpread;
		spawn(TracerPrefab, muzzle.position, Quaternion.LookRotation((direction + spread).normalized), EffectLifetime);
	}
}
