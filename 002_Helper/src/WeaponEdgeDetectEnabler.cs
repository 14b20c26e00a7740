/*
 * Declares a MonoBehaviour with no members, so by itself it adds no behaviour.
 */
using UnityEngine;

public class WeaponEdgeDetectEnabler : MonoBehaviour
{    
}
