using UnityEngine;


/// <summary>
/// Окно внутриигровых настроек.
/// </summary>
public class MenuSettingsWindow : SettingsWindow
{
	/// <inheritdoc/>
	protected override void Start()
	{
		// This only calls the base start.
		base.Start();
	}
}
