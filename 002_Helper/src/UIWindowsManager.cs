/*
 * Keeps the open UI windows as a stack whose top is the active window, plus a queue of hidden
 * windows and a queue of pending open, close, hide and restore tasks. OpenWindow loads a prefab
 * from Resources and starts its opening animation; in single-visible mode a window not in the
 * topmost set is queued instead, while the current top is hidden. Windows report finished
 * animations through ReportWindowAnimationFinish. It updates the stack, unloads atlases and
 * destroys closed windows, restores a hidden window when the stack empties, and calls processTasks
 * to run the next queued task. When none remain, the one-shot OnAnimationsEnd callback fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UIWindowsManager
{
	/// <summary>
	/// A deferred window operation: openings use windowType and customSound, and the other actions
	/// use windowInstance.
	/// </summary>
	internal struct QueuedTask
	{
		public UIWindow.AnimationActions animationAction;

		public UIWindow.AnimationTypes animationType;

		public UIWindow windowInstance;

		public AudioClip customSound;

		public Type windowType;
	}

	/// <summary>
	/// Pending tasks. processTasks takes them with Pop, so the most recently queued task runs
	/// first.
	/// </summary>
	private static BetterList<UIWindowsManager.QueuedTask> queuedTasks;

	/// <summary>
	/// Windows hidden to make room for another. The last entry is restored first when the stack
	/// empties.
	/// </summary>
	private static BetterList<UIWindow> hiddenWindowsQueue;

	private static BetterList<UIWindow> windowsStack;

	/// <summary>
	/// When true, opening a window whose type is not in TopMostWindowTypes hides the current top
	/// window first.
	/// </summary>
	public static bool SingleVisibleWindowMode;

	/// <summary>
	/// When true, the open and close animation guards are skipped, processTasks waits until no
	/// stacked window is animating, and any stacked window may be closed.
	/// </summary>
	public static bool ConcurrentMode;

	/// <summary>
	/// One-shot callback that processTasks invokes once no task is pending. It is cleared before
	/// the call, so the callback can set a new one.
	/// </summary>
	public static Action OnAnimationsEnd;

	/// <summary>
	/// Window types that open over the current top without hiding it in single-visible mode.
	/// </summary>
	private static HashSet<Type> TopMostWindowTypes;

	public static UIShadowPanel ShadowPanel
	{
		get;
		private set;
	}

	public static UIWindow TopWindow
	{
		get
		{
			// BetterList.Peek returns the last stacked window, or null when the stack is empty.
			return windowsStack.Peek();
		}
	}

	public static bool IsAnimating
	{
		get
		{
			// True while the top window animates or any task is still queued, so the back button
			// ignores presses until all queued work has run.
			return (TopWindow != null && TopWindow.IsAnimating) || queuedTasks.size > 0;
		}
	}

	public static bool IsStackEmpty
	{
		get
		{
			return TopWindow == null && windowsStack.size == 0;
		}
	}

	static UIWindowsManager()
	{
		queuedTasks = new BetterList<UIWindowsManager.QueuedTask>();
		hiddenWindowsQueue = new BetterList<UIWindow>();
		windowsStack = new BetterList<UIWindow>();
		SingleVisibleWindowMode = true;
		ConcurrentMode = false;
		TopMostWindowTypes = new HashSet<Type>
		{
			typeof(UIInfoBox),
			typeof(UIMessageBox),
			typeof(SettingsWindow),
			typeof(IntroWindow),
			typeof(SkillInfoWindow),
			typeof(HelpWindow),
			typeof(AmountSelectorWindow),
			typeof(IngredientsWindow),
			typeof(SetInfoWindow),
			typeof(ItemInfoWindow),
			typeof(WeaponInfoWindow),
			typeof(PersonaSelectionWindow),
			typeof(ResurrectionWindow),
			typeof(UIIngameMenuWindow),
			typeof(UIIngameMenuWindow_PC),
			typeof(MagicBoxWindow),
			typeof(MagicBoxReportWindow)
		};
	}

	public static void Initialize()
	{
	}

	/// <summary>
	/// Searches from the top of the stack down, so the most recently opened match wins. Hidden
	/// windows are not searched, and null is returned when nothing matches.
	/// </summary>
	public static T GetOpenedWindow<T>() where T : UIWindow
	{
		Type windowType = typeof(T);
		for (int i = windowsStack.size - 1; i >= 0; i--)
		{
			UIWindow uIWindow = windowsStack.buffer[i];
			if (uIWindow.GetWindowType() == windowType)
			{
				return (T)((object)uIWindow);
			}
		}
		return (T)((object)null);
	}

	public static T OpenWindow<T>(UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.RANDOM, AudioClip customSound = null, bool bAllowQueue = false) where T : UIWindow
	{
		return (T)((object)UIWindowsManager.OpenWindow(typeof(T), animationType, customSound, bAllowQueue));
	}

	public static UIWindow OpenWindow(Type windowType, UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.RANDOM, AudioClip customSound = null, bool bAllowQueue = false)
	{
		// Outside concurrent mode only one animation runs at a time. With bAllowQueue the request
		// is deferred and replayed by processTasks; otherwise it is dropped with a warning. Both
		// paths return null.
		if (!UIWindowsManager.ConcurrentMode && TopWindow != null && TopWindow.IsAnimating)
		{
			if (bAllowQueue)
			{
				UIWindowsManager.queueTask(UIWindow.AnimationActions.WINDOW_OPENING, animationType, null, windowType, customSound);
			}
			else
			{
				UnityEngine.Debug.LogWarning("Can't open window when animation is in progress. Window type: " + windowType);
			}
			return null;
		}
		// This open is queued and the top window hidden. It runs from processTasks once the hide
		// animation reports completion (at once for NONE), so the caller gets null here even though
		// the window will appear.
		if (UIWindowsManager.SingleVisibleWindowMode && TopWindow != null && !UIWindowsManager.TopMostWindowTypes.Contains(windowType))
		{
			UIWindowsManager.queueTask(UIWindow.AnimationActions.WINDOW_OPENING, animationType, null, windowType, customSound);
			UIWindowsManager.HideWindow(TopWindow);
			return null;
		}
		// The prefab path is the type name under UI/Windows; for example, SurvivalWindow on a
		// phone resolution loads "UI/Windows/SurvivalWindow_Phones".
		string str = "UI/Windows/" + windowType.ToString();
		if (windowType == typeof(SurvivalWindow))
		{
			bool bIsPhoneAspectRatio;
			if (Useful.IsPhoneResolution(out bIsPhoneAspectRatio))
			{
				str += "_Phones";
			}
		}
		GameObject gameObject = Resources.Load<GameObject>(str);
		if (gameObject == null)
		{
			UnityEngine.Debug.LogError("Warning! UI window prefab " + str + " was not found!");
			return null;
		}
		// Releases buttons still held down before the new window appears, and removes null entries
		// from the pressed list.
		for (int i = 0; i < UICustomButton.CurrentPressedButtons.size; i++)
		{
			UICustomButton uICustomButton = UICustomButton.CurrentPressedButtons.buffer[i];
			if (!(uICustomButton == null))
			{
				uICustomButton.UnPress();
			}
			else
			{
				UICustomButton.CurrentPressedButtons.RemoveAt(i);
			}
			i--;
		}
		// The window is parented under the first UI camera and pushed before its animation starts,
		// so it is already TopWindow while it opens.
		UIWindow uIWindow = UI.AddUIObject<UIWindow>(UICamera.list[0].CachedGameObject, gameObject);
		windowsStack.Add(uIWindow);
		UIWindowsManager.startAnimation(uIWindow, UIWindow.AnimationActions.WINDOW_OPENING, animationType);
		// IntroWindow opens silently; otherwise a custom clip takes precedence over the default
		// opening sound.
		if ((UISounds.Instance.WindowOpening != null || customSound != null) && windowType != typeof(IntroWindow))
		{
			NGUITools.PlaySound((!(customSound != null)) ? UISounds.Instance.WindowOpening : customSound, 1f, 1f);
		}
		return uIWindow;
	}

	public static bool CloseWindow(UIWindow windowInstance, UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.RANDOM, bool bAllowQueue = false)
	{
		if (!UIWindowsManager.ConcurrentMode && TopWindow != null && TopWindow.IsAnimating)
		{
			if (bAllowQueue)
			{
				UIWindowsManager.queueTask(UIWindow.AnimationActions.WINDOW_CLOSURE, animationType, windowInstance, null, null);
			}
			else
			{
				UnityEngine.Debug.LogWarning("Can't close window when animation is in progress. Window type: " + windowInstance.GetWindowType());
			}
			return false;
		}
		// Outside concurrent mode only the top window may close, because the finish report pops
		// the stack top rather than searching for the instance.
		if (!UIWindowsManager.ConcurrentMode)
		{
			if (windowInstance == null || TopWindow != windowInstance)
			{
				UnityEngine.Debug.LogError("Logic error - only top most window can be closed. Window type: " + ((windowInstance != null) ? windowInstance.GetWindowType() : null));
				return false;
			}
		}
		UIWindowsManager.startAnimation(windowInstance, UIWindow.AnimationActions.WINDOW_CLOSURE, animationType);
		return true;
	}

	private static bool HideWindow(UIWindow windowInstance)
	{
		// An ItemInfoWindow at the end of the hidden queue is kept at the end, so it is restored
		// first. For example, queue [A, Info] hiding B becomes [A, B, Info].
		if (hiddenWindowsQueue.size > 0 && hiddenWindowsQueue[hiddenWindowsQueue.size - 1].GetWindowType() == typeof(ItemInfoWindow))
		{
			UIWindow item = hiddenWindowsQueue.Pop();
			hiddenWindowsQueue.Add(windowInstance);
			hiddenWindowsQueue.Add(item);
		}
		else
		{
			hiddenWindowsQueue.Add(windowInstance);
		}
		// The stack is popped only when the hiding animation reports completion, and that report
		// then lets the queued opening run.
		UIWindowsManager.startAnimation(windowInstance, UIWindow.AnimationActions.WINDOW_HIDING, windowInstance.CurrentAnimationType);
		return true;
	}

	private static bool RestoreWindow(UIWindow windowInstance)
	{
		// A restored window is pushed back on the stack before its animation and reuses the
		// animation type it last used.
		windowsStack.Add(windowInstance);
		UIWindowsManager.startAnimation(windowInstance, UIWindow.AnimationActions.WINDOW_RESTORING, windowInstance.CurrentAnimationType);
		return true;
	}

	public static void CloseTopWindow(UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.RANDOM)
	{
		if (TopWindow != null)
		{
			TopWindow.Close(animationType);
		}
	}

	/// <summary>
	/// Hidden windows are destroyed at once along with their atlases. Stacked windows are queued
	/// for closure and then run one at a time through the finish reports.
	/// </summary>
	public static void CloseAllWindows(UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.RANDOM, bool bAnimateFirstWindowOnly = true)
	{
		if (IngameMenuController.Instance != null)
		{
			UnityEngine.Object.Destroy(IngameMenuController.Instance.CachedGameObject);
		}
		for (int i = 0; i < hiddenWindowsQueue.size; i++)
		{
			UIWindow uIWindow = hiddenWindowsQueue.buffer[i];
			for (int j = 0; j < uIWindow.AtlasesToUnload.Length; j++)
			{
				UIAtlas uIAtlas = uIWindow.AtlasesToUnload[j];
				Resources.UnloadAsset(uIAtlas.texture);
				Resources.UnloadAsset(uIAtlas.spriteMaterial);
			}
			UnityEngine.Object.Destroy(uIWindow.CachedGameObject);
		}
		hiddenWindowsQueue.Clear();
		for (int k = 0; k < windowsStack.size; k++)
		{
			UIWindow buffer = windowsStack.buffer[k];
			// With bAnimateFirstWindowOnly, only index 0, the bottom window, keeps the animation.
			// Because Pop takes the last task first, windows close from the top down and the
			// bottom one animates last.
			UIWindow.AnimationTypes animationType2 = (!bAnimateFirstWindowOnly || k == 0) ? animationType : UIWindow.AnimationTypes.NONE;
			UIWindowsManager.queueTask(UIWindow.AnimationActions.WINDOW_CLOSURE, animationType2, buffer, null, null);
		}
		UIWindowsManager.processTasks();
	}

	/// <summary>
	/// Does nothing while input is blocked, an animation or queued task is pending, or an
	/// advertisement is showing. A non-embedded top window handles the press itself; otherwise the
	/// user is asked whether to quit.
	/// </summary>
	public static void OnAndroidBackButtonClick()
	{
		if (UI.IsInputBlocked || UIWindowsManager.IsAnimating)
		{
			return;
		}
		if (GameLauncher.IsAdvertisementBeingShown)
		{
			return;
		}
		if (TopWindow != null && !TopWindow.IsEmbedded())
		{
			TopWindow.OnAndroidBackButtonClick();
		}
		else
		{
			UIMessageBoxSettings uIMessageBoxSettings = new UIMessageBoxSettings();
			uIMessageBoxSettings.Mode = UIMessageBox.Modes.YES_NO;
			uIMessageBoxSettings.Message = Locale.Instance.Get("UI/BackButtonQuitProposal", null);
			uIMessageBoxSettings.LeftButtonText = Locale.Instance.Get("UI/Global/No", null);
			uIMessageBoxSettings.RightButtonText = Locale.Instance.Get("UI/Global/Yes", null);
			uIMessageBoxSettings.OnRightButtonClick = delegate
			{
				Application.Quit();
			};
			UIMessageBox.Show(uIMessageBoxSettings);
		}
	}

	private static void queueTask(UIWindow.AnimationActions animationAction, UIWindow.AnimationTypes animationType, UIWindow windowInstance, Type windowType, AudioClip customSound = null)
	{
		UIWindowsManager.QueuedTask item;
		item.animationAction = animationAction;
		item.animationType = animationType;
		item.windowInstance = windowInstance;
		item.windowType = windowType;
		item.customSound = customSound;
		queuedTasks.Add(item);
	}

	/// <summary>
	/// Runs at most one task per call, and the rest follow as each started animation reports its
	/// finish. Tasks are replayed with bAllowQueue false, so one that fails the animation or
	/// top-window checks is logged and discarded rather than requeued.
	/// </summary>
	private static void processTasks()
	{
		if (!UIWindowsManager.ConcurrentMode && TopWindow != null && TopWindow.IsAnimating)
		{
			return;
		}
		if (UIWindowsManager.ConcurrentMode)
		{
			for (int i = 0; i < windowsStack.size; i++)
			{
				UIWindow uIWindow = windowsStack.buffer[i];
				if (uIWindow.IsAnimating)
				{
					return;
				}
			}
		}
		if (queuedTasks.size == 0)
		{
			if (UIWindowsManager.OnAnimationsEnd != null)
			{
				Action onAnimationsEnd = UIWindowsManager.OnAnimationsEnd;
				UIWindowsManager.OnAnimationsEnd = null;
				onAnimationsEnd();
			}
			return;
		}
		UIWindowsManager.QueuedTask queuedTask = queuedTasks.Pop();
		switch (queuedTask.animationAction)
		{
		case UIWindow.AnimationActions.WINDOW_CLOSURE:
			UIWindowsManager.CloseWindow(queuedTask.windowInstance, queuedTask.animationType, false);
			break;
		case UIWindow.AnimationActions.WINDOW_OPENING:
			UIWindowsManager.OpenWindow(queuedTask.windowType, queuedTask.animationType, queuedTask.customSound, false);
			break;
		case UIWindow.AnimationActions.WINDOW_HIDING:
			UIWindowsManager.HideWindow(queuedTask.windowInstance);
			break;
		case UIWindow.AnimationActions.WINDOW_RESTORING:
			UIWindowsManager.RestoreWindow(queuedTask.windowInstance);
			break;
		}
	}

	private static void startAnimation(UIWindow windowInstance, UIWindow.AnimationActions animationAction, UIWindow.AnimationTypes animationType)
	{
		// Input stays blocked from here until ReportWindowAnimationFinish clears it.
		UI.IsInputBlocked = true;
		windowInstance.StartAnimation(animationAction, animationType);
	}

	/// <summary>
	/// Drops a destroyed window from the stack and the hidden queue, then unloads its atlases. Each
	/// list loses at most its first match.
	/// </summary>
	public static void OnWindowDestroy(UIWindow window)
	{
		for (int i = 0; i < windowsStack.size; i++)
		{
			UIWindow uIWindow = windowsStack.buffer[i];
			if (uIWindow == window)
			{
				windowsStack.RemoveAt(i);
				break;
			}
		}
		for (int j = 0; j < hiddenWindowsQueue.size; j++)
		{
			UIWindow uIWindow2 = hiddenWindowsQueue.buffer[j];
			if (uIWindow2 == window)
			{
				hiddenWindowsQueue.RemoveAt(j);
				break;
			}
		}
		for (int k = 0; k < window.AtlasesToUnload.Length; k++)
		{
			UIAtlas uIAtlas = window.AtlasesToUnload[k];
			Resources.UnloadAsset(uIAtlas.texture);
			Resources.UnloadAsset(uIAtlas.spriteMaterial);
		}
	}

	/// <summary>
	/// Called when a window's animation ends. A closure removes the window (the top in normal mode,
	/// by reference in concurrent mode), unloads its atlases, destroys it, and restores the newest
	/// hidden window if the stack is now empty.
	/// </summary>
	public static void ReportWindowAnimationFinish(UIWindow windowInstance, UIWindow.AnimationActions animationAction)
	{
		UI.IsInputBlocked = false;
		if (animationAction == UIWindow.AnimationActions.WINDOW_CLOSURE)
		{
			if (UIWindowsManager.ConcurrentMode)
			{
				windowsStack.Remove(windowInstance);
			}
			else
			{
				windowsStack.Pop();
			}
			for (int i = 0; i < windowInstance.AtlasesToUnload.Length; i++)
			{
				UIAtlas uIAtlas = windowInstance.AtlasesToUnload[i];
				Resources.UnloadAsset(uIAtlas.texture);
				Resources.UnloadAsset(uIAtlas.spriteMaterial);
			}
			UnityEngine.Object.Destroy(windowInstance.CachedGameObject);
			if (UIWindowsManager.SingleVisibleWindowMode && windowsStack.size == 0 && hiddenWindowsQueue.size > 0)
			{
				UIWindow windowInstance2 = hiddenWindowsQueue.Pop();
				UIWindowsManager.RestoreWindow(windowInstance2);
			}
		}
		else if (animationAction == UIWindow.AnimationActions.WINDOW_HIDING)
		{
			// HideWindow is only started on TopWindow, so popping the top removes the window that
			// was just hidden.
			windowsStack.Pop();
		}
		else if (!UIWindowsManager.ConcurrentMode && windowsStack.size > 1)
		{
			UIWindow uIWindow = windowsStack[windowsStack.size - 2];
			if (uIWindow == null)
			{
				UnityEngine.Debug.LogWarning("Weird UI manager issue - underlying window is null...");
			}
		}
		UIWindowsManager.processTasks();
	}

	/// <summary>
	/// Builds a disabled, hidden camera that is not saved with the scene.
	/// </summary>
	private static Camera createUtilityCamera()
	{
		GameObject gameObject = new GameObject("UIWindowsManagerUtilityCamera");
		Camera camera = gameObject.AddComponent<Camera>();
		camera.hideFlags = HideFlags.HideAndDontSave;
		camera.enabled = false;
		return camera;
	}
}
