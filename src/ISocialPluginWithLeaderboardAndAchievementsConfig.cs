/// <summary>
/// Config of an achievement plugin: credentials plus the resources holding the achievement and
/// leaderboard ids (see SocialAchievementBase).
/// </summary>
internal interface ISocialPluginWithLeaderboardAndAchievementsConfig : ISocialPluginConfig
{
	string PathAchievementFile { get; }
	string PathLeaderboardFile { get; }
}
