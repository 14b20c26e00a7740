/*
 * Starts rain on the player after a random delay between MinStartDelay and MaxStartDelay, and
 * stops it with a fade-out when the component is destroyed. If the player is missing or it is a
 * dark night when the delay ends, Update retries every frame until rain can start. The
 * float.MaxValue duration keeps the rain going until OnDestroy stops it.
 */
using UnityEngine;
using System;

public class RainEvent : MonoBehaviour 
{
#region Constants
#endregion

#region Shared properties
#endregion

#region Instance properties
	public float MinStartDelay;
	public float FadeInTime = 10f;
	public float FadeOutTime = 10f;
	public float MaxStartDelay = 10f;

	private float startTime;
	private bool hasStarted;
#endregion

#region Instance methods
	void Start()
	{
		startTime = Time.time + UnityEngine.Random.Range(MinStartDelay, MaxStartDelay);
		hasStarted = false;
	}
	
	void Update()
	{
		if (!hasStarted)
		{
			if (Time.time >= startTime)
			{
				if (FPSPlayer.Instance != null && !GameClient.player.PlayerData.IsDarkNight)
				{
					FPSPlayer.Instance.StartRain(float.MaxValue, FadeInTime, FadeOutTime);
					hasStarted = true;
				}
			}
		}
	}

	private void OnDestroy()
	{
		// Only rain that this component started is stopped.
		if (FPSPlayer.Instance != null && hasStarted)
		{
			FPSPlayer.Instance.StopRainWithFadeOut(FadeOutTime);
			hasStarted = false;
		}
	}
#endregion
}
