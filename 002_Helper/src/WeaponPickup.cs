using UnityEngine;

/// <summary>
/// A weapon lying in the world; its reticle is shown when the player aims at it, and with
/// removeOnUse it disappears once taken.
/// </summary>
public class WeaponPickup : PickupObject
{
	public Texture2D weaponPickupReticle;
	public bool removeOnUse = true;
}
