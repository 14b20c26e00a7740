/*
 * Updates the current player's statistic counters on game events. For completed quest tasks in
 * story modes, it also sends an analytics event to AppsFlyer and AppMetrica carrying the task's
 * identifier string.
 */
using CommonNetwork;

public class Statistics
{
	public static void OnNewSession()
	{
		GameClient.player.PlayerStatistics.GameSessionsCount++;
	}

	public static void OnCompletedMainTask( QuestTaskData quest )
	{
		GameClient.player.PlayerStatistics.TotalCompletedMainTasks++;
		// In a story mode the event name depends on the current game mode, and a mode not listed
		// gets an empty name but is still reported.
		if (GlobalPlayerData.S.IsStoryMode())
		{
			string text = string.Empty;
			switch (GlobalPlayerData.S.CurrentGameMode)
			{
			case GameModes.STORY:
				text = "Story quest completion";
				break;
			case GameModes.STORY2:
				text = "Story2 quest completion";
				break;
			case GameModes.TUTORIAL:
				text = "Tutorial quest completion";
				break;
			default:
				text = string.Empty;
				break;
			}
			string value = QuestTaskIdentifiers.S.GetValue(quest.ID);
			AppsFlyer.TrackEvent(text, value);
			// TempMap is a shared dictionary, so it is cleared before each event to drop keys left
			// from the previous report.
			AppMetrica.TempMap.Clear();
			AppMetrica.TempMap.Add("ID", value);
			AppMetrica.Instance.ReportEvent(text, AppMetrica.TempMap);
		}
	}

	public static void OnCompletedOptionalTask( QuestTaskData quest )
	{
		GameClient.player.PlayerStatistics.TotalCompletedOptionalTasks++;
		// Optional tasks are reported only in STORY2, regardless of IsStoryMode.
		if (GlobalPlayerData.S.CurrentGameMode == GameModes.STORY2)
		{
			string evname = "Story2 optional quest completion";
			string value = QuestTaskIdentifiers.S.GetValue(quest.ID);
			AppsFlyer.TrackEvent(evname, value);
			AppMetrica.TempMap.Clear();
			AppMetrica.TempMap.Add("ID", value);
			AppMetrica.Instance.ReportEvent(evname, AppMetrica.TempMap);
		}
	}

	public static void OnAchievement()
	{
		GameClient.player.PlayerStatistics.TotalAchievements++;
	}

	public static void OnDaySurvived()
	{
	}
}
