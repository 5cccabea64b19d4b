/*
 * Reads the shipped stage configuration and language files through StageConfig and CH_LocaHelper
 * and checks their contents. There are eight cities of three stages each, and every stage has
 * positive speeds, a known challenge type, opaque colours, and sub stages that start and end on a
 * pier and include difficulties 1 and 3. The numbers must parse the same under a culture with a
 * comma decimal mark, and each of six languages must give its own text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>The shipped data read through the game's own loaders.</summary>
[Collection("game state")]
public class DataTests
{
	static readonly string[] Cities = { "paris", "moscow", "tokyo", "sydney", "rio_de_janeiro", "san_francisco", "new_york", "london" };

	[Fact]
	public void StageConfigHoldsEveryStageOfTheEightCitiesInOrder()
	{
		StageConfig config = StageConfig.Instance;
		for (int city = 0; city < 8; city++)
		{
			Assert.Equal(Cities[city], config.GetCityString(city));
			Assert.Equal(city, config.GetStageIndex(Cities[city]));
			for (int stage = 0; stage < 3; stage++)
			{
				Assert.True(config.GetSpeed(city, stage) > 0 && config.GetSpeedIncreaseTime(city, stage) > 0 && config.GetSpeedIncreaseValue(city, stage) > 0);
				Assert.Contains(config.GetChallengeObject(city, stage), new[] { "score", "category_car", "category_danger", "category_tails" });
				Assert.True(config.GetChallengeCount(city, stage) > 0);
				Assert.Equal(1f, config.GetTaintColor(city, stage).a);
				Assert.Equal(1f, config.GetSkyColor(city, stage).a);
				HashSet<int> difficulties = new HashSet<int>();
				for (int sub = 0; sub < config.GetSubStageCount(city, stage); sub++)
				{
					Assert.True(config.GetSubStageStartPier(city, stage, sub) && config.GetSubStageEndPier(city, stage, sub));
					difficulties.Add(config.GetDifficulty(city, stage, sub));
				}
				Assert.Contains(1, difficulties);
				Assert.Contains(3, difficulties);
			}
		}
		Color sky = config.GetSkyColor(0, 0);
		Assert.Equal(new Color(120 / 255f, 190 / 255f, 1f, 1f), sky);
		// A name outside the eight cities, such as the endless mode's, gives -1.
		Assert.Equal(-1, config.GetStageIndex("endless"));

		CultureInfo phoneCulture = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		// Swaps the separators, so a parse that follows the current culture would read the numbers
		// differently, and a second config built under this culture must still equal the first.
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
		try
		{
			// The second argument lets Activator call the non-public constructor, giving a new
			// config read under the comma culture instead of the shared Instance.
			StageConfig onCommaPhone = (StageConfig)Activator.CreateInstance(typeof(StageConfig), true);
			Assert.Equal(config.GetSpeed(1, 0), onCommaPhone.GetSpeed(1, 0));
			Assert.Equal(config.GetSpeedIncreaseValue(0, 0), onCommaPhone.GetSpeedIncreaseValue(0, 0));
		}
		finally
		{
			CultureInfo.CurrentCulture = phoneCulture;
		}
	}

	[Fact]
	public void EachLanguageHasItsOwnText()
	{
		HashSet<string> texts = new HashSet<string>();
		foreach (string language in new[] { "eng", "ger", "esp", "ita", "por", "fra" })
		{
			PlayerPrefs.SetString("language", language);
			// Clearing the flag makes the next Tr load the file of the language just set.
			CH_LocaHelper.alreadyInitalized = false;
			texts.Add(CH_LocaHelper.Tr("btn_play"));
			Assert.DoesNotContain("not found", CH_LocaHelper.Tr("endless_stats_last_level"));
		}
		// Restores the default language and forces a reload, so later tests don't see the last
		// language loaded here.
		PlayerPrefs.DeleteKey("language");
		CH_LocaHelper.alreadyInitalized = false;
		Assert.Equal(6, texts.Count);
	}
}
