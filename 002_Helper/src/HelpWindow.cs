using System;

/// <summary>
/// The help window: its header and a label for each help topic. OnClosed runs once the window has closed.
/// </summary>
public class HelpWindow : UIWindow
{
	public static Action OnClosed;

	public UICustomButton CloseButton;
	public UILabel HeaderLabel;
	public UIControlsGroup TopicsGroup;
	public UnityEngine.GameObject TopicPrefab;

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
		HeaderLabel.text = Locale.Instance.Get("UI/Help/Header");
		foreach (string topicKey in HelpManager.TopicKeys)
		{
			UI.AddUIObject<UILabel>(TopicsGroup.CachedGameObject, TopicPrefab).text = Locale.Instance.Get(topicKey);
		}
		TopicsGroup.Reposition(false);
	}

	public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		base.Close(animationType);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
