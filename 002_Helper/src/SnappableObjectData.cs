using UnityEngine;

/// <summary>
/// Something a hand-placed piece can snap to: its transform and its group of snapping points.
/// </summary>
public class SnappableObjectData
{
	public Transform Trans;
	public Transform Links;

	public SnappableObjectData(Transform trans, Transform links)
	{
		Trans = trans;
		Links = links;
	}
}
