using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The panel telling the player why they died, shown for a few seconds before the death
/// screen. Its text is the localized reason of the player's last death at this location.
/// </summary>
public class DeathReasonController : CachedMonoBehaviour
{
	private static DeathReasonController instance;

	public string ReasonText = string.Empty;

	public static void AddToScene()
	{
		if (instance != null)
			return;
		GameObject go = new GameObject("DeathReasonController");
		instance = go.AddComponent<DeathReasonController>();

		DeathReason reason = DeathReason.UNKNOWN;
		if (GameClient.HasPlayer)
		{
			List<DeathDescription> deaths;
			if (GameClient.player.PlayerData.Deaths.TryGetValue(GameClient.player.LoadedLocationID, out deaths) && deaths.Count > 0)
				reason = deaths[deaths.Count - 1].Reason;
		}
		instance.ReasonText = Locale.Instance.Get("DeathReasons/" + reason);
	}

	public static void RemoveFromScene()
	{
		if (instance == null)
			return;
		Destroy(instance.CachedGameObject);
		instance = null;
	}
}
