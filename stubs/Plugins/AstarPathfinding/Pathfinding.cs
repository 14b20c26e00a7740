// Replacement for the A* Pathfinding Project types (namespace Pathfinding) the client names but does not declare.
// Nodes, graphs, paths, nearest-node queries and scan progress.
using UnityEngine;

namespace Pathfinding
{
	public abstract class GraphNode
	{
	}

	public abstract class NavGraph
	{
	}

	public abstract class Path
	{
	}

	// What a nearest-node query may return.
	public class NNConstraint
	{
		public bool constrainWalkability = true;

		// Walkable nodes only (a new constraint each time, so callers may change it).
		public static NNConstraint Default
		{
			get { return new NNConstraint(); }
		}

		// Any node.
		public static NNConstraint None
		{
			get
			{
				NNConstraint n = new NNConstraint();
				n.constrainWalkability = false;
				return n;
			}
		}
	}

	// The answer of a nearest-node query: the node and the closest point on it.
	public struct NNInfo
	{
		public GraphNode node;
		public Vector3 clampedPosition;

		public NNInfo(GraphNode node, Vector3 clampedPosition)
		{
			this.node = node;
			this.clampedPosition = clampedPosition;
		}
	}

	// How far a graph scan has got.
	public struct Progress
	{
		public float progress;
		public string description;

		public Progress(float progress, string description)
		{
			this.progress = progress;
			this.description = description;
		}
	}
}
