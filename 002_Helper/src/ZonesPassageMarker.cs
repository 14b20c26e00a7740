using System.Collections.Generic;

/// <summary>
/// The passage between two zones of the map, numbered by ZoneIndex; indicators that point to
/// something in another zone point at the passage instead.
/// </summary>
public class ZonesPassageMarker : CachedMonoBehaviour
{
	private static Dictionary<int, ZonesPassageMarker> markers = new Dictionary<int, ZonesPassageMarker>();

	public int ZoneIndex;

	public static ZonesPassageMarker GetMarkerByIndex(int index)
	{
		ZonesPassageMarker marker;
		return markers.TryGetValue(index, out marker) ? marker : null;
	}

	void OnEnable()
	{
		markers[ZoneIndex] = this;
	}

	void OnDisable()
	{
		ZonesPassageMarker marker;
		if (markers.TryGetValue(ZoneIndex, out marker) && marker == this)
			markers.Remove(ZoneIndex);
	}
}
