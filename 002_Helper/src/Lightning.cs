/*
 * Flashes lightning in an endless loop. After a random wait the effect object is shown. After a
 * second wait a random thunder clip plays and the light turns on for a brief flash, then both are
 * switched off. Start hides both and starts the coroutine, and OnDestroy stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lightning : MonoBehaviour {

    public GameObject LightningEffect;
    public Light LightningLightSource;
    public AudioClip[] ThunderSounds;

    public float ActivationDelayMin = 5.0f;
    public float ActivationDelayMax = 30.0f;

    public float EffectDelayMin = 1.0f;
    /// <summary>
    /// Equal min and max give a fixed one-second gap between the effect appearing and the flash.
    /// </summary>
    public float EffectDelayMax = 1.0f;

    public float DeactivationDelayMin = 0.05f;
    public float DeactivationDelayMax = 0.1f;

    private AudioSource audioSource;
    private Coroutine lightCoroutine = null;

    void Start() {

        audioSource = GetComponent<AudioSource>();

        LightningLightSource.enabled = false;
        LightningEffect.SetActive(false);

        lightCoroutine = StartCoroutine(processLight());
    }

    void OnDestroy() {

        if(lightCoroutine != null) {
            StopCoroutine(lightCoroutine);
            lightCoroutine = null;
        }
    }
	
	IEnumerator processLight() {

        while (true) {

            // Float Random.Range includes both ends, so the defaults wait between 5 and 30
            // seconds.
            yield return new WaitForSeconds(Random.Range(ActivationDelayMin, ActivationDelayMax));

            LightningEffect.SetActive(true);

            yield return new WaitForSeconds(Random.Range(EffectDelayMin, EffectDelayMax));

            audio.PlayOneShot(ThunderSounds[Random.Range(0, ThunderSounds.Length)]);

            LightningLightSource.enabled = true;

            yield return new WaitForSeconds(Random.Range(DeactivationDelayMin, DeactivationDelayMax));

            LightningLightSource.enabled = false;
            LightningEffect.SetActive(false);
        }
    }
}
