using UnityEngine;

/// <summary>
/// A status bar of the player's numbers (currencies, experience, health, radiation, carried weight).
/// The one on the screen is Instance; each Update method shows its number again.
/// </summary>
public class UIStatusBar : MonoBehaviour
{
	public static UIStatusBar Instance;

	public UILabel SoftCurrencyLabel;
	public UILabel HardCurrencyLabel;
	public UILabel ExperienceLabel;
	public UILabel HealthLabel;
	public UILabel RadiationLabel;
	public UILabel WeightLabel;

	public void UpdateSoftCurrency()
	{
		PlayerData data = playerData;
		SoftCurrencyLabel.text = data != null ? data.SoftCurrency.ToString() : string.Empty;
	}

	public void UpdateHardCurrency()
	{
		PlayerData data = playerData;
		HardCurrencyLabel.text = data != null ? data.HardCurrency.ToString() : string.Empty;
	}

	public void UpdateExperience()
	{
		PlayerData data = playerData;
		ExperienceLabel.text = data != null ? data.Experience.ToString() : string.Empty;
	}

	public void UpdateHealth()
	{
		FPSPlayer fpsPlayer = FPSPlayer.Instance;
		HealthLabel.text = fpsPlayer != null ? Mathf.CeilToInt(fpsPlayer.hitPoints).ToString() : string.Empty;
	}

	public void UpdateRadiation()
	{
		PlayerData data = playerData;
		RadiationLabel.text = data != null ? Mathf.RoundToInt(data.RadiationLevel).ToString() : string.Empty;
	}

	/// <summary>
	/// Carried weight over the limit, in kilograms (weights are kept in grams).
	/// </summary>
	public void updateWeight()
	{
		ItemsStorage inventory = GameClient.player != null ? GameClient.player.Inventory : null;
		WeightLabel.text = inventory != null ? (inventory.CurrentWeight / 1000f).ToString("0.0") + "/" + (inventory.WeightLimit / 1000f).ToString("0.0") : string.Empty;
	}

	private static PlayerData playerData
	{
		get
		{
			return GameClient.player != null ? GameClient.player.PlayerData : null;
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
