using UnityEngine;

/// <summary>
/// The pages of a story intro and how long its sounds fade out at the end.
/// </summary>
public class UIStoryIntroData : MonoBehaviour
{
	public UIStoryIntroPage[] Pages = new UIStoryIntroPage[0];

	public float SoundsFadeDuration = 2.0f;
}
