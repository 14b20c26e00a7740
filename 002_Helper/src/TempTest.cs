/*
 * Creates a 512x512 opaque black RGBA32 texture in Awake. Every 0.1 s of game time it sets a 21x39
 * block of pixels, x 100 to 120 and y 100 to 138, to fully transparent and uploads the texture
 * with Apply.
 */
using UnityEngine;

public class TempTest : MonoBehaviour
{
	public Texture2D testTexture;
	
	private Color32 defaultColor = new Color32(0,0,0,255);
	
	private Color32 ZeroAlphaColor = new Color32(0,0,0,0);
	
	private float nextUpdateTime;
	
	private void Awake()
	{
		testTexture = new Texture2D(512, 512, TextureFormat.RGBA32, false);
		testTexture.filterMode = FilterMode.Point;
		testTexture.wrapMode = TextureWrapMode.Clamp;
		for (int i = 0; i < 512; i++)
		{
			for (int j = 0; j < 512; j++)
			{
				testTexture.SetPixel(i, j, defaultColor);
			}
		}
		testTexture.Apply();
	}

	private void Update()
	{
		int count = 0;
		
		// nextUpdateTime starts at 0, so the first Update always writes the block.
		if (nextUpdateTime == 0 || Time.time >= nextUpdateTime)
		{
			for (int i = 100; i <= 120; i++)
			{
				for (int j = 100; j <= 138; j++)
				{
					testTexture.SetPixel(i, j, ZeroAlphaColor);
					count++;
				}
			}
			
			testTexture.Apply();
			nextUpdateTime = Time.time + 0.1f;
		}
	}
}
