using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A world object (mob, pickup, prop) that the player's view distance switches on and off: the
/// player activates the ones in range and deactivates the others. A mob that is fighting is
/// never switched off; LOD objects swap to their far version instead of disappearing.
/// </summary>
public class RespawnableObject : CachedMonoBehaviour
{
	public enum Types
	{
		MOB = 0,
		ITEM = 1,
		OBJECT = 2
	}

	public static HashSet<RespawnableObject> ActiveObjectsSet = new HashSet<RespawnableObject>();

	public Types ObjectType = Types.OBJECT;
	/// <summary>Shown instead of the object when it is out of range; none means it just goes.</summary>
	public GameObject FarLOD;
	public bool IsInvisible;

	[System.NonSerialized]
	public GameObject gameObjectRef;
	[System.NonSerialized]
	public Transform transformRef;

	private bool bRegistered;

	void Awake()
	{
		gameObjectRef = CachedGameObject;
		transformRef = CachedTransform;
		ActiveObjectsSet.Add(this);
		bRegistered = true;
	}

	void OnDestroy()
	{
		if (bRegistered)
			ActiveObjectsSet.Remove(this);
	}

	public Types GetObjectType()
	{
		return ObjectType;
	}

	public bool IsInvisibleMob()
	{
		return ObjectType == Types.MOB && IsInvisible;
	}

	/// <summary>
	/// A mob that is angry or fighting keeps running even out of sight.
	/// </summary>
	public bool CanBeDeactivated()
	{
		if (ObjectType != Types.MOB)
			return true;
		BetterAI betterAI = CachedGameObject.GetComponent<BetterAI>();
		if (betterAI != null && betterAI.Agression > 0.0001f)
			return false;
		AI ai = CachedGameObject.GetComponent<AI>();
		return ai == null || ai.agression <= 0.0001f;
	}

	/// <summary>
	/// With a far version, shows the object in range and the far version out of it; returns
	/// true when it handled the change itself.
	/// </summary>
	public bool SwapLOD(bool bIsWithinRange)
	{
		if (FarLOD == null)
			return false;
		if (CachedGameObject.activeSelf != bIsWithinRange)
			CachedGameObject.SetActive(bIsWithinRange);
		if (FarLOD.activeSelf == bIsWithinRange)
			FarLOD.SetActive(!bIsWithinRange);
		return true;
	}

	/// <summary>
	/// Called before the object is switched; sounds stop when it goes away.
	/// </summary>
	public void OnBeforeStateChange(bool bActivate)
	{
		if (bActivate)
			return;
		AudioSource[] sources = CachedGameObject.GetComponentsInChildren<AudioSource>();
		for (int i = 0; i < sources.Length; i++)
			sources[i].Stop();
	}

	public void GetAudioSources(ref BetterList<AudioSource> audioSourcesList)
	{
		audioSourcesList.Clear();
		AudioSource[] sources = CachedGameObject.GetComponentsInChildren<AudioSource>();
		for (int i = 0; i < sources.Length; i++)
			audioSourcesList.Add(sources[i]);
	}
}
