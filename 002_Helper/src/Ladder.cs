/*
 * Keeps the player in climbing mode while inside the ladder trigger, optionally muting climbing
 * sounds, and restores normal movement on exit.
 */
using UnityEngine;

public class Ladder : MonoBehaviour {
	private GameObject playerObj = null;
	public bool playClimbingAudio = true;
	
	void Start () {
		playerObj = Camera.main.transform.GetComponent<CameraKick>().playerObj;
	}
	
	void OnTriggerStay (Collider other) {
		if(other.gameObject.tag == "Player") {
			FPSRigidBodyWalker rigidBodyController = playerObj.GetComponent<FPSRigidBodyWalker>();
			FPSPlayer player = playerObj.GetComponent<FPSPlayer>();
			GlobalPlayerData playerGlobalMp = GlobalPlayerData.S;
				
			rigidBodyController.climbing = true;

			if(!playClimbingAudio) {
				rigidBodyController.noClimbingSfx = true;
			}
			
			// With no real vertical input, holding crouch or having the HUD crouch button checked
			// stands the player up and unchecks the button.
			if (Mathf.Abs(rigidBodyController.inputY) < 0.1f)
			{
				if (Input.GetKey(playerGlobalMp.HotKeySettings.Crouch.Code) || HUD.Instance.CrouchButton.IsChecked)
				{
					rigidBodyController.crouchState = false;
					HUD.Instance.CrouchButton.IsChecked = false;				
				}
			}
		}
	}	
	
	void OnTriggerExit (Collider other2) {
		if(other2.gameObject.tag == "Player") {
			FPSRigidBodyWalker rigidBodyController = playerObj.GetComponent<FPSRigidBodyWalker>();		
			rigidBodyController.climbing = false;
			// Sets landStartTime a quarter second ahead and clears the jump flag and the sound
			// mute.
			rigidBodyController.landStartTime = Time.time + 0.25f;
			rigidBodyController.jumpBtn = false;
			rigidBodyController.noClimbingSfx = false;
		}
	}
}
