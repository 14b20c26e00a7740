/// <summary>
/// Unity layer indices as constants, all within Unity's 0 to 31 range. These are indices, not
/// masks, so a raycast mask needs 1 &lt;&lt; index. For example, PlayerLayerIndex 11 gives 2048.
/// </summary>
public static class Layers
{
  public const int DefaultRaycastLayerIndex = 0;
  public const int IgnoreRaycastLayerIndex = 2;
  public const int WaterLayerIndex = 4;
  public const int GunLayerIndex = 8;
  public const int RagdollsAndPickupsLayerIndex = 9;
  public const int WorldCollisionLayerIndex = 10;
  public const int PlayerLayerIndex = 11;
  public const int ObjectsLayerIndex = 12;
  public const int NPCsLayerIndex = 13;
  public const int InteractiveObjectsIndex = 19;
  public const int GUILayer = 20;
  public const int AnomaliesLayerIndex = 22;
  public const int ThreeDimensionalGUILayerIndex = 24;
  public const int ThreeDimensionalTopMostGUILayerIndex = 25;
  public const int GrassLayerIndex = 27;
  public const int ThrowablesLayerIndex = 28;
  public const int InteractiveGrassLayerIndex = 29;
  public const int InteractiveTreesLayerIndex = 30;
  public const int PlaceholderLayerIndex = 31;
}
