using UnityEngine;

/// <summary>
/// A screen-wide shadow shown while an asynchronous operation (a server request, an ad request)
/// runs, so nothing under it can be touched. Requests are counted: the shadow goes away with the
/// last Remove.
/// </summary>
public class AsyncOperationShadow : MonoBehaviour
{
	private static AsyncOperationShadow instance;

	private int requestsCount;

	/// <summary>
	/// Shows the shadow. bDarkened asks for a dimmed screen rather than a clear touch catcher; nothing
	/// is drawn here, so both only block.
	/// </summary>
	public static void AddToScene(bool bDarkened)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("AsyncOperationShadow");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<AsyncOperationShadow>();
		}
		instance.requestsCount++;
	}

	public static void Remove()
	{
		if (instance == null)
		{
			return;
		}
		instance.requestsCount--;
		if (instance.requestsCount <= 0)
		{
			Destroy(instance.gameObject);
			instance = null;
		}
	}
}
