/*
 * Holds several small Unity UI helpers, and the shop item whose price badge floats and fades after
 * a purchase. CustomButtonPhaseData keeps, for each button phase, parallel per-state lists of
 * sprite names, colors and offsets, plus label settings; Clone copies the lists and clones each
 * LabelData. CheckButtonsGroup is one component on a parent transform that its sibling check
 * buttons share, and it is removed once no child still points to it. AnimatedShopItem must get
 * StartAnimation before Update moves it, and StopAnimation hides it and releases its texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CustomButtonPhaseData: ICloneable 
{
	public List<string> DefaultSpriteNames = new List<string>(1);
	public List<string> PushedSpriteNames = new List<string>(1);
	public List<string> DisabledSpriteNames = new List<string>(1);
	public List<string> CustomSpriteNames = new List<string>(1);
	public List<Color> DefaultStateColors = new List<Color>(0);
	public List<Color> PushedStateColors = new List<Color>(0);
	public List<Color> DisabledStateColors = new List<Color>(0);
	public List<Color> CustomStateColors = new List<Color>(0);
	public List<Vector2> DefaultStateOffsets = new List<Vector2>(0);
	public List<Vector2> PushedStateOffsets = new List<Vector2>(0);
	public List<Vector2> DisabledStateOffsets = new List<Vector2>(0);
	public List<Vector2> CustomStateOffsets = new List<Vector2>(0);
	public List<LabelData> Labels = new List<LabelData>(1);
	
	/// <summary>
	/// Appends one entry to each of the four color lists, so each call adds one aligned slot.
	/// </summary>
	public void FillStateColors(Color color)
	{
		DefaultStateColors.Add(color);
		PushedStateColors.Add(color);
		DisabledStateColors.Add(color);
		CustomStateColors.Add(color);
	}
	
	public void ClearStateColors()
	{
		DefaultStateColors.Clear();
		PushedStateColors.Clear();
		DisabledStateColors.Clear();
		CustomStateColors.Clear();
	}
	
	public void FillStateOffsets(Vector2 offset)
	{
		DefaultStateOffsets.Add(offset);
		PushedStateOffsets.Add(offset);
		DisabledStateOffsets.Add(offset);
		CustomStateOffsets.Add(offset);
	}
	
	public void ClearStateOffsets()
	{
		DefaultStateOffsets.Clear();
		PushedStateOffsets.Clear();
		DisabledStateOffsets.Clear();
		CustomStateOffsets.Clear();
	}
	
	/// <summary>
	/// Strings, Colors and Vector2s are copied element by element into fresh lists, so the copy's
	/// lists can be changed on their own; labels go through LabelData.Clone.
	/// </summary>
	public object Clone()
	{
		CustomButtonPhaseData result = new CustomButtonPhaseData();
		cloneList(ref this.DefaultSpriteNames, ref result.DefaultSpriteNames);
		cloneList(ref this.PushedSpriteNames, ref result.PushedSpriteNames);
		cloneList(ref this.DisabledSpriteNames, ref result.DisabledSpriteNames);
		cloneList(ref this.CustomSpriteNames, ref result.CustomSpriteNames);
		cloneList(ref this.DefaultStateColors, ref result.DefaultStateColors);
		cloneList(ref this.PushedStateColors, ref result.PushedStateColors);
		cloneList(ref this.DisabledStateColors, ref result.DisabledStateColors);
		cloneList(ref this.CustomStateColors, ref result.CustomStateColors);
		cloneList(ref this.DefaultStateOffsets, ref result.DefaultStateOffsets);
		cloneList(ref this.PushedStateOffsets, ref result.PushedStateOffsets);
		cloneList(ref this.DisabledStateOffsets, ref result.DisabledStateOffsets);
		cloneList(ref this.CustomStateOffsets, ref result.CustomStateOffsets);
		cloneLabels(ref this.Labels, ref result.Labels);
		return result;
	}
	
	/// <summary>
	/// Clears the destination first, so any default contents are replaced rather than added to.
	/// </summary>
	private void cloneList<T>(ref List<T> source, ref List<T> destination)
	{
		destination.Clear();
		for(int index = 0; index < source.Count; ++index)
		{
			destination.Add(source[index]);
		}
	}
	
	/// <summary>
	/// Appends without clearing; this depends on the destination being the new, empty list that
	/// Clone just made.
	/// </summary>
	private void cloneLabels(ref List<LabelData> source, ref List<LabelData> destination)
	{
		for(int index = 0; index < source.Count; ++index)
		{
			LabelData clone = (LabelData)source[index].Clone();
			destination.Add(clone);
		}
	}
}

[System.Serializable]
public class LabelData: ICloneable
{
	public UILabel label;
	public UIFontAlias[] Aliases = new UIFontAlias[5];
	public Vector2 PressedStateOffset = Vector2.zero;
	
	/// <summary>
	/// The UILabel reference is shared with the source, while the alias entries are copied into the
	/// new object's own array.
	/// </summary>
	public object Clone()
	{
		LabelData result = new LabelData();
		result.label = this.label;
		result.PressedStateOffset = this.PressedStateOffset;
		for (int i = 0; i < Aliases.Length; i++)
			result.Aliases[i] = this.Aliases[i];
		return result;
	}
}

[System.Serializable]
public class ProgressBarSpriteNames
{
    public int MaxProgress;
    public string SpriteName;

    public ProgressBarSpriteNames( int maxProgress, string spriteName )
    {
        MaxProgress = maxProgress;
        SpriteName = spriteName;
    }
}

/// <summary>
/// One instance lives on the parent transform of a set of UICheckButtons and tracks which of them
/// is checked.
/// </summary>
public class CheckButtonsGroup : MonoBehaviour
{
    private UICheckButton _CurrentCheckedButton;
    public UICheckButton CurrentCheckedButton { get { return _CurrentCheckedButton; } set { _CurrentCheckedButton = value; } }

    /// <summary>
    /// Reuses the parent's group if it already has one, so every sibling button ends up sharing the
    /// same component.
    /// </summary>
    public static void GetOrCreate( UICheckButton button )
    {
        Transform holder = button.transform.parent;

        button.ButtonsGroup = holder.GetComponent<CheckButtonsGroup>();
        if( button.ButtonsGroup == null )
            button.ButtonsGroup = holder.gameObject.AddComponent<CheckButtonsGroup>();
    }

    /// <summary>
    /// The button's own link is cleared first, so the scan below skips it; the group is destroyed
    /// only when no other child still references it.
    /// </summary>
    public static void Remove( UICheckButton button )
    {
        CheckButtonsGroup group = button.ButtonsGroup;
        button.ButtonsGroup = null;

        if( group != null )
        {
            Transform holder = group.transform;
            for( int childIndex = 0; childIndex < holder.childCount; childIndex++ )
            {
                Transform c = holder.GetChild( childIndex );
                UICheckButton childButton = c.GetComponent<UICheckButton>();
                if( childButton != null && childButton.ButtonsGroup == group )
                    return;
            }

            Destroy( group );
        }
    }
}

public class AnimatedShopItem: CachedMonoBehaviour
{
	private const int СrystalsPhase = 2;
	private const int GoldTokensPhase = 3;
	private const int SkillPointsPhase = 4;
	
	public UISprite CurrencyIcon;
	public UILabel CurrencyLabel;
	public UITexture DynamicTexture;
	private CustomInterpolator interpolator;
	
	private bool bAnimating = false;
	private float yStart;
	private float yEnd;
	
	public void SetCurrency(Item.CurrencyTypes currencyType, long price)
	{
		// A price of zero or less hides both the icon and the label, and leaves the old text
		// unchanged.
		CurrencyIcon.Visible = price > 0;
		CurrencyLabel.Visible = price > 0;
		if( CurrencyIcon.Visible )
		{
			// The currency enum value is used directly as the icon phase.
			CurrencyIcon.Phase = (int)currencyType;
			CurrencyLabel.text = price.ToString();
		}
	}
	
	public void SetVirtualCurrencyCost(CommonNetwork.CurrencyType currencyType, int cost)
	{
		CurrencyIcon.Visible = cost > 0;
		CurrencyLabel.Visible = cost > 0;
		if( CurrencyIcon.Visible )
		{
			// Any other currency type keeps the icon's previous phase.
			switch(currencyType)
			{
			case CommonNetwork.CurrencyType.CRYSTALS:
				CurrencyIcon.Phase = СrystalsPhase;
				break;
			case CommonNetwork.CurrencyType.GOLD_TOKENS:
				CurrencyIcon.Phase = GoldTokensPhase;
				break;
			case CommonNetwork.CurrencyType.SKILL_POINTS:
				CurrencyIcon.Phase = SkillPointsPhase;
				break;
			}
			CurrencyLabel.text = cost.ToString();
		}
	}
	
	/// <summary>
	/// Duration grows with the extra distance: with a base duration D, yStart 0, yEnd 100 and
	/// yOffset 50, it is D * (1 + 50/100) = 1.5D. The interpolator is created once and reused.
	/// </summary>
	public void StartAnimation(float yStart, float yEnd, float yOffset)
	{
		this.yStart = yStart;
		this.yEnd = yEnd;
		if (interpolator == null)
			interpolator = new CustomInterpolator(UIAnimationCurves.Instance.ShopPurchaseAnimationCurve, true);
		interpolator.Duration = GameSettings.S.UIShopPurchaseAnimationDuration * (1f + yOffset / (yEnd - yStart));
		interpolator.Start();
		this.bAnimating = true;
	}
	
	/// <summary>
	/// Hides the whole badge and unloads the dynamic texture, which is why OnDestroy calls it.
	/// </summary>
	public void StopAnimation()
	{
		if (interpolator != null)
			interpolator.Stop();
		CurrencyIcon.Visible = false;
		CurrencyLabel.Visible = false;
		DynamicTexture.Visible = false;
		UITexturesManager.Unload( DynamicTexture );
		bAnimating = false;
	}
	
	void OnDestroy()
	{
		StopAnimation();
	}
	
	/// <summary>
	/// While the interpolator runs, the item moves from yStart toward yEnd and its texture alpha
	/// falls from 1 to 0. When the interpolator finishes, StopAnimation is called once.
	/// </summary>
	void Update()
	{
		if (!bAnimating)
			return;
		
		if (interpolator.IsActive)
		{
			float interpolatedValue = interpolator.GetValue(0f);
			Useful.RepositionY(CachedTransform, yStart + (yEnd - yStart) * interpolatedValue, true);
			DynamicTexture.alpha = 1f - interpolatedValue;
		}
		else if(bAnimating)
			StopAnimation();
	}
}

public class MobInfoControl : UIControl
{
    public int ActualDepth;

    public override int Depth { get { return ActualDepth; } }

    public int MobID = -1;
    public BoxCollider2D Collision;
    public UISprite Underline;

    public override void onClick()
    {
        // MobID is set on the window's static field before the window opens, so it is in place
        // when the window reads it.
        MobInfoWindow.MobID = MobID;
        UIWindowsManager.OpenWindow<MobInfoWindow>( UIWindow.AnimationTypes.FADE_AND_SCALE );
    }
}
