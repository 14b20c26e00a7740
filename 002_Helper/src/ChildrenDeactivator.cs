/*
 * Shows or hides every direct child by the player's horizontal distance, toggling them only when
 * the in-range state flips; Start caches the transforms that Update reads.
 */
using UnityEngine;

public class ChildrenDeactivator : MonoBehaviour
{
	public float MaxPlayerDistance;
	private bool bVisible = true;
	private Transform playerTransform;
	private Transform cachedTransform;
	
	void Start ()
	{	
		playerTransform = FPSPlayer.Instance.CachedTransform;
		cachedTransform = transform;
	}
	
	void Update ()
	{
		if (MaxPlayerDistance > 0 && playerTransform != null)
		{
			Vector3 playerPos = playerTransform.position;
			// Matching heights makes only horizontal distance count.
			playerPos.y = cachedTransform.position.y;
			float dist = (cachedTransform.position - playerPos).sqrMagnitude;
			// Squared distances avoid a square root.
			bool bNewVisible = dist <= (MaxPlayerDistance * MaxPlayerDistance);
			// Toggling only on a change avoids setting children active every frame.
			if (bVisible != bNewVisible)
			{
				for (int i = 0; i < cachedTransform.childCount; ++i)
				{
					cachedTransform.GetChild(i).gameObject.SetActive(bNewVisible);
				}
				bVisible = bNewVisible;
			}
		}
	}
}
