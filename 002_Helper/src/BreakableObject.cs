/*
 * Subtracts damage from hitPoints. The first time they reach zero or below, it emits the particle
 * burst, plays its audio, hides the mesh and box collider and sets broken. Update then destroys
 * the object once no particles remain.
 */
using UnityEngine;

public class BreakableObject : MonoBehaviour {
	private ParticleEmitter breakParticles = null;
	private bool broken = false;
	private Transform myTransform = null;
	
	// hitPoints
	public float hitPoints = 150;
	
	void Start () {
		myTransform = transform;
		breakParticles = myTransform.GetComponent<ParticleEmitter>();
	}
	
	void Update () {
		if (broken) { 
			if ( breakParticles != null && breakParticles.particleCount == 0.0f) {
				Destroy (myTransform.gameObject);
			}
		}	
	}
	
	public void ApplyDamage(float damage) {
		hitPoints -= damage;
		
		if (hitPoints <= 0.0f && !broken) { 
			if (breakParticles != null) { 
				breakParticles.Emit();
			}

			if (audio != null) { 
				audio.pitch =  Random.Range (0.95f * Time.timeScale, 1.0f* Time.timeScale);
				audio.Play();
			}

			myTransform.GetComponent<MeshRenderer>().enabled = false;
			myTransform.GetComponent<BoxCollider>().enabled = false;
			
			broken = true;
		}
	}
}
