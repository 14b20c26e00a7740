/*
 * Blocks the premium shop or build-craft features only when the server has enabled that check and
 * the currency statistics manager marks the player as cheating.
 */
using UnityEngine;

public static class AntiCheatManager
{
	private static bool _premShop = true;
	private static bool _buildCraft = true;

	static AntiCheatManager()
	{
		// Both flags start true until the server sends two booleans, premium shop first, then
		// build-craft.
		ServerEventHandler.AntiCheatReceived += (reader => {
			_premShop = reader.ReadBoolean();
			_buildCraft = reader.ReadBoolean();
		});
	}

	public static bool IsPremShopBlocked
	{
		get
		{
			return _premShop && ServerCurrencyStatisticsManager.Instance && ServerCurrencyStatisticsManager.Instance.IsCheather;
		}
	}

	public static bool IsBuildCraftBlocked
	{
		get
		{
			return _buildCraft && ServerCurrencyStatisticsManager.Instance && ServerCurrencyStatisticsManager.Instance.IsCheather;
		}
	}
}
