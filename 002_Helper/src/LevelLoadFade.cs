using UnityEngine;

/// <summary>
/// A full-screen colour cover for scene changes, death and sleep. It fades the cover in, loads a
/// scene behind it and fades it out again, then removes itself. The cover survives the scene load.
/// Its state (colour and opacity) is kept; nothing is drawn here.
/// </summary>
public class LevelLoadFade : MonoBehaviour
{
	private enum States
	{
		IDLE,
		FADING_OUT,
		COVERED,
		FADING_IN,
	}

	private States state = States.IDLE;
	private Color fadeColor = Color.black;
	private float alpha;
	private float fadeLength;
	private float fadeStartAlpha;
	private float fadeTime;
	private bool bIgnoreTimeScale;
	private string levelToLoad;
	private bool bHoldCovered;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Covers the screen with the colour at once.
	/// </summary>
	public void ClearScreen(Color color)
	{
		fadeColor = color;
		alpha = 1f;
		state = States.COVERED;
	}

	/// <summary>
	/// Uncovers the screen over fadeLength seconds of real time, then removes the cover.
	/// </summary>
	public void FadeIn(float fadeLength)
	{
		startFade(States.FADING_IN, fadeLength, true);
	}

	/// <summary>
	/// Covers the screen over fadeLength seconds, then loads levelName (the current scene when
	/// empty) and uncovers it. With bHoldCovered the cover stays after fading and nothing is loaded
	/// until LoadLevel or FadeIn is called.
	/// </summary>
	public void FadeAndLoadLevel(Color color, float fadeLength, bool bIgnoreTimeScale, string levelName, bool bHoldCovered)
	{
		fadeColor = color;
		levelToLoad = levelName;
		this.bHoldCovered = bHoldCovered;
		startFade(States.FADING_OUT, fadeLength, bIgnoreTimeScale);
	}

	/// <summary>
	/// Loads a scene behind the cover at once, then uncovers the screen.
	/// </summary>
	public void LoadLevel(string levelName)
	{
		alpha = 1f;
		loadLevel(levelName);
	}

	private void startFade(States newState, float length, bool bRealTime)
	{
		state = newState;
		fadeLength = length;
		fadeStartAlpha = alpha;
		fadeTime = 0f;
		bIgnoreTimeScale = bRealTime;
		if (fadeLength <= 0f)
		{
			finishFade();
		}
	}

	private void loadLevel(string levelName)
	{
		string sceneName = string.IsNullOrEmpty(levelName) ? Application.loadedLevelName : levelName;
		Application.LoadLevel(sceneName);
		// The same length as the fade before the load, or a short one after an immediate load.
		startFade(States.FADING_IN, fadeLength > 0f ? fadeLength : 1f, bIgnoreTimeScale);
	}

	private void finishFade()
	{
		if (state == States.FADING_OUT)
		{
			alpha = 1f;
			state = States.COVERED;
			if (!bHoldCovered)
			{
				loadLevel(levelToLoad);
			}
		}
		else if (state == States.FADING_IN)
		{
			alpha = 0f;
			state = States.IDLE;
			Destroy(gameObject);
		}
	}

	private void Update()
	{
		if (state != States.FADING_OUT && state != States.FADING_IN)
		{
			return;
		}
		fadeTime += bIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float factor = Mathf.Clamp01(fadeTime / fadeLength);
		float targetAlpha = state == States.FADING_OUT ? 1f : 0f;
		alpha = Mathf.Lerp(fadeStartAlpha, targetAlpha, factor);
		if (factor >= 1f)
		{
			finishFade();
		}
	}
}
