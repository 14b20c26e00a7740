using UnityEngine;

/// <summary>
/// A pointer drawn on the UI to draw the player's attention to a HUD element (the side given by the
/// hilight type). Only one is on the screen at a time; it goes after its duration (0: until removed).
/// </summary>
public class UIHilight : MonoBehaviour
{
	public static UIHilight Instance;

	public UITexture DynamicTexture;

	public QuestTaskDescriptor.UIHilightedElementTypes HilightedElementType { get; private set; }
	public QuestTaskDescriptor.UIHilightTypes HilightType { get; private set; }
	public int TargetID { get; private set; }

	private float removalTime;

	/// <summary>
	/// Shows the hilight of the element (replacing the one shown); targetID picks among several such
	/// elements (e.g. the belt slot holding that item), -1 for none.
	/// </summary>
	public static void AddToScene(QuestTaskDescriptor.UIHilightedElementTypes elementType, QuestTaskDescriptor.UIHilightTypes hilightType,
								  int targetID = -1, float duration = 0.0f)
	{
		RemoveFromScene();
		GameObject parent = UICamera.list.size > 0 ? UICamera.list[0].CachedGameObject : null;
		GameObject hilightObject = parent != null ? NGUITools.AddChild(parent) : new GameObject();
		hilightObject.name = "UIHilight";
		UIHilight hilight = hilightObject.AddComponent<UIHilight>();
		hilight.HilightedElementType = elementType;
		hilight.HilightType = hilightType;
		hilight.TargetID = targetID;
		hilight.removalTime = duration > 0.0f ? Time.realtimeSinceStartup + duration : 0.0f;
		UI.LoadDynamicTexture(hilight.DynamicTexture, "/Hilights/" + hilightType.ToString().ToLowerInvariant());
	}

	public static void RemoveFromScene()
	{
		if (Instance != null)
		{
			Destroy(Instance.gameObject);
			Instance = null;
		}
	}

	private void Awake()
	{
		if (DynamicTexture == null)
		{
			DynamicTexture = gameObject.AddComponent<UITexture>();
		}
		Instance = this;
	}

	private void Update()
	{
		if (removalTime != 0.0f && Time.realtimeSinceStartup >= removalTime)
		{
			RemoveFromScene();
		}
	}

	private void OnDestroy()
	{
		UITexturesManager.Unload(DynamicTexture);
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
