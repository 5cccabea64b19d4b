using System;
using UnityEngine;

/// <summary>
/// Rate-this-app prompt: counts significant events (StageMenu.SignificantEvent) in PlayerPrefs and
/// asks the rating service to show its prompt once, at the third event.
/// </summary>
internal class AppiraterWrapperBase
{
	private const string EVENT_COUNT_KEY = "appirater_significant_events";
	private const int EVENTS_UNTIL_PROMPT = 3;

	internal static void IncrementSignificantEventShowRateLater(object sender, EventArgs e)
	{
		int count = PlayerPrefs.GetInt(EVENT_COUNT_KEY, 0) + 1;
		PlayerPrefs.SetInt(EVENT_COUNT_KEY, count);
		if (count == EVENTS_UNTIL_PROMPT)
		{
			RatingPromptService.ShowRatingPrompt();
		}
	}
}
