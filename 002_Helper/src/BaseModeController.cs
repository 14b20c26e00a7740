using UnityEngine;

/// <summary>
/// Present in the base scene: while it exists the shop sells weapons rather than recipes.
/// </summary>
public class BaseModeController : MonoBehaviour
{
	public static BaseModeController Instance;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
