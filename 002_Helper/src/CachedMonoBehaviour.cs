using UnityEngine;

/// <summary>
/// MonoBehaviour that keeps its own transform and game object, so hot code does not look them up each frame.
/// </summary>
public class CachedMonoBehaviour : MonoBehaviour
{
	private Transform cachedTransform;
	private GameObject cachedGameObject;

	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

	public GameObject CachedGameObject
	{
		get
		{
			if (cachedGameObject == null)
			{
				cachedGameObject = gameObject;
			}
			return cachedGameObject;
		}
	}
}
