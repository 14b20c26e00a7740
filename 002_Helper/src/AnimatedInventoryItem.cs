/*
 * Shows a one-shot floating indicator for a currency change. StartAnimation sets the label texts
 * and the icon phase, then each Update moves the object from its Awake-time local y toward
 * AnimationEndPosition's local y while fading the icon and labels out. When the interpolator goes
 * inactive, the item hides itself.
 */
using UnityEngine;

public class AnimatedInventoryItem : CachedMonoBehaviour
{
	public UISprite Icon;

	public UILabel PrefixLabel;

	public UILabel PostfixLabel;

	public Transform AnimationEndPosition;

	private CustomInterpolator interpolator;

	private bool bAnimating;

	private float yStart;

	private bool bVisible = true;

	public enum VirtualCurrencies
	{
		SKILL_POINTS,
		GOLD_TOKENS,
		CRYSTALS
	}

	public bool Visible
	{
		get
		{
			return this.bVisible;
		}
		set
		{
			if (this.bVisible != value)
			{
				this.bVisible = value;
				this.Icon.Visible = this.bVisible;
				this.PrefixLabel.Visible = this.bVisible;
				this.PostfixLabel.Visible = this.bVisible;
			}
		}
	}

	public void StartAnimation(AnimatedInventoryItem.VirtualCurrencies currencyType, string prefix, string postfix)
	{
		// Ends any run still in progress before the new one is set up.
		this.StopAnimation();
		this.PrefixLabel.text = prefix;
		this.PostfixLabel.text = postfix;
		// Phase takes the enum's ordinal: SKILL_POINTS 0, GOLD_TOKENS 1, CRYSTALS 2.
		this.Icon.Phase = (int)currencyType;
		this.Icon.alpha = 1f;
		this.PrefixLabel.alpha = 1f;
		this.PostfixLabel.alpha = 1f;
		if (this.interpolator == null)
		{
			this.interpolator = new CustomInterpolator(UIAnimationCurves.Instance.ShopPurchaseAnimationCurve, true);
		}
		this.interpolator.Duration = GameSettings.S.UIInventoryExchangeAnimationDuration;
		this.interpolator.Start();
		this.Visible = true;
		this.bAnimating = true;
	}

	public void StopAnimation()
	{
		if (this.interpolator != null)
		{
			this.interpolator.Stop();
		}
		this.Visible = false;
		this.bAnimating = false;
	}

	private void Awake()
	{
		// Read only once, so every run starts from this height even if the resting position
		// changes later.
		this.yStart = base.CachedTransform.localPosition.y;
	}

	private void OnDestroy()
	{
		this.StopAnimation();
	}

	private void Update()
	{
		if (!this.bAnimating)
		{
			return;
		}
		if (this.interpolator.IsActive)
		{
			float num = this.interpolator.GetValue(0f);
			// With yStart 0, an end y of 100 and num 0.25, the y becomes 25 and the alpha becomes
			// 0.75.
			Useful.RepositionY(base.CachedTransform, this.yStart + (this.AnimationEndPosition.localPosition.y - this.yStart) * num, true);
			this.Icon.alpha = 1f - num;
			this.PrefixLabel.alpha = 1f - num;
			this.PostfixLabel.alpha = 1f - num;
		}
		else if (this.bAnimating)
		{
			// Once the interpolator finishes, hiding the item and clearing the flag makes later
			// Updates return early.
			this.StopAnimation();
		}
	}
}
