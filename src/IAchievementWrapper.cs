/// <summary>
/// An achievement/leaderboard plugin. Achievement index 0..18; leaderboard index 0..7 = city index,
/// 8 = endless easy, 9 = endless normal.
/// </summary>
internal interface IAchievementWrapper
{
	void Initialize(ISocialPluginWithLeaderboardAndAchievementsConfig config);
	bool _ConnectToSocialPlugin();
	void _ReAuthenticate();
	bool _IsUserAuthenticated();
	bool IsAvailable();
	void ReportScore(int score, int index);
	void _ReportAchievement(int index, float progress);
	void _ResendAchievements();
	void _ResendScore();
	void _ShowAchievements();
	void _ShowLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope scope, int index);
	void ShowDashboard();
}
