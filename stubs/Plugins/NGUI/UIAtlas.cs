// Replacement for NGUI's UIAtlas: the material (and so the texture) a set of sprites is cut from.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] private Material material;

	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}

	public Texture texture
	{
		get { return (material != null) ? material.mainTexture : null; }
	}
}
