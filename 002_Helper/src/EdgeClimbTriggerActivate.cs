/*
 * Re-enables the assigned box collider whenever anything enters this trigger.
 */
using UnityEngine;

public class EdgeClimbTriggerActivate : MonoBehaviour {
	public BoxCollider triggerToActivate;
	
	void OnTriggerEnter (Collider other) {
		triggerToActivate.enabled = true;
	}
}
