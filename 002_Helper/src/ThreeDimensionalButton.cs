/*
 * Places a world-space button over a host and turns it each frame to match the player's mouse-look
 * rotation. Initialize lifts the host point by yOffset, then pushes the button OffsetVectorLength
 * along the horizontal direction toward the player. For example, a host at (0,0,0), the player at
 * (3,5,4), yOffset 2 and length 2 give (1.2, 2, 1.6).
 */
using UnityEngine;

public class ThreeDimensionalButton : CachedMonoBehaviour
{
	public UICustomButton Button;
    [System.NonSerialized]
    [HideInInspector]
    public HUD.ThreeDimensionalButtonTypes Type;
    public float OffsetVectorLength = 2f;
    public bool AllowLookAt = true;

    private bool bVisible = true;
    /// <summary>
    /// Only a real change touches the button and the GameObject.
    /// </summary>
    public bool Visible
    {
        get { return bVisible; }
        set
        {
            if( bVisible != value )
            {
                bVisible = value;
				Button.Visible = bVisible;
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
        if( AllowLookAt )
            CachedTransform.rotation = Quaternion.Euler( FPSPlayer.Instance.FPSWalkerComponent.SmoothMouseLookComponent.CachedTransform.eulerAngles );
    }
}
