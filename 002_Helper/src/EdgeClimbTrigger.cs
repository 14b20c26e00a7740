using UnityEngine;

public class EdgeClimbTrigger : MonoBehaviour {
	private GameObject playerObj = null;
	
	// Collisions are very choppy on the back of the map's edgeColliders
	// So we use a trigger instead to climb.
	
	// pretend player is grounded and
	// change the inputs.
	// make us climb the ledges
	
	// add a smidge of upward force so we dont get stuck on the edge
	public float upwardPullForce = 0.3f;
	
	void Start () {
		// The player object comes from the main camera's CameraKick, so a main camera must exist
		// by Start.
		playerObj = Camera.main.transform.GetComponent<CameraKick>().playerObj;
	}
	
	void OnTriggerStay (Collider other) {
		FPSRigidBodyWalker rigidBodyController = playerObj.GetComponent<FPSRigidBodyWalker>();				
		if(other.gameObject.tag == "Player") {
			// VelocityChange ignores mass and adds 0.3 units/s upward on every physics step while
			// the player stays inside.
			playerObj.rigidbody.AddForce(new Vector3(0, upwardPullForce, 0), ForceMode.VelocityChange);
			rigidBodyController.climbing = true;
			rigidBodyController.noClimbingSfx = true;
			rigidBodyController.inputY = 1;
			rigidBodyController.grounded = true;
			rigidBodyController.jumpBtn = false;
		}
	}
	
	/// <summary>
	/// On exit the box collider is disabled, so this trigger acts once until
	/// EdgeClimbTriggerActivate enables it again.
	/// </summary>
	void OnTriggerExit (Collider other) {
		FPSRigidBodyWalker rigidBodyController = playerObj.GetComponent<FPSRigidBodyWalker>();
		if(other.gameObject.tag == "Player") {
			rigidBodyController.climbing = false;
			rigidBodyController.noClimbingSfx = false;
			// turn off this trigger to allow climbing now
			transform.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
	}
}
