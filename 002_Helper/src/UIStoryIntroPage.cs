using System;
using UnityEngine;

/// <summary>
/// A page of a story intro: a slide show of textures, each shown for SlideDuration seconds of real
/// time, with a music layer and an ambient layer. Skip moves to the next slide at once.
/// </summary>
public class UIStoryIntroPage : MonoBehaviour
{
	public UITexture[] Slides = new UITexture[0];
	public float SlideDuration = 4.0f;
	public AudioSource MusicSource;
	public AudioSource AmbientSource;

	private Action onFinished;
	private Action<float> onLastSlideShow;
	private int currentSlide = -1;
	private float slideEndTime;
	private bool bPlaying;
	private AudioSource fadingSource;
	private float fadeStartVolume;
	private float fadeStartTime;
	private float fadeDuration;

	public void Hide()
	{
		bPlaying = false;
		for (int i = 0; i < Slides.Length; i++)
		{
			Slides[i].Visible = false;
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Plays the slides; onLastSlideShow, when given, gets the real time the show will end at when its
	/// last slide comes up, and onFinished is called when the show is over.
	/// </summary>
	public void StartSlideShow(Action onFinished, Action<float> onLastSlideShow)
	{
		this.onFinished = onFinished;
		this.onLastSlideShow = onLastSlideShow;
		gameObject.SetActive(true);
		bPlaying = true;
		currentSlide = -1;
		if (MusicSource != null)
			MusicSource.Play();
		if (AmbientSource != null)
			AmbientSource.Play();
		nextSlide();
	}

	public void Skip()
	{
		if (bPlaying)
		{
			nextSlide();
		}
	}

	/// <summary>
	/// Fades the music layer (bMainLayer) or the ambient layer out over duration seconds.
	/// </summary>
	public void StartAudioFade(bool bMainLayer, float duration)
	{
		fadingSource = bMainLayer ? MusicSource : AmbientSource;
		if (fadingSource == null)
			return;
		fadeStartVolume = fadingSource.volume;
		fadeStartTime = Time.realtimeSinceStartup;
		fadeDuration = duration;
	}

	private void Update()
	{
		if (bPlaying && Time.realtimeSinceStartup >= slideEndTime)
		{
			nextSlide();
		}
		if (fadingSource != null)
		{
			float progress = fadeDuration > 0.0f ? (Time.realtimeSinceStartup - fadeStartTime) / fadeDuration : 1.0f;
			fadingSource.volume = fadeStartVolume * (1.0f - Mathf.Clamp01(progress));
			if (progress >= 1.0f)
			{
				fadingSource.Stop();
				fadingSource = null;
			}
		}
	}

	private void nextSlide()
	{
		if (currentSlide >= 0 && currentSlide < Slides.Length)
		{
			Slides[currentSlide].Visible = false;
		}
		currentSlide++;
		if (currentSlide >= Slides.Length)
		{
			bPlaying = false;
			if (onFinished != null)
			{
				onFinished();
			}
			return;
		}
		Slides[currentSlide].Visible = true;
		slideEndTime = Time.realtimeSinceStartup + SlideDuration;
		if (currentSlide == Slides.Length - 1 && onLastSlideShow != null)
		{
			onLastSlideShow(slideEndTime);
		}
	}
}
