/*
 * Shows the end-of-adventure summary: a full-screen highlight with a matching collider, localized
 * headers, and eight statistic rows built from the player's current-playthrough counters. Awake
 * sizes the backdrop and wires both buttons, Start fills the statistics group, and onScreenResize
 * keeps the backdrop and collider matched to the UI root. Either button closes the window. Closing
 * hands the static OnClosed callback to UIWindowsManager, so it runs once the manager's animations
 * and tasks are done rather than at once.
 */
using System;
using UnityEngine;

public class AdventureCompletionWindow : UIWindow
{
	/// <summary>
	/// One-shot callback set by whoever opens the window; Close moves it to
	/// UIWindowsManager.OnAnimationsEnd and clears it, so it fires once per opening and must be set
	/// again for the next one.
	/// </summary>
	public static Action OnClosed = null;

	public UICustomButton CloseButton;

	public UICustomButton ActionButton;

	public UISprite Hilight;

	public UILabel FirstHeaderLabel;

	public UILabel SecondHeaderLabel;

	public UILabel StatisticsHeaderLabel;

	public UIControlsGroup StatisticsGroup;

	public GameObject StatisticPrefab;

	private BoxCollider2D BoxCollision;

	protected override void Awake()
	{
		base.Awake();
		// The highlight is stretched to the active UI size first, because the collider below is
		// sized from these same width and height values.
		this.Hilight.width = UIRoot.Root.activeWidth;
		this.Hilight.height = UIRoot.Root.activeHeight;
		this.BoxCollision = base.GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(this.BoxCollision, (float)this.Hilight.width, (float)this.Hilight.height);
		this.ActionButton.onClickAction = new Action<UICustomButton>(this.onActionButtonClick);
		this.CloseButton.onClickAction = new Action<UICustomButton>(this.onCloseButtonClick);
		this.FirstHeaderLabel.text = Locale.Instance.Get("UI/SurvivalWindow/FirstHeader", null);
		this.SecondHeaderLabel.text = Locale.Instance.Get("UI/Messages/AdventureCompleted", null);
		this.StatisticsHeaderLabel.text = Locale.Instance.Get("UI/SurvivalWindow/StatisticsHeader", null);
	}

	private void Start()
	{
		this.ActionButton.Text = Locale.Instance.Get("UI/Global/Ok", null);
		// Builds one row per statistic. Each index picks a localization key stem and a value, and
		// the stem forms both lookup keys; for example, i = 1 gives
		// "UI/SurvivalWindow/Statistics/KilledMobs/Prefix".
		for (int i = 0; i < 8; i++)
		{
			UICharacteristic uICharacteristic = UI.AddUIObject<UICharacteristic>(this.StatisticsGroup.CachedGameObject, this.StatisticPrefab);
			string text = string.Empty;
			string text2 = string.Empty;
			switch (i)
			{
			case 0:
				text = "CraftedItems";
				text2 = GameClient.player.PlayerStatistics.CurrentPlaythroughCraftedItems.ToString();
				break;
			case 1:
				text = "KilledMobs";
				text2 = GameClient.player.PlayerStatistics.CurrentPlaythroughKilledMobs.ToString();
				break;
			case 2:
				text = "BuiltConstructions";
				text2 = GameClient.player.PlayerStatistics.CurrentPlaythroughConstructionsBuilt.ToString();
				break;
			case 3:
				text = "ChoppedTrees";
				text2 = GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveTrees.ToString();
				break;
			case 4:
				text = "CollectedSkillPoints";
				text2 = GameClient.player.PlayerStatistics.CurrentPlaythroughSkillsPoints.ToString();
				break;
			case 5:
				text = "CrushedStones";
				text2 = GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveStones.ToString();
				break;
			case 6:
				text = "TravelledDistance";
				// Distance is divided by 1000 and shown with one decimal, so a stored 12345
				// appears as "12.3".
				text2 = (GameClient.player.PlayerStatistics.CurrentPlaythroughTravelledDistance / 1000f).ToString("0.0");
				break;
			case 7:
				text = "DestroyedBushes";
				text2 = GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveBushes.ToString();
				break;
			}
			uICharacteristic.NameLabel.text = Locale.Instance.Get("UI/SurvivalWindow/Statistics/" + text + "/Prefix", null);
			uICharacteristic.ValueLabel.text = text2;
			// OldValueLabel is reused to hold the localized postfix text shown after the value.
			uICharacteristic.OldValueLabel.text = Locale.Instance.Get("UI/SurvivalWindow/Statistics/" + text + "/Postfix", null);
		}
		// Lays out the rows only after all eight have been added.
		this.StatisticsGroup.Reposition(true);
	}

	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Repeats the Awake sizing so the highlight and collider keep covering the screen after a
	/// resolution change, before the base handler runs.
	/// </summary>
	protected override void onScreenResize()
	{
		this.Hilight.width = UIRoot.Root.activeWidth;
		this.Hilight.height = UIRoot.Root.activeHeight;
		UI.ResizeBoxCollider(this.BoxCollision, (float)this.Hilight.width, (float)this.Hilight.height);
		base.onScreenResize();
	}

	private void onActionButtonClick(UICustomButton button)
	{
		this.Close(UIWindow.AnimationTypes.FADE_AND_SCALE);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		this.Close(UIWindow.AnimationTypes.FADE_AND_SCALE);
	}

	public override void Close(UIWindow.AnimationTypes animationType)
	{
		// The static is cleared after the handover, so the callback runs only for this closing;
		// any callback already held in OnAnimationsEnd is replaced.
		if (AdventureCompletionWindow.OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = AdventureCompletionWindow.OnClosed;
			AdventureCompletionWindow.OnClosed = null;
		}
		base.Close(animationType);
	}
}
