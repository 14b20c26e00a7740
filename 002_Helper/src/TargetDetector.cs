/*
 * Collects players and AI views inside the trigger as victims and keeps CurrentTarget on the
 * nearest one, setting TargetIsNew whenever it changes; nothing here clears that flag. Each
 * removal path that drops the current target calls Update at once, so a replacement is picked in
 * the same call.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetDetector : CachedMonoBehaviour
{
	[HideInInspector]
	public bool TargetIsNew;
	[HideInInspector]
	public Transform CurrentTarget;
	[HideInInspector]
	public List<int> NotAffectedMobs;
	
	private BetterList<Transform> victims = new BetterList<Transform>();
	
	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.tag == "ScrewNut")
		{
			return;
		}
		
		int colLayer = col.gameObject.layer;
		bool isPlayer = colLayer == (int)CollisionLayer.Player;
		
		// The local player is ignored while in observer mode or insane.
		if (isPlayer && col.transform == FPSPlayer.Instance.CachedTransform && (FPSPlayer.IsObserverMode || FPSPlayer.Instance.IsInsane))
		{
			isPlayer = false;
		}
		
		if (isPlayer || colLayer == (int)CollisionLayer.AIPlayerView)
		{
			if (colLayer == (int)CollisionLayer.AIPlayerView)
			{
				CharacterDamage cd = col.gameObject.GetComponent<CharacterDamage>();
				// AI without CharacterDamage, or whose ID is listed in NotAffectedMobs, is never
				// tracked.
				if (cd == null || (NotAffectedMobs != null && NotAffectedMobs.Contains(cd.ID)))
				{
					return;
				}
			}
			victims.Add(col.transform);
		}
	}
	
	private void OnTriggerExit(Collider col)
	{
		int colLayer = col.gameObject.layer;
		bool isPlayer = colLayer == (int)CollisionLayer.Player;
		if (isPlayer || colLayer == (int)CollisionLayer.AIPlayerView)
		{
			if (colLayer == (int)CollisionLayer.AIPlayerView)
			{
				CharacterDamage cd = col.gameObject.GetComponent<CharacterDamage>();
				if (cd == null || (NotAffectedMobs != null && NotAffectedMobs.Contains(cd.ID)))
				{
					return;
				}
			}
		
			// Only the first matching entry is removed; objects that were never added, such as
			// ScrewNut colliders, find no match.
			for(int i = 0; i < victims.size; ++i)
			{
				Transform victim = victims.buffer[i];
				if (victim == col.transform)
				{
					victims.RemoveAt(i);
					if (victim == CurrentTarget)
					{
						CurrentTarget = null;
						Update();
					}
					break;
				}
			}
		}
	}
	
	public void Update()
	{
		if(victims.size == 0)
		{
			CurrentTarget = null;
			return;
		}
		if (CurrentTarget == null)
		{
			// Destroyed transforms compare equal to null in Unity, so leading dead entries are
			// discarded before the first one is picked as the target.
			while (victims.size > 0 && victims.buffer[0] == null)
			{
				victims.RemoveAt(0);
			}
			if (victims.size == 0)
			{
				CurrentTarget = null;
				return;
			}
			CurrentTarget = victims.buffer[0];
			TargetIsNew = true;
		}
		if (FPSPlayer.IsObserverMode || FPSPlayer.Instance.IsInsane)
		{
			if (CurrentTarget == FPSPlayer.Instance.CachedTransform)
			{
				// Drops the local player as target if it became an observer or insane after being
				// added.
				TargetKilled();
			}
		}
		if(CurrentTarget == null)
		{
			return;
		}
		// Compares squared distances to avoid square roots; the nearest victim wins, and ties keep
		// the current target.
		float minmag = (CurrentTarget.position - CachedTransform.position).sqrMagnitude;
		for(int i = 0; i < victims.size; ++i)
		{
			Transform victim = victims[i];
			if(victim != null)
			{
				float mag = (victim.position - CachedTransform.position).sqrMagnitude;
				if(mag < minmag)
				{
					minmag = mag;
					CurrentTarget = victim;
					TargetIsNew = true;
				}
			}
		}
	}
	
	public void TargetKilled()
	{
		for(int i = 0; i < victims.size; ++i)
		{
			Transform victim = victims.buffer[i];
			if(victim == CurrentTarget)
			{
				victims.RemoveAt(i);
				CurrentTarget = null;
				Update();
				break;
			}
		}
	}
	
	public void MonsterKilled(Transform killed)
	{
		for (int i = 0; i < victims.size; ++i)
		{
			Transform victim = victims.buffer[i];
			if(victim == killed)
			{
				victims.RemoveAt(i);
				if(killed == CurrentTarget)
				{
					CurrentTarget = null;
					Update();
				}
				break;
			}
		}
	}
}
