/*
 * Sets the child audio source's volume linearly between the bounds; for example, factor 0.5 with
 * defaults gives 0.1 + 0.9 × 0.5 = 0.55.
 */
using UnityEngine;

public class RainController : MonoBehaviour
{
	public ParticleSystem[] RainParticleSystems;
	public ParticleSystem FogParticleSystem;
	AudioSource audioSource;
	public float MinRainSoundVolume = 0.1f;
	public float MaxRainSoundVolume = 1f;
	public int MaxParticlesLimit = 1000;

	void Awake ()
	{
		audioSource = GetComponentInChildren<AudioSource> ();
	}

	public void SetRainSoundVolumeFactor (float factor)
	{
		if (audioSource != null)
			audioSource.volume = MinRainSoundVolume + (MaxRainSoundVolume - MinRainSoundVolume) * factor;
	}
}
