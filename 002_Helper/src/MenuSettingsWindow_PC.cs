using UnityEngine;

using RT.Common;
using Common;

/// <summary>
/// Окно внутриигровых настроек для десктопа.
/// </summary>
public class MenuSettingsWindow_PC : MenuSettingsWindow
{
}
