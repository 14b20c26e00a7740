using UnityEngine;

/// <summary>
/// The shadow laid over the screen under the top window (UIWindowsManager.ShadowPanel).
/// </summary>
public class UIShadowPanel : MonoBehaviour
{
}
