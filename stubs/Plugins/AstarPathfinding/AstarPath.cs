// Replacement for the A* Pathfinding Project's AstarPath component.
// The library's other fragments are in the client's AstarPath.cs and Path.cs. No navigation graphs are built here,
// so the nearest point is the point itself.
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	// The active pathfinder of the scene (null when there is none).
	public static AstarPath active;

	private void Awake()
	{
		active = this;
	}

	private void OnDestroy()
	{
		if (active == this)
			active = null;
	}

	public NNInfo GetNearest(Vector3 position)
	{
		return GetNearest(position, NNConstraint.None);
	}

	// The nearest node meeting the constraint; no graph is ever scanned here, so there is none and the position stays.
	public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
	{
		return new NNInfo(null, position);
	}
}
