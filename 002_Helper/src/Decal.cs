using UnityEngine;

/// <summary>
/// A decal projected onto the objects inside its box (the transform's position and scale).
/// affectedLayers, affectOtherDecals and affectInactiveRenderers choose which objects it covers;
/// the projection itself is drawn by the engine.
/// </summary>
public class Decal : MonoBehaviour
{
	public DecalMode decalMode = DecalMode.Static;
	public LayerMask affectedLayers = -1;
	public bool affectOtherDecals;
	public bool affectInactiveRenderers;

	[System.NonSerialized]
	public GameObject[] affectedObjects;
	[System.NonSerialized]
	public Bounds bounds;

	/// <summary>
	/// The box the decal covers: centred on the decal, sized by its scale.
	/// </summary>
	public void CalculateBounds()
	{
		Vector3 scale = transform.lossyScale;
		bounds = new Bounds(transform.position, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
	}
}
