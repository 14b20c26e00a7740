/*
 * A delegate that returns next target points for a path and a position, plus enums for path
 * results, processing stages, heuristics and connection kinds.
 */
using UnityEngine;

public delegate Vector3[] GetNextTargetDelegate(Pathfinding.Path p, Vector3 currentPosition);

public enum PathCompleteState
{
  NotCalculated,
  Error,
  Complete,
  Partial,
}

public enum PathState
{
  Created,
  PathQueue,
  Processing,
  ReturnQueue,
  Returned,
}

public enum Heuristic
{
  Manhattan,
  DiagonalManhattan,
  Euclidean,
  None,
}

public enum ConnectionType
{
  Connection,
  ModifyNode,
}
