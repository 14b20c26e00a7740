/*
 * Grows the object from scale 0.01 while fading its material alpha at the same rate, and destroys
 * it once alpha drops below zero. The rate is 1/3 per second, halved when slow, so a normal ripple
 * lasts 3 s; small starts at half alpha and lasts 1.5 s.
 */
using UnityEngine;

public class RippleEffect : MonoBehaviour
{
	public bool slow;
	public bool small;

	float fade = 1.0f;
	Vector3 scaleness = Vector3.one * 0.01f;
	void Start()
	{
		if (small)
		{
			fade = 0.5f;
		}
	}
	// Update is called once per frame
	void Update()
	{
		float speed = Time.deltaTime / 3;
		float speed_multiplier = 1.0f;
		if (slow)
		{
			speed_multiplier = 0.5f;
		}

				scaleness.x += speed * speed_multiplier;
				scaleness.y += speed * speed_multiplier;
				scaleness.z += speed * speed_multiplier;
				transform.localScale = scaleness;

				fade -= speed * speed_multiplier;

				renderer.material.color = new Color(1, 1, 1, fade);

				if (fade < 0)
				{
					Object.Destroy(this.gameObject);
					
				}


	}
}
