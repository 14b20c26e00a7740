using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the UI's dynamic textures onto UITexture widgets and counts their users, so a texture is
/// unloaded when the last widget showing it lets it go.
/// </summary>
public static class UITexturesManager
{
	private static readonly Dictionary<Texture, int> usersCount = new Dictionary<Texture, int>();

	/// <summary>
	/// Loads the texture at the Resources path onto the widget (replacing what it showed). Returns the
	/// texture, or null if there is none at the path, in which case the widget keeps its texture.
	/// </summary>
	public static Texture Load(UITexture uiTexture, string path)
	{
		Texture texture = Resources.Load<Texture2D>(path);
		if (texture == null || uiTexture == null)
		{
			return texture;
		}
		if (uiTexture.mainTexture != texture)
		{
			Unload(uiTexture);
			int count;
			usersCount.TryGetValue(texture, out count);
			usersCount[texture] = count + 1;
			uiTexture.mainTexture = texture;
		}
		return texture;
	}

	/// <summary>
	/// Takes the texture off the widget; the texture itself is unloaded when no widget uses it.
	/// </summary>
	public static void Unload(UITexture uiTexture)
	{
		if (uiTexture == null)
		{
			return;
		}
		Texture texture = uiTexture.mainTexture;
		if (texture == null)
		{
			return;
		}
		uiTexture.mainTexture = null;
		int count;
		if (usersCount.TryGetValue(texture, out count))
		{
			if (count > 1)
			{
				usersCount[texture] = count - 1;
			}
			else
			{
				usersCount.Remove(texture);
				Resources.UnloadAsset(texture);
			}
		}
	}
}
