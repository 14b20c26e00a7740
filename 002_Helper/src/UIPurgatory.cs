/// <summary>
/// The purgatory screen (between a death and the revival in story mode); Instance is the one shown.
/// </summary>
public class UIPurgatory : UnityEngine.MonoBehaviour
{
	public static UIPurgatory Instance;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
