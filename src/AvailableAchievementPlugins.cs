/// <summary>
/// Achievement/leaderboard plugins. Names are stored in PlayerPrefs "selected_achievement_plugin".
/// </summary>
enum AvailableAchievementPlugins
{
	OpenFeintNonHD,
	OpenFeintHD,
	GameCenter,
	None
}
