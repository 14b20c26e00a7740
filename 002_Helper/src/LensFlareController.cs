/*
 * Holds an inspector-set brightness limit and change duration, with no behavior.
 */
using UnityEngine;

public class LensFlareController : MonoBehaviour
{
	public float MaxBrightness = 1f;
	public float BrightnessChangeDuration = 10f;
}
