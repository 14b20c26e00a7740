using UnityEngine;

/// <summary>
/// Apples on a tree: enough damage knocks one apple down (a pickup of ApplePrefab) at the
/// tree, up to ApplesCount.
/// </summary>
public class AppleFall : MonoBehaviour
{
	public GameObject ApplePrefab;
	public int ApplesCount = 3;
	public float DamagePerApple = 20f;

	private float accumulatedDamage;

	public void ApplyDamage(float damage)
	{
		if (ApplesCount <= 0)
			return;
		accumulatedDamage += damage;
		while (accumulatedDamage >= DamagePerApple && ApplesCount > 0)
		{
			accumulatedDamage -= DamagePerApple;
			ApplesCount--;
			if (ApplePrefab != null)
			{
				GameObject apple = (GameObject)Instantiate(ApplePrefab, transform.position + Vector3.up, Quaternion.identity);
				if (G.S != null)
					apple.transform.parent = G.S.GetObjectParent(apple);
			}
		}
	}
}
