using UnityEngine;

/// <summary>
/// Окно настройки "горячих" клавиш.
/// Также окно встраиваемое в другие как компонент.
/// </summary>
public class MenuHotKeysWindow : HotKeysWindow
{
	/// <inheritdoc/>
	protected override void Start()
	{
		base.Start();

		// When embedded, the window's own anchor is turned off so it does not pin itself to the
		// screen and stays where its host puts it.
		UIAnchor anchor = GetComponentInChildren<UIAnchor>();
		if (anchor != null) 
		{
			anchor.enabled = false;
		}
	}

	/// <inheritdoc/>
	public override bool IsEmbedded()
	{
		// This always reports the window as embedded.
		return true;
	}
}
