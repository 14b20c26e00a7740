/*
 * A pulsing artifact icon button whose pulse rate follows the artifact's reaction state. Configure
 * sets the icon and duration, and LateUpdate drives the background and icon alpha while an
 * artifact is set. Each finished run flips bFade and restarts, so the alpha alternates between
 * falling and rising.
 */
using UnityEngine;

public class UIArtifactIndicatorButton : UICustomButton
{
    private UISprite background;
    private UITexture dynamicTexture;
    private Item artifact;
	private CustomInterpolator interpolator;
    private bool bFade = true;

    public float MinAnimationDuration = .1f;
    public float MaxAnimationDuration = 1f;

    public Item Artifact { get { return artifact; } }
	
    /// <summary>
    /// Duration goes from MinAnimationDuration to MaxAnimationDuration by CurrentReactionState;
    /// with 0.1, 1 and a state of 0.5 it is 0.55. This needs Awake to have built the interpolator.
    /// </summary>
    public void Configure( ArtifactItem artifactItem )
    {
        artifact = artifactItem;
        DynamicIcon = artifact.IconName;
        interpolator.Duration = MinAnimationDuration + ( MaxAnimationDuration - MinAnimationDuration ) * artifactItem.CurrentReactionState;
        if( !interpolator.IsActive )
            interpolator.Start();
    }

    /// <summary>
    /// Clearing the artifact stops LateUpdate, which leaves the alpha at its last value; bFade is
    /// reset so the next Configure starts with a fade.
    /// </summary>
    public void StopAnimation()
    {
        bFade = true;
        artifact = null;
        interpolator.Stop();
    }

    protected override void Awake()
    {
        base.Awake();
        background = GetSprite( 0 );
        dynamicTexture = GetTexture( 0 );
        DynamicIconSubFolder = "Items";
        interpolator = new CustomInterpolator( UIAnimationCurves.Instance.UIArtifactIndicationCurve, true );
    }
	
	private void LateUpdate()
	{
		if( artifact != null )
		{
			if( !interpolator.IsActive )
			{
				bFade = !bFade;
				interpolator.Start();
			}

			float interpolatedValue = interpolator.GetValue( 0 );

			if( bFade )
				interpolatedValue = 1 - interpolatedValue;
			
			background.alpha = interpolatedValue;
			dynamicTexture.alpha = interpolatedValue;
		}
	}
}
