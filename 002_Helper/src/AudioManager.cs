/*
 * Keeps background music playing from Clips on the attached AudioSource, and stops it while the
 * player's settings disable music. Whenever the source is idle, Update calls PlayMusicTrack, which
 * picks a random clip and plays it at half volume.
 */
using System;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public AudioClip[] Clips;
	
	private AudioSource musicSource;
	
	void Awake()
	{
		musicSource = GetComponent<AudioSource>();
	}
	
	void OnDestroy()
	{
		if (musicSource != null && musicSource.isPlaying)
			musicSource.Stop();
	}
	
	void Update()
	{
		if (GameClient.HasPlayer && GlobalPlayerData.S.Settings.DisableMusicPlayback)
		{
			if (musicSource.isPlaying)
				musicSource.Stop();
			return;
		}
		
		if (!musicSource.isPlaying)
			PlayMusicTrack();
	}
	
	public void PlayMusicTrack()
	{
		AudioClip clip = null;
		if (Clips != null && Clips.Length > 0)
		{
			int trackIndex = UnityEngine.Random.Range(0, Clips.Length - 1);
			clip = Clips[trackIndex];
			
			// If the random pick is the clip that just finished, the next index is used instead,
			// or the previous one at the end of the array, so a track is not repeated back to
			// back.
			if (Clips.Length > 1 && musicSource.clip == clip && !musicSource.isPlaying)
			{
				trackIndex = trackIndex + 1 < Clips.Length ? trackIndex + 1 : trackIndex - 1;
				clip = Clips[trackIndex];
			}
		}

		if (clip != null)
		{
			if (clip != musicSource.clip || !musicSource.isPlaying)
			{
				musicSource.clip = clip;
				musicSource.volume = 0.5f;
				musicSource.Play();
			}
		}
	}
}
