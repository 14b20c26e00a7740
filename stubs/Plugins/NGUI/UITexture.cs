// Replacement for NGUI's UITexture: a widget drawing a whole texture (or a part of it given by uvRect).
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] private Texture mTexture;
	[SerializeField] private Material mMat;
	[SerializeField] private Shader mShader;
	[SerializeField] private Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get
		{
			if (mTexture != null) return mTexture;
			return (mMat != null) ? mMat.mainTexture : null;
		}
		set
		{
			if (mTexture != value)
			{
				mTexture = value;
				MarkAsChanged();
			}
		}
	}

	public Material material
	{
		get { return mMat; }
		set
		{
			if (mMat != value)
			{
				mMat = value;
				mShader = null;
				MarkAsChanged();
			}
		}
	}

	// The shader the texture is drawn with: the material's when one is set.
	public Shader shader
	{
		get
		{
			if (mMat != null) return mMat.shader;
			return mShader;
		}
		set
		{
			if (mShader != value)
			{
				mShader = value;
				if (mMat == null)
					MarkAsChanged();
			}
		}
	}

	public Rect uvRect
	{
		get { return mRect; }
		set
		{
			if (mRect != value)
			{
				mRect = value;
				MarkAsChanged();
			}
		}
	}
}
