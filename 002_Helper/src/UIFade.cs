using UnityEngine;

/// <summary>
/// A black screen that fades in over FadeDuration seconds of real time and then covers everything,
/// e.g. while the next level loads (it goes with the scene).
/// </summary>
public class UIFade : MonoBehaviour
{
	public float FadeDuration = 0.5f;

	private static UIFade instance;

	private UITexture texture;
	private float startTime;

	/// <summary>
	/// Puts the fade on the UI (restarting it if one is there already).
	/// </summary>
	public static void AddToScene()
	{
		if (instance == null)
		{
			GameObject parent = UICamera.list.size > 0 ? UICamera.list[0].CachedGameObject : null;
			GameObject fadeObject = parent != null ? NGUITools.AddChild(parent) : new GameObject();
			fadeObject.name = "UIFade";
			instance = fadeObject.AddComponent<UIFade>();
		}
		instance.startTime = Time.realtimeSinceStartup;
		instance.apply(0.0f);
	}

	private void Awake()
	{
		texture = gameObject.AddComponent<UITexture>();
		texture.color = Color.black;
		texture.depth = 1000;
		if (UIRoot.Root != null)
		{
			texture.width = UIRoot.Root.activeWidth;
			texture.height = UIRoot.Root.activeHeight;
		}
		startTime = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		apply(FadeDuration > 0.0f ? (Time.realtimeSinceStartup - startTime) / FadeDuration : 1.0f);
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private void apply(float progress)
	{
		texture.alpha = Mathf.Clamp01(progress);
	}
}
