using UnityEngine;

/// <summary>
/// A craft shortcut of the HUD: offers a recipe (with the item it makes) or a special action (build,
/// cancel, upgrade, a puddle, a material for an ad). A shortcut shown for a limited time vanishes
/// when its time is over or when it is allowed to make room, unless vanishing is prevented.
/// </summary>
public class UICraftShortcutButton : UICustomButton
{
	public enum SpecialTypes
	{
		NONE = 0,
		BUILD_BUTTON,
		BUILD_CANCEL_BUTTON,
		UPGRADE_BUTTON,
		PUDDLE_SHORTCUT,
		MATERIAL_FOR_AD_BUTTON
	}

	public UICustomProgressBar ProgressBar;

	/// <summary>
	/// Where the vanishing animation of the shortcut starts, in the HUD's space.
	/// </summary>
	[HideInInspector]
	public Vector2 AnimationStartPosition;

	[HideInInspector]
	public CustomInterpolator Interpolator;

	/// <summary>
	/// Set when the shortcut must make room for a new one: it vanishes on the next frame.
	/// </summary>
	[HideInInspector]
	public bool AllowVanishing;

	/// <summary>
	/// Cleared while the shortcut must stay (e.g. the player stands by its station).
	/// </summary>
	[HideInInspector]
	public bool IsVanishingAllowed = true;

	public RecipeData CurrentRecipe { get; private set; }
	public Item CurrentItem { get; private set; }
	public SpecialTypes SpecialType { get; private set; }

	/// <summary>
	/// Game time when the shortcut vanishes; 0 means it has no time limit.
	/// </summary>
	public float VanishingTime { get; private set; }

	/// <summary>
	/// Shows the recipe's shortcut for visibilityTime seconds (0: no limit); a null recipe hides it.
	/// </summary>
	public void SetData(RecipeData recipe, Item item, float visibilityTime)
	{
		CurrentRecipe = recipe;
		CurrentItem = item;
		SpecialType = SpecialTypes.NONE;
		OverlayText = string.Empty;
		show(recipe != null, item, visibilityTime);
	}

	/// <summary>
	/// Shows a special shortcut; time is the duration of its action (shown on it when above 0), item
	/// the item it acts on and iconItem the item whose icon it shows (the acted-on item when null).
	/// </summary>
	public void SetCustomData(SpecialTypes specialType, float time, Item item, Item iconItem)
	{
		CurrentRecipe = null;
		CurrentItem = item;
		SpecialType = specialType;
		OverlayText = time > 0.0f ? Mathf.CeilToInt(time).ToString() : string.Empty;
		show(specialType != SpecialTypes.NONE, iconItem ?? item, 0.0f);
	}

	protected virtual void Update()
	{
		if (!Visible || !IsVanishingAllowed || SpecialType != SpecialTypes.NONE)
			return;
		if (AllowVanishing || (VanishingTime != 0.0f && Time.time >= VanishingTime))
		{
			SetData(null, null, 0.0f);
		}
	}

	private void show(bool bShown, Item iconItem, float visibilityTime)
	{
		AllowVanishing = false;
		IsVanishingAllowed = true;
		VanishingTime = (bShown && visibilityTime > 0.0f) ? Time.time + visibilityTime : 0.0f;
		DynamicIconSubFolder = "Items";
		DynamicIcon = iconItem != null ? iconItem.IconName : string.Empty;
		Visible = bShown;
		if (ProgressBar != null)
		{
			ProgressBar.Visible = false;
		}
	}
}
