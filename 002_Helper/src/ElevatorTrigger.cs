/*
 * Moves the elevator between its start position and pointB when the player enters its trigger.
 * After Delay seconds, Update eases the height along MovementCurve over MovementDuration, looping
 * the audio during travel. Zero in the two time fields means no pending start and no movement.
 */
using UnityEngine;

public class ElevatorTrigger : CachedMonoBehaviour {
	public float Delay = 1.0f;
	public float MovementDuration = 5.0f;
	public AnimationCurve MovementCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
	public Transform pointB;
		
	float direction = 1;
	float yEnd = 1.0f;
	Vector3 pointA;
	AudioSource source;
	
	float yStart = 0;
	
	float elevatorDelayEndTime = 0;
	float elevatorMovementStartTime = 0;
	
	void Awake() {
		pointA = CachedTransform.position;
		source = audio;
		if (source != null) {
			source.loop = true;
		}
	}
	
	void Update() {
		if (elevatorDelayEndTime > 0 && Time.time >= elevatorDelayEndTime) {
			elevatorDelayEndTime = 0;
			elevatorMovementStartTime = Time.time;
			if (source != null) {
				source.Play();
			}
		}
		
		if (elevatorMovementStartTime != 0) {
			float t = MovementCurve.Evaluate((Time.time - elevatorMovementStartTime) / MovementDuration);
			Vector3 pos = CachedTransform.position;
			pos.y = yStart + (yEnd - yStart) * t;
			CachedTransform.position = pos;
			if (t >= 1) {
				elevatorMovementStartTime = 0;
				if (source != null) {
					source.Stop();
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider col) {
		// The trigger is accepted only while idle. Direction flips on each trip, so the first trip
		// runs from the start position to pointB and the next one runs back.
		if (col.gameObject.layer == (int)CollisionLayer.Player && elevatorDelayEndTime == 0 && elevatorMovementStartTime == 0) {
			direction = direction == 1.0f ? -1.0f : 1.0f;
			yStart = direction == -1.0f ? pointA.y : pointB.position.y;
			yEnd = direction == -1.0f ? pointB.position.y : pointA.y;
			elevatorDelayEndTime = Time.time + Delay;
		}
	}
	
	void OnTriggerExit(Collider col) {
		if (col.gameObject.layer == (int)CollisionLayer.Player) {
			if (elevatorMovementStartTime != 0) {
				bool playerBelowElevator = CachedTransform.position.y < FPSPlayer.Instance.CachedTransform.position.y - FPSPlayer.Instance.Collision.height * 0.5f;
				float direction2 = (direction == 1.0f ? -1.0f : 1.0f);
				// Reverses mid-travel only when the reversed direction toward pointA agrees with
				// playerBelowElevator. The new run keeps the full span between the two points.
				if ((direction2 == 1.0f) == playerBelowElevator) {
					direction = direction2;
					yStart = direction == -1.0f ? pointA.y : pointB.position.y;
					yEnd = direction == -1.0f ? pointB.position.y : pointA.y;
					float timePassed = (Time.time - elevatorMovementStartTime);
					// Shifting the start time mirrors the elapsed time. With MovementDuration 5
					// and 2 seconds passed, the curve resumes at 3 of 5, which keeps the height
					// continuous for a symmetric curve like the default.
					elevatorMovementStartTime = Time.time - (MovementDuration - timePassed);
				}
			} else if (elevatorDelayEndTime > 0) {
				// Leaving before the delay ends cancels the pending start.
				elevatorDelayEndTime = 0;
			}
		}
	}
}
