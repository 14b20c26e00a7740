using UnityEngine;

namespace Dungeons
{
	/// <summary>
	/// One room or corridor piece of a generated dungeon; Dependency lists which blocks and
	/// entrances belong together.
	/// </summary>
	public class DungeonBlock : MonoBehaviour
	{
	}
}
