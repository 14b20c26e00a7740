using UnityEngine;

using RT.Common;
using Common;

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
