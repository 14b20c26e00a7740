using UnityEngine;

/// <summary>
/// A skill offered in the story-mode skills window: its icon, name and price; clicking it asks the
/// window to buy the skill.
/// </summary>
public class UIPurgatorySkillItem : UIControl
{
	public UITexture DynamicTexture;
	public UILabel NameLabel;
	public UILabel PriceLabel;

	/// <summary>
	/// Where the purchase animation starts.
	/// </summary>
	public Transform AnimationStartPoint;

	private Skill currentSkill;

	public Skill CurrentSkill
	{
		get
		{
			return currentSkill;
		}
		set
		{
			currentSkill = value;
			if (currentSkill == null)
				return;
			UI.LoadDynamicTexture(DynamicTexture, "/Skills/" + currentSkill.IconName);
			NameLabel.text = string.Format(Locale.Instance.Get(currentSkill.LocalizationKey), UI.ConvertToRoman(currentSkill.Rank));
			PriceLabel.text = currentSkill.SkillPointsCost.ToString();
		}
	}

	public override void onClick()
	{
		StoryModeSkillsWindow window = NGUITools.FindInParents<StoryModeSkillsWindow>(CachedGameObject);
		if (window != null && currentSkill != null)
		{
			window.PurchaseSkill(this, currentSkill);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}
}
