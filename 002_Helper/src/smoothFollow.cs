using System;
using UnityEngine;

public class smoothFollow : MonoBehaviour
{
 
	// The target we are following
	public Transform target;
	// The distance in the x-z plane to the target
	public float distance = 10.0f;
	// the height we want the camera to be above the target
	public float height = 5.0f;
	/// <summary>
	/// The lerp factor is damping times frame time, so at 2.0 and 60 fps about 3% of the remaining
	/// height gap closes each frame.
	/// </summary>
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
 
	// Update is called once per frame
	[AddComponentMenu("Camera-Control/Smooth Follow")]
	void LateUpdate () {
		// Early out if we don't have a target
		if (!target)
			return;
	 
		// Calculate the current rotation angles
		float wantedRotationAngle = target.eulerAngles.y;
		float wantedHeight = target.position.y + height;
	 
		// Start from the camera's own current values so each frame eases on from where it is.
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
	 
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
	 
		// Damp the height
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
	 
		// Convert the angle into a rotation, by which we then reposition the camera
		Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
	 
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = target.position;
		// Subtracting the rotated forward vector puts the camera behind the target on the damped
		// heading, not the target's instant one.
		transform.position -= currentRotation * Vector3.forward * distance;
	 
		// Set the height of the camera
		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
	 
		// Always look at the target
		transform.LookAt (target);
	}
}
