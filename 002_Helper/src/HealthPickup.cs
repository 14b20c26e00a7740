using UnityEngine;

/// <summary>
/// A health pack lying in the world, with the reticle shown when the player aims at it.
/// </summary>
public class HealthPickup : PickupObject
{
	public Texture2D healthPickupReticle;
}
