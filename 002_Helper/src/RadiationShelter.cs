using UnityEngine;

/// <summary>
/// A shelter: while the player is inside one, morale does not fall.
/// </summary>
public class RadiationShelter : MonoBehaviour
{
	private static int enteredCount;
	private bool bInside;

	public static bool IsPlayerInsideShelter()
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
