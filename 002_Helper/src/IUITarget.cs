/*
 * UI target contract: real-time flag, position, height offset and HUD progress data.
 */
using UnityEngine;

public interface IUITarget
{
  bool IsRealTime();

  Vector3 GetPosition();

  float GetHeightOffset();

  HUD.ProgressData ProgressDataCallback();
}
