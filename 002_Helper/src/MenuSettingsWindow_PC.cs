using UnityEngine;


/// <summary>
/// Окно внутриигровых настроек для десктопа.
/// </summary>
public class MenuSettingsWindow_PC : MenuSettingsWindow
{
}
