using UnityEngine;

/// <summary>
/// A trigger box that counts, per kind T, how many of its boxes the player stands in now.
/// </summary>
public abstract class PlayerZoneTrigger<T> : MonoBehaviour where T : PlayerZoneTrigger<T>
{
	private static int enteredCount;
	private bool bInside;

	protected static bool IsAnyEntered
	{
		get { return enteredCount > 0; }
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
