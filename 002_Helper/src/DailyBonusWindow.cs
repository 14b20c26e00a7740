/*
 * Shows the streak's daily rewards and lets the player claim today's bonus. Awake wires the button
 * and sets the localized texts, and Start fills the reward group from the game settings. The
 * button hands the claim to DailyBonusesController and then closes the window.
 */
using UnityEngine;

/// <summary>
/// The window of the daily bonus: the five rewards of the streak and the button that takes today's.
/// </summary>
public class DailyBonusWindow : UIWindow
{
	public UICustomButton ActionButton;

	public UILabel HeaderLabel;

	public UIControlsGroup RewardsGroup;

	public GameObject RewardPrefab;

	protected override void Awake()
	{
		base.Awake();
		ActionButton.onClickAction = onActionButtonClick;
		HeaderLabel.text = Locale.Instance.Get("UI/DailyBonus/Header");
		ActionButton.Text = Locale.Instance.Get("UI/TakeRewards");
	}

	void Start()
	{
		GameSettings settings = GameSettings.S;
		for (int i = 0; i < settings.DailyRewardsList.Count; i++)
		{
			DailyRewardData reward = settings.DailyRewardsList[i];
			Item item = ShopsManager.S.GetAnyShopItem(reward.RewardItemID);
			// A reward whose item no shop returns gets no button, but the other days keep their
			// list position as their number. If the second entry is skipped, the buttons read Day
			// 1, Day 3, and so on.
			if (item == null)
			{
				continue;
			}
			UICustomButton rewardButton = UI.AddUIObject<UICustomButton>(RewardsGroup.CachedGameObject, RewardPrefab);
			rewardButton.DynamicIconSubFolder = "Items";
			rewardButton.DynamicIcon = item.IconName;
			rewardButton.Text = string.Format(Locale.Instance.Get("UI/DailyBonus/Day"), i + 1) + " x" + reward.Amount;
		}
		// Runs once, after every reward button exists, so the group lays out the full set.
		RewardsGroup.Reposition(true);
	}

	private void onActionButtonClick(UICustomButton button)
	{
		DailyBonusesController.TakeBonus(GameClient.player, GameSettings.S, false);
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
