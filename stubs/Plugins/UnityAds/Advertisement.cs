// Replacement for Unity Ads (UnityEngine.Advertisements). No ad is ever shown here: no zone is ready unless a test
// says so, and a shown ad reports Skipped (next frame) unless a test set another result.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished,
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public enum DebugLevel
		{
			NONE = 0,
			ERROR = 1,
			WARNING = 2,
			INFO = 4,
			DEBUG = 8,
		}

		private static bool readyForTest;
		private static ShowResult resultForTest = ShowResult.Skipped;

		public static DebugLevel debugLevel = DebugLevel.NONE;

		// The calls are available on every platform here (they just never show anything).
		public static bool isSupported { get { return true; } }

		public static bool isInitialized { get; private set; }

		public static void Initialize(string appId, bool testMode = false)
		{
			isInitialized = true;
			Debug.Log("Unity Ads: initialized for game " + appId + (testMode ? " (test mode)" : "") + "; no ads are shown here");
		}

		public static bool IsReady(string zoneId = null)
		{
			return isInitialized && readyForTest;
		}

		// Reports the result through options.resultCallback on the next frame, as the real ad would after closing.
		public static void Show(string zoneId = null, ShowOptions options = null)
		{
			ShowResult result = resultForTest;
			Debug.Log("Unity Ads: show " + zoneId + " -> " + result);
			if (options == null || options.resultCallback == null)
				return;
			Action<ShowResult> callback = options.resultCallback;
			AdResultDispatcher.Post(delegate { callback(result); });
		}

		// Test hook: makes every zone ready (or not).
		public static void SetReadyForTest(bool ready)
		{
			readyForTest = ready;
		}

		// Test hook: the result shown ads report from now on (Skipped until a test changes it).
		public static void SetShowResultForTest(ShowResult result)
		{
			resultForTest = result;
		}
	}

	// Runs the ad callbacks on the next frame.
	internal class AdResultDispatcher : MonoBehaviour
	{
		private static AdResultDispatcher instance;
		private readonly List<Action> pending = new List<Action>();

		internal static void Post(Action action)
		{
			if (instance == null)
			{
				GameObject go = new GameObject("Unity Ads results");
				Object.DontDestroyOnLoad(go);
				instance = go.AddComponent<AdResultDispatcher>();
			}
			instance.pending.Add(action);
		}

		private void Update()
		{
			if (pending.Count == 0)
				return;
			Action[] actions = pending.ToArray();
			pending.Clear();
			foreach (Action action in actions)
				action();
		}
	}
}
