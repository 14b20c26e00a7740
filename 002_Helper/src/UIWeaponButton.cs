/// <summary>
/// A weapon button of the HUD: the weapon's icon, its broken state and, for ranged weapons, the
/// ammunition the player carries for it.
/// </summary>
public class UIWeaponButton : UICustomButton
{
	/// <summary>
	/// Whether UpdateAmmo shows the ammunition count.
	/// </summary>
	public bool ShowBulletsCount = true;

	private WeaponItem currentWeapon;
	private bool bBroken;

	public WeaponItem CurrentWeapon
	{
		get
		{
			return currentWeapon;
		}
		set
		{
			currentWeapon = value;
			DynamicIconSubFolder = "Items";
			DynamicIcon = currentWeapon != null ? currentWeapon.IconName : string.Empty;
		}
	}

	/// <summary>
	/// A broken weapon's button shows the disabled look but stays clickable.
	/// </summary>
	public bool IsBroken
	{
		get
		{
			return bBroken;
		}
		set
		{
			bBroken = value;
			UISprite overlay = GetSprite(2);
			if (overlay != null)
			{
				overlay.Visible = Visible && bBroken;
			}
		}
	}

	public string SecondaryOverlayText
	{
		get
		{
			UILabel label = GetLabel(2);
			return label != null ? label.text : string.Empty;
		}
		set
		{
			UILabel label = GetLabel(2);
			if (label != null)
				label.text = value ?? string.Empty;
		}
	}

	/// <summary>
	/// Shows how much ammunition of the weapon's kinds the player carries (nothing for melee weapons).
	/// </summary>
	public void UpdateAmmo()
	{
		if (!ShowBulletsCount || currentWeapon == null || WeaponItem.IsMeleeWeapon(currentWeapon.WeaponType) ||
			currentWeapon.SupportedAmmoIDs.Count == 0 || GameClient.player == null || GameClient.player.Inventory == null)
		{
			Text = string.Empty;
			return;
		}
		int total = 0;
		for (int i = 0; i < currentWeapon.SupportedAmmoIDs.Count; i++)
		{
			total += GameClient.player.Inventory.GetTotalAmount(currentWeapon.SupportedAmmoIDs[i], true, true);
		}
		Text = total.ToString();
	}
}
