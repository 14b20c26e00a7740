/*
 * Shows a world-space progress bar and label placed like the other three-dimensional widgets and
 * facing the mouse-look rotation. While ProgressRequestCallback is set, it pulls data at most once
 * per second and pushes it to the bar and label.
 */
using UnityEngine;

public class ThreeDimensionalProgress: CachedMonoBehaviour
{	
    public UICustomProgressBar ProgressBar;
    public UILabel ProgressLabel;
    public HUD.ProgressDataRequestDelegate ProgressRequestCallback;

    public float OffsetVectorLength = 2f;

    private float nextProgressUpdateTime;
    private bool bVisible = true;
    public bool Visible
    {
        get { return bVisible; }
        set
        {
            if( bVisible != value )
            {
                bVisible = value;
                ProgressBar.Visible = bVisible;
                ProgressLabel.Visible = bVisible;
                CachedGameObject.SetActive( bVisible );
            }
        }
    }
	
	public void Initialize( Vector3 hostPosition, float yOffset )
	{
		Vector3 b = hostPosition;
		b.y += yOffset;
		hostPosition.y = FPSPlayer.Instance.CachedTransform.position.y;
		CachedTransform.position = b + ( FPSPlayer.Instance.CachedTransform.position - hostPosition ).normalized * OffsetVectorLength;
	}
	
	private void Update()
	{
		CachedTransform.rotation = Quaternion.Euler( FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent.CachedTransform.eulerAngles );
		
		if( ProgressRequestCallback != null && Time.time >= nextProgressUpdateTime )
		{
			UpdateProgress();
			nextProgressUpdateTime = Time.time + 1f;
		}
	}
	
	/// <summary>
	/// The factor is passed with a 0..1 range, and the text is taken as given from the callback
	/// data.
	/// </summary>
	public void UpdateProgress()
	{
		HUD.ProgressData progressData = ProgressRequestCallback();
        ProgressLabel.text = progressData.ProgressString;
        ProgressBar.SetProgress( progressData.ProgressFactor, 0f, 1f, false );
	}
}
