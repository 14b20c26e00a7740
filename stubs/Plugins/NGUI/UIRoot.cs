// Replacement for NGUI's UIRoot: the top of the UI.
// It works out the UI's size in units from the screen and its design height (1024x768 by default) and how many screen
// pixels make one unit (LogicalMultiplier).
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		Flexible,
		Constrained,
		ConstrainedOnMobiles,
	}

	public static List<UIRoot> list = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.Constrained;
	public int manualWidth = 1024;
	public int manualHeight = 768;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
	public bool fitWidth = true;
	public bool fitHeight = true;

	// The root of the UI: the first enabled one; one is made when the scene has none.
	public static UIRoot Root
	{
		get
		{
			list.RemoveAll(r => r == null);
			if (list.Count > 0)
				return list[0];
			return new GameObject("UI Root").AddComponent<UIRoot>();
		}
	}

	// Screen pixels per UI unit of the root.
	public static float LogicalMultiplier
	{
		get { return Root.pixelSizeAdjustment; }
	}

	// UI units per screen pixel.
	public static float InvertedLogicalMultiplier
	{
		get { return 1f / LogicalMultiplier; }
	}

	// The screen has more pixels than the UI has units, so the high-resolution art is worth loading.
	public static bool IsHighQuality
	{
		get { return LogicalMultiplier > 1f; }
	}

	// Folder name of the art set to load: "HQ" or "LQ".
	public static string Quality
	{
		get { return IsHighQuality ? "HQ" : "LQ"; }
	}

	// Height of the UI in units.
	public int activeHeight
	{
		get
		{
			int screenHeight = Mathf.Max(2, Screen.height);
			if (scalingStyle == Scaling.Flexible)
				return Mathf.Clamp(screenHeight, minimumHeight, maximumHeight);
			float aspect = (float)Mathf.Max(2, Screen.width) / screenHeight;
			float initialAspect = (float)manualWidth / manualHeight;
			if (fitWidth && fitHeight)
				return (aspect > initialAspect) ? manualHeight : Mathf.RoundToInt(manualWidth / aspect);
			if (fitWidth)
				return Mathf.RoundToInt(manualWidth / aspect);
			return manualHeight;
		}
	}

	// Width of the UI in units (the screen's aspect ratio kept).
	public int activeWidth
	{
		get
		{
			float aspect = (float)Mathf.Max(2, Screen.width) / Mathf.Max(2, Screen.height);
			return Mathf.RoundToInt(activeHeight * aspect);
		}
	}

	// As the callers use it: screen pixels per UI unit (so the design height times it is the UI's height on screen).
	public float pixelSizeAdjustment
	{
		get { return (float)Mathf.Max(2, Screen.height) / activeHeight; }
	}

	private void OnEnable()
	{
		if (!list.Contains(this))
			list.Add(this);
	}

	private void OnDisable()
	{
		list.Remove(this);
	}
}
