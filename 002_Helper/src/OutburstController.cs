using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The anomaly outburst (surge) cycle of a map. It starts when the player takes a quest; then
/// every OutburstInterval seconds an outburst lasting OutburstDuration seconds happens. When one
/// ends the random anomalies move and OutburstEndCallback is called. Skipped hours move the cycle
/// on; its state is saved with the scene.
/// </summary>
public class OutburstController : MonoBehaviour
{
	private static OutburstController instance;
	private static bool bSearched;

	public float OutburstInterval = 2880f;
	public float OutburstDuration = 120f;

	[NonSerialized] public bool IsStarted;
	[NonSerialized] public bool IsInOutburst;
	[NonSerialized] public float SecondsTillOutburst;
	[NonSerialized] public float OutburstSecondsLeft;

	public Action OutburstEndCallback;

	public static OutburstController S
	{
		get
		{
			if (instance == null && !bSearched)
			{
				instance = FindObjectOfType<OutburstController>();
				bSearched = true;
			}
			return instance;
		}
	}

	public static bool isInstantiated()
	{
		return S != null;
	}

	public static void ResetSearch()
	{
		bSearched = false;
		instance = null;
	}

	void Awake()
	{
		instance = this;
		bSearched = true;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
			bSearched = false;
		}
	}

	/// <summary>Taking a quest starts the outburst cycle (once).</summary>
	public void QuestTaken()
	{
		if (IsStarted)
			return;
		IsStarted = true;
		IsInOutburst = false;
		SecondsTillOutburst = OutburstInterval;
	}

	void Update()
	{
		advance(Time.deltaTime);
	}

	public void SkipHours(byte amount)
	{
		advance(DayController.GHoursToRSeconds(amount));
	}

	private void advance(float seconds)
	{
		if (OutburstInterval <= 0f || OutburstDuration <= 0f)
			return;
		while (IsStarted && seconds > 0f)
		{
			if (!IsInOutburst)
			{
				if (seconds < SecondsTillOutburst)
				{
					SecondsTillOutburst -= seconds;
					return;
				}
				seconds -= SecondsTillOutburst;
				SecondsTillOutburst = 0f;
				IsInOutburst = true;
				OutburstSecondsLeft = OutburstDuration;
			}
			else
			{
				if (seconds < OutburstSecondsLeft)
				{
					OutburstSecondsLeft -= seconds;
					return;
				}
				seconds -= OutburstSecondsLeft;
				OutburstSecondsLeft = 0f;
				IsInOutburst = false;
				SecondsTillOutburst = OutburstInterval;
				Anomalies.RandomAnomaly.ReGenerateAnomalies();
				if (OutburstEndCallback != null)
					OutburstEndCallback();
			}
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write((byte)1);
		writer.Write(IsStarted);
		writer.Write(IsInOutburst);
		writer.Write(SecondsTillOutburst);
		writer.Write(OutburstSecondsLeft);
	}

	public void Load(BinaryReader reader)
	{
		reader.ReadByte();
		IsStarted = reader.ReadBoolean();
		IsInOutburst = reader.ReadBoolean();
		SecondsTillOutburst = reader.ReadSingle();
		OutburstSecondsLeft = reader.ReadSingle();
	}
}
