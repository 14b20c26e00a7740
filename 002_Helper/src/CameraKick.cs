using UnityEngine;

/// <summary>
/// The camera rig that follows the player's head with a little lag (and the kick of landing and
/// weapons); TeleportToPosition snaps it to the player so a teleport shows no sweep.
/// </summary>
public class CameraKick : MonoBehaviour
{
	public GameObject playerObj;
	public float headHeight = 1.6f;
	public float followSpeed = 20f;

	public void TeleportToPosition(Vector3 pos)
	{
		transform.position = pos + Vector3.up * headHeight;
	}

	void LateUpdate()
	{
		if (playerObj == null)
			return;
		Vector3 target = playerObj.transform.position + Vector3.up * headHeight;
		transform.position = Vector3.Lerp(transform.position, target, Mathf.Clamp01(followSpeed * Time.deltaTime));
	}
}
