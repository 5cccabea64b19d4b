// Stand-in for the OpenFeint SDK (leaderboards and achievements): the iOS plugin API `OpenFeint`
// (compile-only here: not approved, offline), its callback hub Gree.Unity.CallbackFetcherOpenFeint and
// the Android facade: a local player that logs in on Init, keeps what is submitted and prints dashboards.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class OpenFeint
{
	public enum eDashboardPage { ACHIEVEMENTS }

	public static bool hasUserApprovedFeint { get { return false; } }
	public static bool isOnline { get { return false; } }

	public static void PresentUserFeintApprovalModal() { Debug.Log("OpenFeint (iOS): not available"); }
	public static void SubmitHighScore(long score, long leaderboardId) { Debug.Log("OpenFeint (iOS): not available, score not submitted"); }
	public static void LaunchDashboard() { Debug.Log("OpenFeint (iOS): not available"); }
	public static void LaunchDashboard(eDashboardPage page) { Debug.Log("OpenFeint (iOS): not available"); }
	public static void LaunchDashboardWithLeaderboardID(long id) { Debug.Log("OpenFeint (iOS): not available"); }
	public static void UnlockAchievement(long id) { Debug.Log("OpenFeint (iOS): not available, achievement not unlocked"); }
}

namespace Gree.Unity
{
#pragma warning disable 67 // raised by the real SDK only
	public static class CallbackFetcherOpenFeint
	{
		public static event Action<string> OnUserLoggedInToOF;
		public static event Action<string> OnUserLoggedOutOfOF;
		public static event Action<bool> OnChallengeResultSubmitted;
		public static event Action<bool> OnHighScoreSubmitted;
		public static event Action<bool> OnAchievementUnlocked;

		internal static void RaiseUserLoggedIn(string userId) { if (OnUserLoggedInToOF != null) OnUserLoggedInToOF(userId); }
		internal static void RaiseHighScoreSubmitted(bool result) { if (OnHighScoreSubmitted != null) OnHighScoreSubmitted(result); }
		internal static void RaiseAchievementUnlocked(bool result) { if (OnAchievementUnlocked != null) OnAchievementUnlocked(result); }
	}
#pragma warning restore 67
}

public class OpenFeintAndroidFacade
{
	const string PLAYER = "local_player";
	bool m_LoggedIn;
	readonly Dictionary<string, int> m_Scores = new Dictionary<string, int>();
	readonly SortedSet<int> m_Achievements = new SortedSet<int>();

	public bool isUserLoggedIn() { return m_LoggedIn; }

	public void Init(string appName, string appKey, string appSecret, string appId, int flags)
	{
		// Logs in at once, whatever the keys, and raises OnUserLoggedInToOF before Init returns,
		// whereas the real SDK logs in over the network and reports later.
		m_LoggedIn = true;
		Debug.Log("OpenFeint: " + PLAYER + " logged in");
		Gree.Unity.CallbackFetcherOpenFeint.RaiseUserLoggedIn(PLAYER);
	}

	// a leaderboard keeps the best score
	public void SubmitScore(string leaderboardId, int score)
	{
		int best;
		m_Scores[leaderboardId] = m_Scores.TryGetValue(leaderboardId, out best) ? Math.Max(best, score) : score;
		Debug.Log("OpenFeint: score " + score + " submitted to leaderboard " + leaderboardId);
		// Always reports true before returning, even offline; scores stay in this object only, the
		// best per leaderboard, so 120 then 90 leaves 120.
		Gree.Unity.CallbackFetcherOpenFeint.RaiseHighScoreSubmitted(true);
	}

	public void UnlockAchievement(int achievementId)
	{
		m_Achievements.Add(achievementId);
		Debug.Log("OpenFeint: achievement " + achievementId + " unlocked");
		Gree.Unity.CallbackFetcherOpenFeint.RaiseAchievementUnlocked(true);
	}

	public void LaunchAchievements()
	{
		Debug.Log("OpenFeint achievements of " + PLAYER + ": [" + string.Join(", ", m_Achievements) + "]");
	}

	public void LaunchDashboardWithLeaderboardID(string leaderboardId)
	{
		int best;
		Debug.Log("OpenFeint leaderboard " + leaderboardId + ": " + (m_Scores.TryGetValue(leaderboardId, out best) ? PLAYER + " " + best : "no scores"));
	}

	public void OpenDashboard()
	{
		Debug.Log("OpenFeint dashboard of " + PLAYER + ": scores [" + string.Join(", ", m_Scores.Select(s => s.Key + ":" + s.Value))
			+ "], achievements [" + string.Join(", ", m_Achievements) + "]");
	}
}
