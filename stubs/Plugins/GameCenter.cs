// Stand-in for the Game Center plugin (iOS binding, its event manager and the leaderboard time
// scope). iOS only: never created on Android; it compiles and answers "not available".
using System;
using UnityEngine;

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public static class GameCenterBinding
{
	/// <summary>
	/// Always false here, and every call below only logs, whereas the iOS plugin asks the device
	/// and talks to Game Center.
	/// </summary>
	public static bool isGameCenterAvailable() { return false; }
	public static bool isPlayerAuthenticated() { return false; }
	public static void authenticateLocalPlayer() { NotAvailable(); }
	public static void reportScore(long score, string leaderboardId) { NotAvailable(); }
	public static void reportAchievement(string achievementId, float percentComplete) { NotAvailable(); }
	public static void getAchievements() { NotAvailable(); }
	public static void showAchievements() { NotAvailable(); }
	public static void showLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope scope, string category) { NotAvailable(); }

	static void NotAvailable() { Debug.Log("Game Center: not available"); }
}

#pragma warning disable 67 // raised by the real plugin only
public static class GameCenterManager
{
	public static event Action playerAuthenticated;
	public static event Action<string> reportAchievementFinished;
	public static event Action<string> reportScoreFinished;
	public static event Action<string> loadAchievementsFailed;
	public static event Action<string> playerFailedToAuthenticate;
	public static event Action<string> reportAchievementFailed;
	public static event Action<string> reportScoreFailed;
}
#pragma warning restore 67
