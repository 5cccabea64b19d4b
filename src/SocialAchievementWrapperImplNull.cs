/*
 * Answers every connection, authentication and availability query with false and turns each
 * report, resend or show call into a log line. The score, achievement and leaderboard logs read
 * the internal ident from the tables filled by Initialize, so Initialize must run first.
 */
using UnityEngine;

/// <summary>
/// The "None" achievement plugin: nothing to connect to, every report or dashboard only logs.
/// </summary>
internal class SocialAchievementWrapperImplNull : SocialAchievementBase, IAchievementWrapper
{
	public bool _ConnectToSocialPlugin()
	{
		return false;
	}

	public void _ReAuthenticate()
	{
		Debug.Log("no achievement plugin: nothing to authenticate at");
	}

	public bool _IsUserAuthenticated()
	{
		return false;
	}

	public bool IsAvailable()
	{
		return false;
	}

	public void ReportScore(int score, int index)
	{
		// index must lie within the loaded leaderboard rows; an index past them throws
		// ArgumentOutOfRangeException instead of logging.
		Debug.Log("no achievement plugin: score " + score + " for leaderboard " + LeaderBoardIds[index].internalIdent + " not reported");
	}

	public void _ReportAchievement(int index, float progress)
	{
		Debug.Log("no achievement plugin: achievement " + AchievementsIds[index].internalIdent + " not reported");
	}

	public void _ResendAchievements()
	{
		Debug.Log("no achievement plugin: no achievements to resend");
	}

	public void _ResendScore()
	{
		Debug.Log("no achievement plugin: no scores to resend");
	}

	public void _ShowAchievements()
	{
		Debug.Log("no achievement plugin: no achievements to show");
	}

	public void _ShowLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope scope, int index)
	{
		Debug.Log("no achievement plugin: no leaderboard " + LeaderBoardIds[index].internalIdent + " to show");
	}

	public void ShowDashboard()
	{
		Debug.Log("no achievement plugin: no dashboard to show");
	}
}
