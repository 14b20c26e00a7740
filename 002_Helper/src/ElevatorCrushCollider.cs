/*
 * Kills a player entering this trigger by dealing the local player's maximum HP plus one, and
 * plays a squish sound; fxPlayed allows this once per instance.
 */
using UnityEngine;

public class ElevatorCrushCollider : CachedMonoBehaviour {
	public AudioClip squishSnd;
	
	private bool fxPlayed = false;
	
	void OnTriggerEnter(Collider col) {
		if (col.gameObject.tag == "Player") {
			FPSPlayer player = col.GetComponent<FPSPlayer>();
			if (player && !fxPlayed) {
				player.ApplyDamage(CachedTransform, GameClient.player.PlayerData.MaxHP + 1.0f, Debuffs.DamageType.NOTYPE, DeathReason.ELEVATOR, false);
				AudioSource.PlayClipAtPoint(squishSnd, player.transform.position, 0.75f);
				fxPlayed = true;
			}
		}	
	}
	
	/// <summary>
	/// When reset in the editor, adds a trigger box if none exists.
	/// </summary>
	void Reset() {
		if (collider == null) { // Does the box collider also act as the trigger?
			gameObject.AddComponent<BoxCollider>();
			collider.isTrigger = true;
		}
	}
}
