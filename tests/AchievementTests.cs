using UnityEngine;
using Xunit;

[Collection("game state")]
public class AchievementTests
{
	class IdCounter : SocialAchievementWrapperImplNull
	{
		internal int Achievements => AchievementsIds.Count;
		internal int Leaderboards => LeaderBoardIds.Count;
	}

	public AchievementTests()
	{
		Engine.Reset();
	}

	[Fact]
	public void StaticCallsGoToTheActivePlugin()
	{
		Assert.True(AchievementPluginMgr.SelectAchievementPlugin(AvailableAchievementPlugins.OpenFeintNonHD));
		SocialAchievementBase.ReportAchievement(3, 100f);
		SocialAchievementBase.ShowLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope.AllTime, 9);
		SocialAchievementBase.ShowAchievements();
		Assert.Equal(100, PlayerPrefs.GetInt("Achievements_3"));
		Assert.Contains(Engine.Log, l => l.StartsWith("OpenFeint: achievement") && l.EndsWith("unlocked"));
		Assert.Contains(Engine.Log, l => l.StartsWith("OpenFeint leaderboard"));
		Assert.Contains(Engine.Log, l => l.StartsWith("OpenFeint achievements of"));

		Engine.Log.Clear();
		Assert.False(AchievementPluginMgr.SelectAchievementPlugin(AvailableAchievementPlugins.None));
		SocialAchievementBase.ShowAchievements();
		SocialAchievementBase.ReportAchievement(4, 100f);
		Assert.Equal(new[] { "no achievement plugin: no achievements to show", "no achievement plugin: achievement Achievements_4 not reported" }, Engine.Log);
		Assert.False(PlayerPrefs.HasKey("Achievements_4"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void InitializeLoadsBothIdFiles(bool hd)
	{
		var ids = new IdCounter();
		ids.Initialize(hd ? new OpenFeintConfigHDImpl() : new NullAchievementSystemConfigImpl());
		Assert.Equal(19, ids.Achievements);
		Assert.Equal(10, ids.Leaderboards);
	}
}
