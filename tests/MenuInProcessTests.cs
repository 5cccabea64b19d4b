/*
 * Opens the menus in this process on prepared player state and steps through them with host
 * commands, calling game code between commands where a test needs an event that no tap produces.
 * Results fills the player fields the menu scene reads, Play boots the host and runs the mixed
 * steps, and the screens are cut from what each show printed. Prefs and player are cleared before
 * each test. Where a test starts the host again within itself, it resets the engine and player but
 * keeps the prefs, which is how progress carries over.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The host run in this process: test code can open the menus on a stage's results (as a played stage
/// leaves them) and answer a purchase as paid (as the store reports it through ItemPurchasedSuccess).
/// </summary>
[Collection("game state")]
public class MenuInProcessTests
{
	public MenuInProcessTests()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		SingletonPlayer.Instance.Clear();
	}

	/// <summary>Starts the host and runs the steps (commands, or actions of the test); returns what "show" printed, in order.</summary>
	static string[] Play(params object[] steps)
	{
		string output = InProcess.Run(true);
		foreach (object step in steps)
		{
			// An Action runs directly between commands, as the purchase callback does; any other
			// step is a host command.
			if (step is Action action)
			{
				action();
			}
			else
			{
				output += InProcess.Run(false, (string)step);
			}
		}
		return Player.Screens(output);
	}

	static void Results(MenuState state, string city, string stage)
	{
		SingletonPlayer.Instance.m_SelectedCity = city;
		SingletonPlayer.Instance.m_SelectedStage = stage;
		// The menu state the menu scene opens in, as a finished stage would leave it.
		SingletonPlayer.Instance.m_MenuStateToLoad = state;
	}

	[Fact]
	public void MenuMusicPlaysFromTheStartUnlessMusicIsOff()
	{
		Play("wait 1");
		Assert.True(SoundManager.Instance.m_MusicSource.isPlaying);
		Assert.Same(SoundManager.Instance.m_MenuMusic, SoundManager.Instance.m_MusicSource.clip);

		Engine.Reset();
		// -1 is the volume the music toggle stores when music is off.
		PlayerPrefs.SetFloat("music_volume", -1);
		Play("wait 1");
		Assert.False(SoundManager.Instance.m_MusicSource.isPlaying);
	}

	[Fact]
	public void PaidPurchaseIsTrackedAndTheBannersAndLocksFollow()
	{
		Results(MenuState.GameOver, "paris", "stage01");
		Action paid = () => PurchaseSystemBase.ItemPurchasedSuccess("full_version", "paid in the test", 1);
		// screens[0] is the game-over menu, [1] follows the paid callback, [2] is the world map,
		// [3] the game modes after Escape and [4] the difficulty panel.
		string[] screens = Play("wait 1", "show", "tap StageMenu purchasebanner", "wait 1", paid, "wait 1", "show", "tap StageMenu worldmap", "wait 2", "show",
			"key Escape", "wait 1", "show", "tap GameModes feedingfrenzy", "wait 1", "show");
		Assert.Contains("purchasebanner", screens[0]);
		Assert.Contains("playagain", screens[0]);
		Assert.DoesNotContain("purchasebanner", screens[1]);
		Assert.DoesNotContain("buy: Buy", screens[1]);
		// The purchase is recorded in the statistics pref.
		Assert.Contains("full_version=1;", PlayerPrefs.GetString("statistics"));
		Assert.Contains("ButtonText: Paris", screens[2]);
		Assert.DoesNotContain("purchasebanner", screens[2]);
		Assert.Contains("feedingfrenzy: Endless", screens[3]);
		Assert.DoesNotContain("[locked]", screens[3]);
		Assert.Contains("easy: Easy", screens[4]);

		Engine.Reset();
		SingletonPlayer.Instance.Clear();
		// With highscores in Paris's first two stages, the third stays locked until the purchase
		// arrives while the city is open.
		PlayerPrefs.SetString("statistics", "paris_stage01_highscore=100;paris_stage02_highscore=100;");
		screens = Play("wait 1", "tap MainMenu play", "wait 1", "tap GameModes worldrampage", "wait 2", "tap StageSelect paris", "wait 1", paid, "wait 1", "show");
		Assert.Contains("stage03: Stage C", screens[0]);
		Assert.DoesNotContain("[locked]", screens[0]);
	}

	[Fact]
	public void CompletingACitysThirdStageUnlocksTheNextCityAlsoForTheNextVisit()
	{
		Results(MenuState.StageCompleted, "paris", "stage03");
		string[] screens = Play("wait 1", "show", "tap StageMenu worldmap", "wait 3", "show");
		Assert.Contains("Stage completed!", screens[0]);
		Assert.Contains("[path to moscow]", screens[1]);
		Assert.Contains("ButtonText: Moscow", screens[1]);
		Assert.DoesNotContain("Tokyo", screens[1]);

		Engine.Reset();
		SingletonPlayer.Instance.Clear();
		// Starts again without clearing prefs, so the unlock stored on completion must still show
		// Moscow.
		screens = Play("wait 1", "tap MainMenu play", "wait 1", "tap GameModes worldrampage", "wait 3", "show");
		Assert.Contains("ButtonText: Moscow", screens[0]);
	}
}
