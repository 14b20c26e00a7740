using UnityEngine;

/// <summary>
/// A bridge over water: while the player stands in any bridge's box, water and puddles are not
/// detected under the player.
/// </summary>
public class BridgeTrigger : MonoBehaviour
{
	private static int enteredCount;
	private bool bInside;

	public static bool IsAnyBridgeEntered()
	{
		return enteredCount > 0;
	}

	void OnTriggerEnter(Collider col)
	{
		if (!bInside && col.gameObject.layer == (int)CollisionLayer.Player)
		{
			bInside = true;
			enteredCount++;
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (bInside && col.gameObject.layer == (int)CollisionLayer.Player)
			leave();
	}

	void OnDisable()
	{
		if (bInside)
			leave();
	}

	private void leave()
	{
		bInside = false;
		enteredCount = Mathf.Max(0, enteredCount - 1);
	}
}
