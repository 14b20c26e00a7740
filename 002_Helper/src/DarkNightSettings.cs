using UnityEngine;

/// <summary>
/// The lighting of a dark night: fog, sky and ambient curves over the day that the day cycle
/// uses instead of its own while a dark night lasts.
/// </summary>
public class DarkNightSettings : MonoBehaviour
{
	public static DarkNightSettings Instance;

	public Gradient SkyboxGradient = new Gradient();
	public Gradient FogColor = new Gradient();
	public Gradient AmbientLightColor = new Gradient();
	public AnimationCurve FogHeight = AnimationCurve.Linear(0f, 0f, 1f, 0f);
	public AnimationCurve FogFalloff = AnimationCurve.Linear(0f, 0.1f, 1f, 0.1f);
	public AnimationCurve FogDensity = AnimationCurve.Linear(0f, 5f, 1f, 5f);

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
