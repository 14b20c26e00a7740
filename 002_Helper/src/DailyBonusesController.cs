/*
 * Tracks a repeating cycle of daily rewards per player, using a reward index into the settings
 * list and the time the next reward unlocks. OnGameStart gives a player with no index (-1) the
 * first reward 24 hours out, and sets the static flag that GetTTL checks. GetTTL returns zero
 * until that flag is set and server time has synced. IsBonusAvailable may reset the index as a
 * side effect. TakeBonus grants the reward at the index, advances it and schedules the next
 * unlock.
 */
using System;
using UnityEngine;

public static class DailyBonusesController
{
	public const int BonusesLimit = 5;

	private static bool bCheckedServerConnection = false;

	public static void OnGameStart(Player player)
	{
		if (player.PlayerData.NextDailyBonusIndex == -1)
		{
			player.PlayerData.NextDailyBonusIndex = 0;
			player.PlayerData.NextDailyBonusTime = Useful.GetCurrentTime().AddHours(24.0);
		}

		bCheckedServerConnection = true;
	}

	public static TimeSpan GetTTL(Player player)
	{
		if(!bCheckedServerConnection)
		{
			return TimeSpan.Zero;
		}
		if(!Useful.WasServerTimeEverSyncked())
		{
			return TimeSpan.Zero;
		}
		if(player.PlayerData.NextDailyBonusIndex < 0)
		{
			return TimeSpan.Zero;
		}
		
		// For example, an unlock at 18:00 and a current time of 15:30 give 2.5 hours; a past
		// unlock time gives a negative span, which becomes zero below.
		TimeSpan timeToReward = player.PlayerData.NextDailyBonusTime - Useful.GetCurrentTime();
		if (timeToReward <= TimeSpan.Zero)
		{
			return TimeSpan.Zero;
		}
		return timeToReward;

	}

	public static bool IsBonusAvailable(Player player, GlobalPlayerData globalPlayerData, GameSettings settings)
	{
		if(globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.TUTORIAL)
		{
			return false;
		}

		if (player.PlayerData.NextDailyBonusIndex < 0)
		{
			return false;
		}

		// Requires exactly five configured rewards so indexes 0 to 4 always exist.
		if(settings.DailyRewardsList.Count != BonusesLimit)
		{
			return false;
		}

		if(!Useful.WasServerTimeEverSyncked())
		{
			return false;
		}

		DateTime now = Useful.GetCurrentTime();

		bool bAvailable = now >= player.PlayerData.NextDailyBonusTime;

		if (bAvailable)
		{
			//if bonus was not taken for 1 day then all bonuses reset
			if((now-player.PlayerData.NextDailyBonusTime).TotalHours > 24.0)
			{
				// For example, an unlock at 10:00 checked at 10:01 the next day is late by 24h01m,
				// so the cycle restarts while the bonus still counts as available.
				player.PlayerData.NextDailyBonusIndex = 0;
			}
		}
		return bAvailable;
	}

	public static void TakeBonus(Player player, GameSettings settings, bool bDoubleRewards)
	{
		if(player.PlayerData.NextDailyBonusIndex == -1 || player.PlayerData.NextDailyBonusIndex >= settings.DailyRewardsList.Count)
		{
			Debug.LogError("Invalid daily rewards logic!");
			return;
		}

		DailyRewardData curBonusData = settings.DailyRewardsList[player.PlayerData.NextDailyBonusIndex];
		Item rewardItem = ShopsManager.S.GetAnyShopItem(curBonusData.RewardItemID);

		if (rewardItem != null)
		{
			int bonusAmount = curBonusData.Amount;
			if(bDoubleRewards)
			{
				bonusAmount *= 2;
			}

			// Special items arrive as one clone holding the whole amount; other items arrive as
			// that many single-unit clones, and only those show a popup.
			if(rewardItem.Type == Item.Types.SPECIAL)
			{
				rewardItem = rewardItem.Clone();
				rewardItem.Amount = bonusAmount;
				player.AddSpecialItem(rewardItem, true, true);
			}
			else
			{			
				for (int i = 0; i < bonusAmount; i++)
				{
					Item newItem = rewardItem.Clone();
					newItem.Amount = 1;
					player.Inventory.AddItem(newItem, true);
				}
				UI.ShowPickedItemPopupMessage(curBonusData.RewardItemID, bonusAmount);
			}
		}


		// Advances even when the reward item was not found, and wraps from 4 to 0.
		player.PlayerData.NextDailyBonusIndex++;
		if(player.PlayerData.NextDailyBonusIndex >= BonusesLimit)
		{
			player.PlayerData.NextDailyBonusIndex = 0;
		}
		player.PlayerData.NextDailyBonusTime = Useful.GetCurrentTime().AddHours(24.0);
	}
}
