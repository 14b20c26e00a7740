// Replacement for NGUI's UISprite: a widget drawing one named sprite of an atlas; Phase picks the sprite among PhaseSprites.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	// Kept for the scripts that alias it; the sprite's region in its atlas is not modelled here.
	public class Region
	{
	}

	[SerializeField] private UIAtlas mAtlas;
	[SerializeField] private string mSpriteName;

	// Sprite names by phase: setting Phase shows the sprite of that index.
	public string[] PhaseSprites = new string[0];

	private int mPhase = 0;

	// Free angle a script can remember for the sprite (e.g. the direction an indicator last pointed to).
	public float OriginalAngle;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { if (mAtlas != value) { mAtlas = value; MarkAsChanged(); } }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName != value)
			{
				mSpriteName = value;
				MarkAsChanged();
			}
		}
	}

	public int Phase
	{
		get { return mPhase; }
		set
		{
			mPhase = value;
			if (PhaseSprites != null && value >= 0 && value < PhaseSprites.Length && !string.IsNullOrEmpty(PhaseSprites[value]))
				spriteName = PhaseSprites[value];
		}
	}
}
