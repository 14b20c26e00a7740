/*
 * Declares callback delegates for scan progress, graphs, nodes and finished paths, plus enums for
 * pathfinding settings and debug views.
 */
using Pathfinding;

public delegate void OnScanStatus(Progress progress);

public delegate void OnScanDelegate(AstarPath script);

public delegate void OnGraphDelegate(NavGraph graph);

public delegate void NodeDelegate(GraphNode node);

public delegate void OnPathDelegate(Path p);

public enum GraphDebugMode
{
  Areas,
  G,
  H,
  F,
  Penalty,
  Connections,
  Tags,
}

public enum PlatformTypes
{
  ALL,
  MOBILE_ONLY,
  STANDALONE_ONLY,
  DISABLED,
}

public enum PathLog
{
  None,
  Normal,
  Heavy,
  InGame,
  OnlyErrors,
}

public enum GraphUpdateThreading
{
  UnityThread,
  SeparateThread,
  SeparateAndUnityInit,
}

/// <summary>
/// Negative values select one of the automatic modes, 0 means none, and each positive value equals
/// the count its name spells.
/// </summary>
public enum ThreadCount
{
  AutomaticLowLoad = -1,
  AutomaticHighLoad = -2,
  None = 0,
  One = 1,
  Two = 2,
  Three = 3,
  Four = 4,
  Five = 5,
  Six = 6,
  Seven = 7,
  Eight = 8,
}
