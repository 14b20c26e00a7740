using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tile of a streamed map's grid: the objects whose bounds overlap it.
/// </summary>
[Serializable]
public class GridData
{
	public List<GameObject> ObjectsList = new List<GameObject>();
}
