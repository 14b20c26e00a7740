/*
 * Shows a world-space text label that faces the mouse-look rotation. It can float up or down while
 * fading, grow its font size with horizontal distance from the player, and poll a time callback
 * once per second. Awake builds the interpolator, and init caches the player, camera and HUD
 * references once. Because Initialize and StartAnimation also call init, they work even before
 * Start has run.
 */
using System;
using UnityEngine;

public class ThreeDimensionalLabel: CachedMonoBehaviour
{
	public UILabel Label;

	public float OffsetVectorLength = 2f;
	public float TargetHeight = 10f;
	public float AnimationDuration = 2f;

    public bool IsTopMost { get; set; }

    public Action< ThreeDimensionalLabel > OnAnimationEnd;
    public HUD.TimeRequestDelegate TimeRequestCallback;

    private bool bVisible = true;
    public bool Visible
    {
        get { return bVisible; }
        set
        {
            if( bVisible != value )
            {
                bVisible = value;
                Label.Visible = bVisible;
                CachedGameObject.SetActive( bVisible );
            }
        }
    }

	private Transform _cachedTransform;
	private Transform playerTransform;
	private Transform smoothMouseLookTransform;

	private HUD hud;
	private CustomInterpolator Interpolator;
	private float yStart;
	private float yEnd;

	private float nextTimeUpdateTime;
	private float defaultFontSize;
	private bool bAllowScaling;
    private bool bInitialized;

    /// <summary>
    /// Turns off distance scaling and restores the font size captured at first init, if one was
    /// captured.
    /// </summary>
    public void Reset()
    {
        bAllowScaling = false;
        if( defaultFontSize > 0f )
        	Label.fontSize = Mathf.RoundToInt( defaultFontSize );
    }
	
	public void Initialize( Vector3 hostPosition, float yOffset )
	{
        init();
		Vector3 b = hostPosition;
		b.y += yOffset;
		hostPosition.y = FPSPlayer.Instance.CachedTransform.position.y;
		_cachedTransform.position = b + ( FPSPlayer.Instance.CachedTransform.position - hostPosition ).normalized * OffsetVectorLength;
	}
	
	/// <summary>
	/// Unlike Initialize, the direction toward the player keeps its vertical part. The y position
	/// is then overwritten by the interpolation in the immediate Update call. yEnd lies
	/// TargetHeight above yStart, or below it when bInvert is set.
	/// </summary>
	public void StartAnimation( Vector3 hostPosition, float hostHeight, bool bInvert )
	{
        init();
		_cachedTransform.position = hostPosition + ( FPSPlayer.Instance.CachedTransform.position - hostPosition ).normalized * OffsetVectorLength;
		this.yStart = hostPosition.y + hostHeight;
		this.yEnd = bInvert ? yStart - TargetHeight : yStart + TargetHeight;
		Interpolator.Duration = AnimationDuration;
		Interpolator.Start();
		bAllowScaling = true;
        if( defaultFontSize == 0 )
        	defaultFontSize = Label.fontSize;
		Update();
	}

    private void Awake()
    {
        Interpolator = new CustomInterpolator( UIAnimationCurves.Instance.ThreeDimensionalTextAnimationCurve, true );
    }
	
	private void Start()
	{
        init();
	}
	
	private void init()
	{
		if( !bInitialized )
		{
			defaultFontSize = Label.fontSize;
			_cachedTransform = GetComponent<Transform>();
	        playerTransform = FPSPlayer.Instance.CachedTransform;
	        smoothMouseLookTransform = FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent.CachedTransform;
			hud = HUD.Instance;

			bInitialized = true;
		}
	}
	
	/// <summary>
	/// Scaling uses squared horizontal distances. With a minimum of 5 and a distance of 13,
	/// sqrt(169 - 25) = 12, so the font becomes default * (1 + 12 * TDLMultiplier).
	/// </summary>
	private void Update()
	{        
        _cachedTransform.rotation = Quaternion.Euler( smoothMouseLookTransform.eulerAngles );
		
		if( bAllowScaling )
		{
			Vector3 cameraPosition = playerTransform.position;
			Vector3 thisPosition = _cachedTransform.position;
			cameraPosition.y = thisPosition.y;
			
			float distance = (cameraPosition - thisPosition).sqrMagnitude;
			float minDistance = hud.TDLMinDistance * hud.TDLMinDistance;
			if (distance <= minDistance )
				Label.fontSize = Mathf.RoundToInt( defaultFontSize );
			else
				Label.fontSize = Mathf.RoundToInt( defaultFontSize * ( 1f + Mathf.Sqrt(distance - minDistance) * hud.TDLMultiplier ) );
		}
		
		// Alpha goes from 0.5 down to 0 as the interpolated value rises from 0 to 1.
		if( Interpolator.IsActive )
		{
			float interpolatedValue = Interpolator.GetValue(0f);
            Vector3 position = _cachedTransform.position;
            position.y = yStart + (yEnd - yStart) * interpolatedValue;
            _cachedTransform.position = position;
	 		Label.alpha = 0.5f - interpolatedValue * 0.5f;

            // Fires only when IsActive reads false right after GetValue, in a frame that began
            // with the interpolator active.
            if( Interpolator.IsActive == false && OnAnimationEnd != null )
                OnAnimationEnd( this );
		}

        if( TimeRequestCallback != null && Time.time >= nextTimeUpdateTime )
        {
            UpdateTime();
            nextTimeUpdateTime = Time.time + 1f;
        }
	}
	
	/// <summary>
	/// Hours include whole days: 90061 seconds gives 25 hours and 1 minute, shown as hours:minutes.
	/// Under an hour it shows minutes:seconds, and negative parts are clamped to 0.
	/// </summary>
	public void UpdateTime()
	{
		float time = TimeRequestCallback();
		TimeSpan span = TimeSpan.FromSeconds( time );
		if( span.Hours > 0 || span.Days > 0 )
			Label.text = UI.ConvertTime( span.Hours + 24 * span.Days ) + ":" + UI.ConvertTime( span.Minutes );
		else
			Label.text = UI.ConvertTime( span.Minutes >= 0 ? span.Minutes : 0 ) + ":" + UI.ConvertTime( span.Seconds >= 0 ? span.Seconds : 0 );
	}
}
