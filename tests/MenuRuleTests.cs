/*
 * Checks the rules behind the statistics text and the language lookup by calling StatisticScript
 * and CH_LocaHelper directly, on prefs and player state cleared before each test. Figures
 * generates the right column anew on each call, so every prefs change shows in the next call.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules the statistics screen and the localised menus rest on.</summary>
[Collection("game state")]
public class MenuRuleTests
{
	static readonly string[] Cities = { "paris", "moscow", "tokyo", "sydney", "rio_de_janeiro", "san_francisco", "new_york", "london" };

	public MenuRuleTests()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		SingletonPlayer.Instance.Clear();
		CH_LocaHelper.alreadyInitalized = false;
	}

	/// <summary>The right column's rows of a freshly generated statistics text.</summary>
	static string[] Figures()
	{
		// Both text meshes are set before generating, because the generated text is read back from
		// them.
		StatisticScript script = (StatisticScript)new GameObject().AddComponent(typeof(StatisticScript));
		script.statisticsTextLeft = (TextMesh)new GameObject().AddComponent(typeof(TextMesh));
		script.statisticsTextRight = (TextMesh)new GameObject().AddComponent(typeof(TextMesh));
		script.GenerateStatisticsText();
		return script.statisticsTextRight.text.Split('\n');
	}

	[Fact]
	public void TimeIsHoursMinutesSecondsWithoutADayLimit()
	{
		StatisticScript script = (StatisticScript)new GameObject().AddComponent(typeof(StatisticScript));
		Assert.Equal("00:00:59", script.GetTimeString(59));
		Assert.Equal("01:02:05", script.GetTimeString(3725));
		// 100000 s is 27 h (97200 s), 46 min (2760 s) and 40 s, so the hours go past 24.
		Assert.Equal("27:46:40", script.GetTimeString(100000));
	}

	[Fact]
	public void MostVisitedCityTakesTheLaterOnATieAndNoneWithoutVisits()
	{
		// With no visits, the city row holds @.
		Assert.Contains("@", Figures());
		// Visits per city in the Cities order: Tokyo and Sydney both have 5, and the later one,
		// Sydney, wins.
		PlayerPrefs.SetString("world_rampage_alltime_visited_cities", "3_0_5_5_0_0_0_0");
		Assert.Contains("Sydney", Figures());
	}

	[Fact]
	public void CompletionCountsAchievementsChallengesAndHighscoresOf67()
	{
		// The completion figure is the third row of the right column.
		Assert.Equal("0.0X", Figures()[2]);
		PlayerPrefs.SetInt("Achievements_0", 1);
		// One of 67 items is 1.49 %, shown as 1.5X. The 67 are 19 achievements, 24 stage
		// challenges and 24 stage highscores.
		Assert.Equal("1.5X", Figures()[2]);
		for (int i = 1; i < 19; i++)
		{
			PlayerPrefs.SetInt("Achievements_" + i, 1);
		}
		foreach (string city in Cities)
		{
			for (int stage = 1; stage <= 3; stage++)
			{
				SingletonPlayer.Instance.Track("challenge_" + city + "_stage0" + stage, 1, true);
				SingletonPlayer.Instance.Track(city + "_stage0" + stage + "_highscore", 1, true);
			}
		}
		Assert.Equal("100.0X", Figures()[2]);
	}

	[Fact]
	public void LanguageFallsBackToTheGivenTextThenToTheLastLoadedFile()
	{
		PlayerPrefs.SetString("language", "ger");
		Assert.Equal("Spielen", CH_LocaHelper.Tr("btn_play"));
		// A missing key with no fallback gives this marker text.
		Assert.Equal("ident: no_such_key not found in loca!", CH_LocaHelper.Tr("no_such_key"));
		Assert.Equal("stage a", CH_LocaHelper.Tr("no_such_key", "stage a"));

		PlayerPrefs.SetString("language", "klingon");
		CH_LocaHelper.alreadyInitalized = false;
		// An unknown language keeps the German texts loaded before and logs the failed file.
		Assert.Equal("Spielen", CH_LocaHelper.Tr("btn_play"));
		Assert.Contains(Engine.Log, l => l.Contains("Could not load loca file : loca_klingon"));
		// Forces a reload, so later tests don't keep the German texts.
		CH_LocaHelper.alreadyInitalized = false;
	}
}
