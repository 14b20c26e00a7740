using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The parts of a weapon model that the weapon code drives: mesh and renderer, muzzle flash and
/// light, attachment models, hooks for the laser and the arrow, and the fishing rod.
/// </summary>
public class WeaponData : CachedMonoBehaviour
{
	public GameObject WeaponMesh;
	public Renderer WeaponMeshRenderer;
	public GameObject MuzzleFlash;
	public Light MuzzleLightSource;
	public GameObject Silencer;
	public GameObject ColliminatingScope;
	public GameObject LaserScope;
	public Transform LaserScopeHook;
	public Transform ArrowHook;
	public FishingRod FishingRod;
	/// <summary>
	/// Seconds from the start of a bow shot until the arrow leaves the string.
	/// </summary>
	public float ArrowReleaseDelay = 0.2f;

	/// <summary>
	/// Starts a bow shot; onArrowReleased runs when the arrow leaves the string.
	/// </summary>
	public void StartArrow(Action onArrowReleased)
	{
		StartCoroutine(releaseArrow(onArrowReleased));
	}

	private IEnumerator releaseArrow(Action onArrowReleased)
	{
		if (ArrowReleaseDelay > 0f)
			yield return new WaitForSeconds(ArrowReleaseDelay);
		if (onArrowReleased != null)
			onArrowReleased();
	}
}
