using UnityEngine;

/// <summary>
/// A HUD indicator of a debuff (or buff, or a notification such as a clicker sound or a monster
/// alert): its icon, a count shown when above one, and an alpha for fading.
/// </summary>
public class UIDebuffButton : UICustomButton
{
	private const string debuffsIconsFolder = "Debuffs";
	private const string buffsIconsFolder = "Buffs";

	/// <summary>
	/// The mob a clicker-sound notification belongs to.
	/// </summary>
	[System.NonSerialized]
	public Transform MobController;

	[HideInInspector]
	public float ClickerSoundPeriod;

	[HideInInspector]
	public float ClickerSoundStartTime;

	private int count;
	private float alpha = 1.0f;
	private Debuffs.BaseDebuff debuff;

	/// <summary>
	/// Whether the HUD has an indicator for the debuff's kind.
	/// </summary>
	public static bool IsDebuffSupported(Debuffs.BaseDebuff debuff)
	{
		return debuff != null && debuff.type != Debuffs.DebuffType.NOTYETIMPLEMENTED && debuff.type != Debuffs.DebuffType.EMPTY;
	}

	public int Count
	{
		get
		{
			return count;
		}
		set
		{
			count = value;
			OverlayText = count > 1 ? count.ToString() : string.Empty;
		}
	}

	public float Alpha
	{
		get
		{
			return alpha;
		}
		set
		{
			alpha = Mathf.Clamp01(value);
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
			for (int i = 0; i < widgets.Length; i++)
			{
				widgets[i].alpha = alpha;
			}
		}
	}

	/// <summary>
	/// The debuff shown; its kind picks the icon.
	/// </summary>
	public Debuffs.BaseDebuff Debuff
	{
		get
		{
			return debuff;
		}
		set
		{
			debuff = value;
			if (debuff != null)
			{
				DynamicIconSubFolder = debuff.isBuff ? buffsIconsFolder : debuffsIconsFolder;
				DynamicIcon = debuff.type.ToString().ToLowerInvariant();
			}
			else
			{
				DynamicIcon = string.Empty;
			}
		}
	}

	/// <summary>
	/// Shows a debuff-style icon that belongs to no debuff (e.g. the monster alert).
	/// </summary>
	public void SetCustomTexture(string iconName)
	{
		debuff = null;
		DynamicIconSubFolder = debuffsIconsFolder;
		DynamicIcon = iconName;
	}

	/// <summary>
	/// Shows a buff-style icon that belongs to no buff (e.g. the virus protection).
	/// </summary>
	public void SetCustomBuffTexture(string iconName)
	{
		debuff = null;
		DynamicIconSubFolder = buffsIconsFolder;
		DynamicIcon = iconName;
	}
}
