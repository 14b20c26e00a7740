using UnityEngine;

/// <summary>
/// Aiming down the sights and the weapon's sway: how the zoom button works (zoomMode), whether a
/// reload is running, the weapon's offset while climbing (climbMove) and the head bob components
/// that are switched off while the player cannot move.
/// </summary>
public class Ironsights : MonoBehaviour
{
	public enum zoomType
	{
		hold = 0,
		toggle = 1,
		both = 2
	}

	public zoomType zoomMode = zoomType.both;
	public Behaviour HorizontalBob;
	public Behaviour VerticalBob;
	public float climbSpeed = 4f;

	[System.NonSerialized] public bool reloading;
	[System.NonSerialized] public float climbMove;
	[System.NonSerialized] public float currentClimbOffset;

	void Update()
	{
		currentClimbOffset = Mathf.MoveTowards(currentClimbOffset, climbMove, climbSpeed * Time.deltaTime);
	}
}
