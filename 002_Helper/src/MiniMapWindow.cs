using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The minimap window and the fog of war behind it. Each zone of the current map (an entry of
/// MapDataManager's data) has a grid of FOWTextureSize x FOWTextureSize cells; a cell is fog (alpha 1)
/// until the player comes within DiscoveryRadius metres of it. FOWTexture shows the player's zone.
/// </summary>
public class MiniMapWindow : UIWindow
{
	public const int FOWTextureSize = 128;

	/// <summary>
	/// How far around the player the fog clears, in metres.
	/// </summary>
	public const float DiscoveryRadius = 40.0f;

	public static Texture2D FOWTexture;

	/// <summary>
	/// The cells of every zone (saved and loaded by GameClient).
	/// </summary>
	public static Color[][] FOWTexturesColors;

	/// <summary>
	/// What the window shows when it opens.
	/// </summary>
	public static LocationData Location;
	public static QuestTaskData CurrentQuest;

	public UITexture MapTexture;
	public UITexture FogTexture;
	public UILabel LocationLabel;
	public UILabel QuestLabel;
	public UICustomButton CloseButton;

	private static readonly Color fogColor = new Color(0f, 0f, 0f, 1f);
	private static readonly Color clearColor = new Color(0f, 0f, 0f, 0f);
	private static int textureZoneIndex = -1;
	private static bool[] changedZones = new bool[0];

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
		// The location's map under the player's zone's fog, with the location's and the quest's titles.
		UI.LoadDynamicTexture(MapTexture, "/Maps/" + Location.MapTextureName);
		ProcessPlayerMovement();
		FogTexture.mainTexture = FOWTexture;
		LocationLabel.text = Location.Title;
		QuestLabel.text = CurrentQuest != null ? CurrentQuest.Title : string.Empty;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(MapTexture);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE);
	}

	/// <summary>
	/// New fog for every zone of the current map.
	/// </summary>
	public static void CreateFOWTextures()
	{
		List<MapData> zones = currentZones();
		int count = zones != null ? zones.Count : 0;
		FOWTexturesColors = new Color[count][];
		changedZones = new bool[count];
		for (int i = 0; i < count; i++)
		{
			Color[] colors = new Color[FOWTextureSize * FOWTextureSize];
			for (int j = 0; j < colors.Length; j++)
				colors[j] = fogColor;
			FOWTexturesColors[i] = colors;
		}
		FOWTexture = new Texture2D(FOWTextureSize, FOWTextureSize);
		textureZoneIndex = -1;
	}

	/// <summary>
	/// Forgets the fog (a new map or a reload creates it again).
	/// </summary>
	public static void ResetFOWTextures()
	{
		FOWTexture = null;
		FOWTexturesColors = null;
		changedZones = new bool[0];
		textureZoneIndex = -1;
	}

	/// <summary>
	/// The zone of the current map that holds the position (and its index), or null and -1.
	/// </summary>
	public static MapData GetCurrentMapData(Vector3 position, out int zoneIndex)
	{
		zoneIndex = -1;
		List<MapData> zones = currentZones();
		if (zones == null)
			return null;
		for (int i = 0; i < zones.Count; i++)
		{
			MapData zone = zones[i];
			if (position.x >= zone.Min.x && position.x <= zone.Max.x && position.z >= zone.Min.z && position.z <= zone.Max.z)
			{
				zoneIndex = i;
				return zone;
			}
		}
		return null;
	}

	/// <summary>
	/// Clears the fog around the player and marks the zone as entered. Returns the player's zone
	/// index (-1 outside every zone).
	/// </summary>
	public static int ProcessPlayerMovement()
	{
		if (FPSPlayer.Instance == null)
			return -1;
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		int zoneIndex;
		MapData zone = GetCurrentMapData(position, out zoneIndex);
		if (zone == null || FOWTexturesColors == null || zoneIndex >= FOWTexturesColors.Length)
			return zoneIndex;
		if (GameClient.player != null && GameClient.player.PlayerData != null && zoneIndex < GameClient.player.PlayerData.EnteredMapZones.Length)
		{
			GameClient.player.PlayerData.EnteredMapZones[zoneIndex] = true;
		}
		Color[] colors = FOWTexturesColors[zoneIndex];
		float cellWidth = zone.Width / FOWTextureSize;
		float cellHeight = zone.Height / FOWTextureSize;
		if (cellWidth <= 0f || cellHeight <= 0f)
			return zoneIndex;
		int cx = Mathf.FloorToInt((position.x - zone.Min.x) / cellWidth);
		int cy = Mathf.FloorToInt((position.z - zone.Min.z) / cellHeight);
		int rx = Mathf.CeilToInt(DiscoveryRadius / cellWidth);
		int ry = Mathf.CeilToInt(DiscoveryRadius / cellHeight);
		for (int y = Mathf.Max(0, cy - ry); y <= Mathf.Min(FOWTextureSize - 1, cy + ry); y++)
		{
			for (int x = Mathf.Max(0, cx - rx); x <= Mathf.Min(FOWTextureSize - 1, cx + rx); x++)
			{
				float dx = (x - cx) * cellWidth;
				float dy = (y - cy) * cellHeight;
				int index = y * FOWTextureSize + x;
				if (dx * dx + dy * dy <= DiscoveryRadius * DiscoveryRadius && colors[index].a != 0f)
				{
					colors[index] = clearColor;
					changedZones[zoneIndex] = true;
				}
			}
		}
		if (changedZones[zoneIndex] || textureZoneIndex != zoneIndex)
		{
			ApplyChangesToFOWTexture(zoneIndex);
		}
		return zoneIndex;
	}

	/// <summary>
	/// Puts the zone's cells on FOWTexture.
	/// </summary>
	public static void ApplyChangesToFOWTexture(int zoneIndex)
	{
		if (FOWTexture == null || FOWTexturesColors == null || zoneIndex < 0 || zoneIndex >= FOWTexturesColors.Length)
			return;
		FOWTexture.SetPixels(FOWTexturesColors[zoneIndex]);
		FOWTexture.Apply();
		textureZoneIndex = zoneIndex;
		if (zoneIndex < changedZones.Length)
			changedZones[zoneIndex] = false;
	}

	/// <summary>
	/// The share of the map's cells the player has discovered, in percent.
	/// </summary>
	public static int GetFOWDiscoveryPercent()
	{
		if (FOWTexturesColors == null)
			return 0;
		int total = 0;
		int discovered = 0;
		for (int i = 0; i < FOWTexturesColors.Length; i++)
		{
			Color[] colors = FOWTexturesColors[i];
			if (colors == null)
				continue;
			total += colors.Length;
			for (int j = 0; j < colors.Length; j++)
			{
				if (colors[j].a == 0f)
					discovered++;
			}
		}
		return total > 0 ? Mathf.RoundToInt(discovered * 100f / total) : 0;
	}

	private static List<MapData> currentZones()
	{
		if (GlobalPlayerData.S == null)
			return null;
		return MapDataManager.S.GetData(GlobalPlayerData.S.CurrentMapID);
	}
}
