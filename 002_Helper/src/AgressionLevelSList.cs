using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sounds a listener remembers. The aggression level is the sum of the points of every sound
/// still remembered; a sound is forgotten once its memory time has passed.
/// </summary>
public class AgressionLevelSList
{
	private struct RememberedSound
	{
		public float Points;
		public float ForgetTime;
	}

	private Transform owner;
	private float hearingRange;
	private float memoryModifier;
	private List<RememberedSound> sounds = new List<RememberedSound>();

	public AgressionLevelSList(Transform owner, float hearingRange, float memoryModifier)
	{
		this.owner = owner;
		this.hearingRange = hearingRange;
		this.memoryModifier = memoryModifier;
	}

	public float agressionLevel
	{
		get
		{
			float now = Time.time;
			float level = 0f;
			for (int i = sounds.Count - 1; i >= 0; i--)
			{
				if (sounds[i].ForgetTime <= now)
					sounds.RemoveAt(i);
				else
					level += sounds[i].Points;
			}
			return level;
		}
	}

	/// <summary>
	/// Remembers the sound if the owner hears it: within the sound's range scaled by hearingMod,
	/// and within the owner's own hearing range unless the sound ignores it.
	/// </summary>
	public void HearSound(HeardSoundData data, float hearingMod, bool bRespectOwnRange)
	{
		if (owner == null || data.AgressionPoints <= 0f)
			return;

		Vector3 position = owner.position;
		if (!data.IsHeardAt(position, hearingMod))
			return;
		if (bRespectOwnRange && !data.IgnoreObstacles && hearingRange > 0f &&
			(position - data.Position).sqrMagnitude > hearingRange * hearingRange)
			return;

		RememberedSound sound = new RememberedSound();
		sound.Points = data.AgressionPoints;
		sound.ForgetTime = Time.time + data.MemoryTime * (memoryModifier > 0f ? memoryModifier : 1f);
		sounds.Add(sound);
	}

	public void ForgetAllSounds()
	{
		sounds.Clear();
	}
}
