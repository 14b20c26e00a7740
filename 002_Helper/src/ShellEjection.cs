using UnityEngine;

/// <summary>
/// An ejected cartridge case: it follows the gun's ejection point (lerpShell) for a moment, then
/// falls on its own and is removed after LifeTime seconds.
/// </summary>
public class ShellEjection : MonoBehaviour
{
	public GameObject playerObj;
	public GameObject gunObj;
	public Transform lerpShell;
	public float FollowTime = 0.1f;
	public float LifeTime = 3f;

	private float startTime;

	void Start()
	{
		startTime = Time.time;
	}

	void Update()
	{
		float age = Time.time - startTime;
		if (age >= LifeTime)
		{
			if (lerpShell != null)
				Destroy(lerpShell.gameObject);
			Destroy(gameObject);
			return;
		}
		if (age < FollowTime && lerpShell != null)
			transform.position = Vector3.Lerp(transform.position, lerpShell.position, age / FollowTime);
	}
}
