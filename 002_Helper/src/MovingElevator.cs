/*
 * A coroutine moves the object vertically forever, turning down above its start height and up
 * below pointB.
 */
using UnityEngine;
using System.Collections;

public class MovingElevator : MonoBehaviour {
	
	public Transform pointB;
	private Vector3 pointA;
	
	public float speed = 1.0f;
	
	private float direction = 1.0f;
	
	private IEnumerator Start()
	{
		pointA = transform.position;
		
		while(true)
		{
			if(transform.position.y > pointA.y) {
				direction = -1.0f;
			} else if(transform.position.y < pointB.position.y) {
				direction = 1.0f;
			}
			// Movement is scaled to 60 fps, so speed 1 moves 60 units per second.
			float delta = Time.deltaTime * 60;
			
			transform.Translate(0, direction * speed * delta, 0, Space.World);
			
			yield return 0;
		}
	}
}
