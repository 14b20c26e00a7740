/*
 * Shows a world-space time label placed like the other three-dimensional widgets; it faces the
 * mouse-look rotation and reads its time from TimeRequestCallback. Visible hides the background
 * and overlay in both directions, and only the label follows the new value.
 */
using System;
using UnityEngine;

public class ThreeDimensionalClock: CachedMonoBehaviour
{	
	public UITexture Background;
    public UISprite Overlay;
    public UILabel TimeLabel;

    public Action< ThreeDimensionalLabel > OnAnimationEnd;
    public HUD.TimeRequestDelegate TimeRequestCallback;
	
	public float OffsetVectorLength = 2f;
	public float TargetHeight = 10f;

    private float nextTimeUpdateTime;
    private bool bVisible = true;
    public bool Visible
    {
        get { return bVisible; }
        set
        {
            if( bVisible != value )
            {
                bVisible = value;
                Background.Visible = false;
                Overlay.Visible = false;
                TimeLabel.Visible = bVisible;
                CachedGameObject.SetActive( bVisible );
            }
        }
    }
	
	/// <summary>
	/// The host's y is set to the player's height, so the offset direction is horizontal. If the
	/// player stands straight above the host, the normalized vector is zero and the clock sits at
	/// the raised host point.
	/// </summary>
	public void Initialize( Vector3 hostPosition, float yOffset )
	{
        Background.Visible = false;
        Overlay.Visible = false;
		Vector3 b = hostPosition;
		b.y += yOffset;
		hostPosition.y = FPSPlayer.Instance.CachedTransform.position.y;
		CachedTransform.position = b + ( FPSPlayer.Instance.CachedTransform.position - hostPosition ).normalized * OffsetVectorLength;
	}
	
	private void Update()
	{
		CachedTransform.rotation = Quaternion.Euler( FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent.CachedTransform.eulerAngles );
		
		if( TimeRequestCallback != null && Time.time >= nextTimeUpdateTime )
		{
			UpdateTime();
			nextTimeUpdateTime = Time.time;
		}
	}
	
	/// <summary>
	/// Calls the callback without a null check, so anyone calling it directly must set
	/// TimeRequestCallback first.
	/// </summary>
	public void UpdateTime()
	{
		float time = TimeRequestCallback();
		TimeLabel.text = DayController.RSecondsToString( time );
	}
}
