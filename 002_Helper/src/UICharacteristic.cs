/*
 * A name/value row whose Visible setter switches both labels, any optional label or icon that is
 * assigned, and the box collider together. Initialize clears the texts, and Awake stores the value
 * label's starting local x in DefaultValueLabelXPosition.
 */
using UnityEngine;

public class UICharacteristic: UIControl
{
	public UILabel NameLabel;
	public UILabel ValueLabel;
	public UILabel OldValueLabel;
	public UISprite ArrowIcon;
	public UISprite SeparatorIcon;
	
	[System.NonSerialized]
	[HideInInspector]
	public float DefaultValueLabelXPosition;
	
	public override bool Visible
	{
		get
		{
			return bVisible;
		}
		set
		{
			if (bVisible != value)
			{
				bVisible = value;
				NameLabel.Visible = bVisible;
				ValueLabel.Visible = bVisible;
				
				if( OldValueLabel != null ) OldValueLabel.Visible = bVisible;
				if( ArrowIcon != null ) ArrowIcon.Visible = bVisible;
                if( SeparatorIcon != null ) SeparatorIcon.Visible = bVisible;

                BoxCollider2D bc = BoxCollision;
                bc.enabled = bVisible;

                onVisibilityChange();
			}
		}
	}
	
	/// <summary>
	/// Unlike the Visible setter, this uses OldValueLabel, ArrowIcon and SeparatorIcon without null
	/// checks, so all three must be assigned.
	/// </summary>
	public void Initialize()
	{
		NameLabel.text = string.Empty;
		OldValueLabel.text = string.Empty;
		ValueLabel.text = string.Empty;
		ArrowIcon.Visible = false;
		SeparatorIcon.Visible = false;
	}
	
	protected override void Awake()
	{
		DefaultValueLabelXPosition = ValueLabel.cachedTransform.localPosition.x;
	}
	
	protected override void OnDestroy()
	{
	}
}
