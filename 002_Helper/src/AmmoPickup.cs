using UnityEngine;

/// <summary>
/// Ammunition lying in the world, with the reticle shown when the player aims at it.
/// </summary>
public class AmmoPickup : PickupObject
{
	public Texture2D ammoPickupReticle;
}
