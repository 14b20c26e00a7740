using System;
using UnityEngine;

/// <summary>
/// A quick-time event on screen (fighting off a mob, or finishing a craft). Button mashing: a
/// button shows for a moment at regular intervals and must be pressed while shown; swipes: a
/// swipe must be made within its time limit. Enough hits win, too many misses lose, Escape gives
/// up. The result goes to OnQTEEnd, then the event removes itself.
/// </summary>
public class QTEController : CachedMonoBehaviour
{
	public enum QTEResult
	{
		SUCCESS = 0,
		FAILURE = 1,
		CANCELLED = 2
	}

	public static QTEController Instance;
	public static RecipeData LinkedRecipe;
	public static Action<QTEResult> OnQTEEnd;

	private QTEModes mode;
	private float nextPromptTime;
	private float promptEndTime;
	private int hits;
	private int misses;
	private int goal;
	private int failuresLimit;
	private float delay;
	private float visibilityTime;

	public static void AddToScene(QTEModes mode = QTEModes.BUTTON_MASHING)
	{
		if (Instance != null)
			return;
		GameObject go = new GameObject("QTEController");
		QTEController controller = go.AddComponent<QTEController>();
		controller.setMode(mode);
	}

	private void setMode(QTEModes newMode)
	{
		mode = newMode;
		GameSettings settings = GameSettings.S;
		float initialDelay;
		switch (mode)
		{
			case QTEModes.ADVANCED_BUTTON_MASHING:
				goal = settings.QTEAdvancedButtonMashingGoal;
				failuresLimit = settings.QTEAdvancedButtonMashingFailuresLimit;
				delay = settings.QTEAdvancedButtonMashingDelay;
				visibilityTime = settings.QTEAdvancedButtonMashingButtonVisibilityTime;
				initialDelay = settings.QTEAdvancedButtonMashingInitialDelay;
				break;
			case QTEModes.SWIPE_GESTURES:
				goal = settings.QTESwipeGesturesGoal;
				failuresLimit = settings.QTESwipeGesturesFailuresLimit;
				delay = settings.QTESwipeGesturesDelay;
				visibilityTime = settings.QTESwipeGesturesSwipeTimeLimit;
				initialDelay = settings.QTESwipeGesturesInitialDelay;
				break;
			default:
				goal = settings.QTEButtonMashingGoal;
				failuresLimit = settings.QTEButtonMashingFailuresLimit;
				delay = settings.QTEButtonMashingDelay;
				visibilityTime = settings.QTEButtonMashingButtonVisibilityTime;
				initialDelay = settings.QTEButtonMashingInitialDelay;
				break;
		}
		goal = Mathf.Max(1, goal);
		failuresLimit = Mathf.Max(1, failuresLimit);
		nextPromptTime = Time.time + initialDelay;
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
		LinkedRecipe = null;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			finish(QTEResult.CANCELLED);
			return;
		}

		if (promptEndTime == 0f)
		{
			if (Time.time >= nextPromptTime)
				promptEndTime = Time.time + visibilityTime;
			return;
		}

		bool bPressed = Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space);
		if (bPressed)
			hits++;
		else if (Time.time >= promptEndTime)
			misses++;
		else
			return;

		promptEndTime = 0f;
		nextPromptTime = Time.time + delay;
		if (hits >= goal)
			finish(QTEResult.SUCCESS);
		else if (misses >= failuresLimit)
			finish(QTEResult.FAILURE);
	}

	private void finish(QTEResult result)
	{
		Action<QTEResult> callback = OnQTEEnd;
		OnQTEEnd = null;
		if (callback != null)
			callback(result);
		// A mob's attack event is ended by the player leaving QTE mode, which removes this object;
		// a lost fight kills the player.
		if (callback == null && FPSPlayer.Instance != null && FPSPlayer.Instance.QTEMode)
		{
			if (result == QTEResult.FAILURE)
				FPSPlayer.Instance.Annihilate();
			FPSPlayer.Instance.QTEMode = false;
		}
		else
		{
			Destroy(CachedGameObject);
		}
	}
}
