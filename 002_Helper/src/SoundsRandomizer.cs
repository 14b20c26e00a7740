using UnityEngine;

/// <summary>
/// Ambient sounds: every MinDelay..MaxDelay seconds one of Clips plays on Source, whose volume
/// follows the ambient volume setting.
/// </summary>
public class SoundsRandomizer : MonoBehaviour
{
	public static SoundsRandomizer Instance;

	public AudioSource Source;
	public AudioClip[] Clips = new AudioClip[0];
	public float MinDelay = 10f;
	public float MaxDelay = 30f;

	private float nextPlayTime;

	void OnEnable()
	{
		Instance = this;
		nextPlayTime = Time.time + Random.Range(MinDelay, MaxDelay);
	}

	void OnDisable()
	{
		if (Instance == this)
			Instance = null;
	}

	void Update()
	{
		if (Time.time < nextPlayTime || Source == null || Clips.Length == 0)
			return;
		nextPlayTime = Time.time + Random.Range(MinDelay, MaxDelay);
		Source.clip = Clips[Random.Range(0, Clips.Length)];
		Source.Play();
	}
}
