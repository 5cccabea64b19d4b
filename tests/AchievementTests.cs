using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("game state")]
public class AchievementTests
{
	/// <summary>
	/// Subclasses the null wrapper only to expose the counts of its AchievementsIds and
	/// LeaderBoardIds, which InitializeLoadsBothIdFiles checks after Initialize.
	/// </summary>
	class IdCounter : SocialAchievementWrapperImplNull
	{
		internal int Achievements => AchievementsIds.Count;
		internal int Leaderboards => LeaderBoardIds.Count;
	}

	public AchievementTests()
	{
		// xunit builds a new instance for each test, so this runs before every fact and every
		// theory case.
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
		// With no plugin, the calls only log, and the achievement key is never written to
		// PlayerPrefs.
		Assert.False(AchievementPluginMgr.SelectAchievementPlugin(AvailableAchievementPlugins.None));
		SocialAchievementBase.ShowAchievements();
		SocialAchievementBase.ReportAchievement(4, 100f);
		Assert.Equal(new[] { "no achievement plugin: no achievements to show", "no achievement plugin: achievement Achievements_4 not reported" }, Engine.Log);
		Assert.False(PlayerPrefs.HasKey("Achievements_4"));

		Engine.Log.Clear();
		// GameCenter is selected twice in a row and fails both times. Afterwards ShowAchievements
		// still takes the no-plugin path, as the last log line shows.
		Assert.False(AchievementPluginMgr.SelectAchievementPlugin(AvailableAchievementPlugins.GameCenter));
		Assert.False(AchievementPluginMgr.SelectAchievementPlugin(AvailableAchievementPlugins.GameCenter));
		SocialAchievementBase.ShowAchievements();
		Assert.Equal("no achievement plugin: no achievements to show", Engine.Log[Engine.Log.Count - 1]);
	}

	[Fact]
	public void ScoresReportedBeforeLoginAreKeptAndEveryStoredKeyIsSentAgain()
	{
		PlayerPrefs.DeleteAll();
		// Replaces DIContainer's private static m_OpenFeint by reflection with a new
		// OpenFeintAndroidFacade before the wrapper is built.
		typeof(DIContainer).GetField("m_OpenFeint", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new OpenFeintAndroidFacade());
		var openFeint = new SocialAchievementWrapperImplOpenFeintAndroid();
		openFeint.Initialize(new OpenFeintConfigNonHDImpl());
		// The score of 700 for board 9 is reported before any login, so no "OpenFeint: score" line
		// is logged yet. Achievements_4 is written straight into PlayerPrefs.
		openFeint.ReportScore(700, 9);
		PlayerPrefs.SetInt("Achievements_4", 1);
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith("OpenFeint: score"));

		// After _ReAuthenticate, each _ResendScore sends the kept 700 again, so two calls give two
		// lines for leaderboard 2009. The stored Achievements_4 key is sent as achievement 1004
		// only once, and 700 ends up under leaderboard_endless_normal.
		openFeint._ReAuthenticate();
		openFeint._ResendAchievements();
		openFeint._ResendScore();
		openFeint._ResendScore();
		Assert.Equal(2, Engine.Log.Count(l => l == "OpenFeint: score 700 submitted to leaderboard 2009"));
		Assert.Equal(new[] { "OpenFeint: achievement 1004 unlocked" }, Engine.Log.Where(l => l.StartsWith("OpenFeint: achievement")));
		Assert.Equal(700, PlayerPrefs.GetInt("leaderboard_endless_normal"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void InitializeLoadsBothIdFiles(bool hd)
	{
		var ids = new IdCounter();
		// Both configs give the same counts: 19 achievement ids and 10 leaderboard ids.
		ids.Initialize(hd ? new OpenFeintConfigHDImpl() : new NullAchievementSystemConfigImpl());
		Assert.Equal(19, ids.Achievements);
		Assert.Equal(10, ids.Leaderboards);
	}
}

/// <summary>Achievements and leaderboards played through the host and the OpenFeint stand-in.</summary>
public class AchievementHostTests
{
	[Fact]
	public void MainMenuButtonsSelectOpenFeintResendWhatIsStoredAndOpenTheDashboardAndTheChoiceStays()
	{
		string phone = Player.NewPhone();
		// Each prefs line holds a type letter, a key and a value, separated by tabs. The phone
		// starts with no plugin selected, Achievements_6 set, and 500 stored for
		// leaderboard_moscow.
		File.WriteAllLines(phone, new[] { "s\tselected_achievement_plugin\tNone", "i\tAchievements_6\t1", "i\tleaderboard_moscow\t500" });
		string output = Player.Play(phone, "wait 1", "tap MainMenu achievements");
		// start is everything logged before the first "> tap", which is the startup. With the
		// plugin set to None, startup does not touch OpenFeint.
		string start = output.Substring(0, output.IndexOf("> tap"));
		Assert.Contains("no achievement plugin: nothing to authenticate at", start);
		Assert.DoesNotContain("OpenFeint", start);
		Assert.Contains("---- INIT OpenFeint ----", output);
		// After the achievements tap, the stored keys show in the dashboard as a score of 500 on
		// board 2001 and achievement 1006.
		Assert.Contains("OpenFeint dashboard of local_player: scores [2001:500], achievements [1006]", output);

		// The second run on the same phone file logs in before any tap, so the OpenFeint choice
		// made in the first run was saved. In this run the score line and the dashboard line each
		// appear twice.
		output = Player.Play(phone, "wait 1", "tap MainMenu openfeint", "tap MainMenu highscores");
		start = output.Substring(0, output.IndexOf("> tap"));
		Assert.Contains("OpenFeint: local_player logged in", start);
		Assert.Equal(2, Regex.Matches(output, "OpenFeint: score 500 submitted to leaderboard 2001").Count);
		Assert.Equal(2, Regex.Matches(output, "OpenFeint dashboard of local_player: scores \\[2001:500\\], achievements \\[1006\\]").Count);
	}

	[Fact]
	public void PlayedStageReportsItsHighscoreAndAchievementAndTheResultsShowThem()
	{
		string phone = Player.NewPhone();
		File.WriteAllLines(phone, new[] { "i\tmax_combo\t15000" });
		// Runs the first start of Paris A and a clean run of it, both taken from StageTests, then
		// taps the stage menu's achievements and highscores buttons.
		string[] commands = StageTests.FirstStartOfParisA.Concat(StageTests.CleanParisA).Concat(new[] { "tap StageMenu achievements", "tap StageMenu highscores" }).ToArray();
		string output = Player.Play(phone, commands);
		// The score sent to leaderboard 2000 is read from the log. It must match the results
		// screen, the leaderboard view and the leaderboard_paris pref, and the trailing "\n" there
		// requires the value to end its line.
		string score = Regex.Match(output, "OpenFeint: score (\\d+) submitted to leaderboard 2000").Groups[1].Value;
		Assert.Contains("TextHighscore: " + score, Player.LastScreen(output));
		Assert.Contains("OpenFeint: achievement 1006 unlocked", output);
		Assert.Contains("OpenFeint achievements of local_player: [1006]", output);
		Assert.Contains("OpenFeint leaderboard 2000: local_player " + score, output);
		string prefs = File.ReadAllText(phone);
		Assert.Contains("i\tleaderboard_paris\t" + score + "\n", prefs);
		Assert.Contains("i\tAchievements_6\t", prefs);
	}
}
