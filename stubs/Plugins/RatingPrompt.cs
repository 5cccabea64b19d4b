// Stand-in for the rate-this-app prompt service: prints that the prompt would show.
using UnityEngine;

public static class RatingPromptService
{
	public static void ShowRatingPrompt()
	{
		Debug.Log("Rating: the rate-this-app prompt would show now");
	}
}
