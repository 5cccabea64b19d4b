/*
 * Plays the menus end to end through Player, which runs the game on a phone prefs file and returns
 * everything printed. Player.Screens cuts that output into the screens each show printed, and
 * LastScreen gives the final one. Tests prepare a phone with NewPhone, or with Phone and its
 * statistics entries and typed prefs lines, and chain command lists with Then. After quitting,
 * some tests read the prefs file itself to check what was stored. Unlike the other test classes,
 * this one joins no collection and calls no game code directly.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The menus played through the host as a player does: start, main menu, game modes, world map,
/// purchase popup, settings and statistics. Where a menu needs a played stage or a bought full version,
/// the phone's prefs file is written first with what the game would have stored.
/// </summary>
public class MenuTests
{
	/// <summary>
	/// Statistics entry for a bought full version, put into a phone's prefs or looked for in them.
	/// </summary>
	const string Paid = "full_version=1;";

	static int Count(string screen, string text)
	{
		// Splitting on the text gives one piece more than there are occurrences: three marks make
		// four pieces.
		return screen.Split(text).Length - 1;
	}

	/// <summary>A text of a loca file as "show" prints it.</summary>
	static string Loca(string language, string key)
	{
		// Reads the loca file shipped next to the tests and takes the first line of the form
		// key=value.
		string line = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "loca_" + language + ".txt")).First(l => l.StartsWith(key + "="));
		// Escaped line breaks in the file appear as " / " in the show output.
		return line.Substring(key.Length + 1).Replace("\\n", " / ");
	}

	/// <summary>
	/// Main menu to game modes to the world map, with waits long enough for each menu to open.
	/// </summary>
	static string[] ToWorldMap = { "wait 1", "tap MainMenu play", "wait 1", "tap GameModes worldrampage", "wait 2" };

	static string[] Then(string[] first, params string[] more)
	{
		string[] all = new string[first.Length + more.Length];
		first.CopyTo(all, 0);
		more.CopyTo(all, first.Length);
		return all;
	}

	[Fact]
	public void StartBootsIntoTheMainMenuAlsoAfterARestart()
	{
		string phone = Player.NewPhone();
		for (int start = 0; start < 2; start++)
		{
			// The second pass uses the same prefs file, so the boot must also work on prefs that a
			// previous run wrote.
			string output = Player.Play(phone, "wait 1", "show");
			Assert.Contains("Tapjoy: init", output);
			Assert.Contains("statistics loaded", output);
			Assert.Contains("menu loaded", output);
			string screen = Player.LastScreen(output);
			Assert.Contains("play: Play", screen);
			Assert.Contains("purchasebanner: Unlock full game", screen);
			Assert.DoesNotContain("Loading", screen);
		}
	}

	[Fact]
	public void MainMenuOpensGameModesSettingsAndStatistics()
	{
		// screens[0] is game modes, [1] settings and [2] the statistics over the main menu; Escape
		// goes back to the main menu between them.
		string[] screens = Player.Screens(Player.Play(Player.NewPhone(), "wait 1", "tap MainMenu play", "wait 1", "show", "key Escape", "wait 1",
			"tap MainMenu settings", "wait 1", "show", "key Escape", "wait 1", "tap MainMenu statistics", "wait 1", "show"));
		Assert.Contains("worldrampage: World rampage", screens[0]);
		Assert.DoesNotContain("play: Play", screens[0]);
		Assert.Contains("toggle_music: Music", screens[1]);
		Assert.DoesNotContain("worldrampage", screens[1]);
		Assert.Contains("Time played", screens[2]);
		Assert.Contains("play: Play", screens[2]);
	}

	[Fact]
	public void HelpScreensContinueToTheEnd()
	{
		// Five continues move on to a later help text; the sixth closes the help screens.
		string[] screens = Player.Screens(Player.Play(Player.NewPhone(), "wait 1", "tap MainMenu show_helpscreens", "wait 1", "show",
			"tap MainMenu continue_help", "tap MainMenu continue_help", "tap MainMenu continue_help", "tap MainMenu continue_help",
			"tap MainMenu continue_help", "show", "tap MainMenu continue_help", "wait 1", "show"));
		Assert.Contains("HelpText: Tap JUMP", screens[0]);
		Assert.Contains("continue_help: Continue", screens[0]);
		Assert.Contains("HelpText: Every stage has a challenge", screens[1]);
		Assert.DoesNotContain("HelpText", screens[2]);
		Assert.DoesNotContain("continue_help", screens[2]);
	}

	[Fact]
	public void MoreGamesAsksTheAdsOnlineAndShowsTheNoInternetPopupOffline()
	{
		// The first tap is online and opens the ads' page; after net off the same tap shows the
		// popup instead.
		string output = Player.Play(Player.NewPhone(), "wait 1", "tap MainMenu more_games", "net off", "tap MainMenu more_games", "wait 1", "show",
			"tap NoInternetPopup noconnectionclose", "wait 1", "show");
		Assert.Contains("ChartBoost: more games page", output);
		string[] screens = Player.Screens(output);
		Assert.Contains("No internet connection.", screens[0]);
		Assert.DoesNotContain("No internet connection.", screens[1]);
	}

	[Fact]
	public void BannerOpensThePurchasePopupLinksOpenTheirPagesAndBackKeyLeaves()
	{
		string output = Player.Play(Player.NewPhone(), "wait 1", "tap MainMenu purchasebanner", "wait 1", "show", "tap PurchasePopup purchaseback",
			"tap MainMenu facebook", "tap MainMenu twitter", "tap MainMenu facebookcode");
		Assert.Contains("InfoLine1: Get the full game!", Player.LastScreen(output));
		Assert.Contains("OpenURL http://social.promo.example/facebook", output);
		Assert.Contains("OpenURL http://social.promo.example/twitter", output);
		// Without a stored promotion code, the code button opens no page.
		Assert.DoesNotContain("code.promo", output);

		// With a stored promotion_code, its ten digits open the code page grouped as 1234-5678-90.
		output = Player.Play(Player.Phone("", "s\tpromotion_code\t1234567890"), "wait 1", "tap MainMenu facebookcode");
		Assert.Contains("OpenURL http://code.promo.example?code=1234-5678-90", output);

		// Escape on the main menu quits the app, so no show gets printed.
		output = Player.Play(Player.NewPhone(), "wait 1", "key Escape", "show");
		Assert.Contains("Application.Quit", output);
		Assert.Empty(Player.Screens(output));
	}

	[Fact]
	public void GameModesOpenTheWorldMapAndLockTheEndlessMode()
	{
		// On a new phone feedingfrenzy is locked and opens the purchase popup; tapping easy while
		// the difficulty panel is closed loads no stage.
		string output = Player.Play(Player.NewPhone(), "wait 1", "tap MainMenu play", "wait 1", "show", "tap GameModes feedingfrenzy", "wait 1", "show",
			"tap PurchasePopup purchaseback", "wait 1", "tap GameModes easy", "wait 3", "show", "tap GameModes worldrampage", "wait 2", "show",
			"key Escape", "wait 1", "key Escape", "wait 1", "show");
		string[] screens = Player.Screens(output);
		Assert.Contains("feedingfrenzy: Unlock full game", screens[0]);
		Assert.Contains("IcoLocked: [locked]", screens[0]);
		Assert.Contains("buy: Buy", screens[1]);
		Assert.DoesNotContain("buy: Buy", screens[2]);
		Assert.Contains("worldrampage: World rampage", screens[2]);
		Assert.Contains("IcoLocked: [locked]", screens[2]);
		// The host reports a tap on a button that isn't showing instead of pressing it.
		Assert.Contains("easy is not on screen", output);
		Assert.DoesNotContain("(scene StartUp)", output);
		Assert.Contains("ButtonText: Paris", screens[3]);
		Assert.DoesNotContain("worldrampage", screens[3]);
		// Two Escapes go back from the world map through game modes to the main menu.
		Assert.Contains("play: Play", screens[4]);
	}

	[Fact]
	public void BoughtEndlessModeGoesThroughTheDifficultyPanelToTheStage()
	{
		// first_start set to 1 skips the help screens, so normal loads the stage straight away.
		string output = Player.Play(Player.Phone(Paid, "i\tfirst_start\t1"), "wait 1", "tap MainMenu play", "wait 1", "show", "tap GameModes feedingfrenzy", "wait 1", "show",
			"key Escape", "wait 1", "show", "tap GameModes feedingfrenzy", "wait 1", "tap GameModes normal", "wait 3");
		string[] screens = Player.Screens(output);
		Assert.Contains("feedingfrenzy: Endless", screens[0]);
		Assert.DoesNotContain("[locked]", screens[0]);
		// The endless tap opens the difficulty panel, which hides the other game modes until
		// Escape.
		Assert.Contains("normal: Normal", screens[1]);
		Assert.DoesNotContain("worldrampage", screens[1]);
		Assert.Contains("worldrampage", screens[2]);
		Assert.Contains("(scene StartUp)", output);
	}

	[Fact]
	public void WorldMapShowsUnlockedCitiesHighscoresChallengesAndLocks()
	{
		// Paris and Moscow unlocked, with a Paris stage 1 highscore and its challenge done.
		string phone = Player.Phone("unlocked_paris=1;unlocked_moscow=1;paris_stage01_highscore=1234;challenge_paris_stage01=1;");
		// Tokyo is locked, so its tap does nothing and the Paris tap opens the city.
		string[] screens = Player.Screens(Player.Play(phone, Then(ToWorldMap, "show", "tap StageSelect tokyo", "tap StageSelect paris", "wait 1", "show",
			"tap StageSelect worldmap", "wait 1", "tap StageSelect moscow", "wait 1", "show", "tap StageSelect stage02", "wait 1", "show",
			"tap PurchasePopup purchaseback", "key Escape", "wait 1", "show", "key Escape", "wait 1", "show")));
		Assert.Contains("[path to moscow]", screens[0]);
		Assert.Contains("ButtonText: Moscow", screens[0]);
		Assert.DoesNotContain("Tokyo", screens[0]);
		Assert.Contains("TextHighscore: 1234", screens[1]);
		Assert.Contains("IcoChecker: [challenge done]", screens[1]);
		Assert.Contains("TextHighscore: No score yet", screens[1]);
		Assert.Contains("TextChallenge: 8", screens[1]);
		Assert.Contains("stage02: Stage B", screens[1]);
		// In Paris only one stage is locked, while in Moscow the full-version lock adds a second.
		Assert.Equal(1, Count(screens[1], "IcoLocked"));
		Assert.Contains("CitySlogan: Cold city", screens[2]);
		Assert.Contains("stage02: Unlock full game", screens[2]);
		Assert.Equal(2, Count(screens[2], "IcoLocked"));
		Assert.Contains("buy: Buy", screens[3]);
		// Escape closes the city panel back to the world map, and a second Escape goes to the game
		// modes.
		Assert.DoesNotContain("CitySlogan", screens[4]);
		Assert.Contains("ButtonText: Moscow", screens[4]);
		Assert.Contains("worldrampage", screens[5]);
	}

	[Fact]
	public void FirstStageStartShowsTheSixHelpScreensThenLoadsTheStage()
	{
		string[] continues = new string[6];
		// Six continues, one per help screen.
		Array.Fill(continues, "tap StageSelect continue_help");
		string output = Player.Play(Player.NewPhone(), Then(Then(ToWorldMap, "tap StageSelect paris", "wait 1", "tap StageSelect stage01", "wait 1.5", "show"),
			Then(continues, "wait 0.5", "show", "wait 2")));
		string[] screens = Player.Screens(output);
		Assert.Contains("HelpText: Tap JUMP", screens[0]);
		Assert.Contains("continue_help: Continue", screens[0]);
		Assert.Contains("HelpText: Every stage has a challenge", screens[1]);
		// After the last help screen the loading text shows before the stage scene loads.
		Assert.Contains("LoadingText: Loading...", screens[1]);
		Assert.Contains("(scene StartUp)", output);
	}

	[Fact]
	public void PurchasePopupBuysNothingClosesAndRewardsNothing()
	{
		string phone = Player.NewPhone();
		// Here the purchase request fails, so buy closes the popup with nothing bought; getreward
		// asks the reward server.
		string output = Player.Play(phone, "wait 1", "tap MainMenu purchasebanner", "wait 1", "tap PurchasePopup buy", "wait 1", "show",
			"tap MainMenu purchasebanner", "wait 1", "tap PurchasePopup getreward", "key Escape", "wait 1", "show",
			"tap MainMenu play", "wait 1", "tap GameModes feedingfrenzy", "wait 1", "tap PurchasePopup purchaseback", "wait 1", "show");
		Assert.Contains("billing: purchase of 1 x full_version requested", output);
		Assert.Contains("purchase of last item failed", output);
		Assert.Contains("reward server: GET", output);
		string[] screens = Player.Screens(output);
		Assert.DoesNotContain("buy: Buy", screens[0]);
		Assert.Contains("purchasebanner: Unlock full game", screens[0]);
		Assert.DoesNotContain("buy: Buy", screens[1]);
		Assert.Contains("feedingfrenzy: Unlock full game", screens[2]);
		Assert.DoesNotContain("buy: Buy", screens[2]);
		// Since nothing was bought, no full_version entry reaches the phone's prefs.
		Assert.DoesNotContain("full_version", File.ReadAllText(phone));
	}

	[Fact]
	public void BoughtFullVersionDropsBannersAndStageLocks()
	{
		// Paid and with a Moscow stage 1 score, Moscow's stage02 is open and only one stage stays
		// locked.
		string phone = Player.Phone(Paid + "unlocked_paris=1;unlocked_moscow=1;moscow_stage01_highscore=10;");
		string[] screens = Player.Screens(Player.Play(phone, Then(ToWorldMap, "show", "tap StageSelect moscow", "wait 1", "show")));
		Assert.DoesNotContain("purchasebanner", screens[0]);
		Assert.Contains("stage02: Stage B", screens[1]);
		Assert.Equal(1, Count(screens[1], "IcoLocked"));
	}

	[Fact]
	public void SoundAndMusicTogglesShowAndStay()
	{
		string phone = Player.NewPhone();
		// The music toggle shows off at once while sound stays on.
		string screen = Player.LastScreen(Player.Play(phone, "wait 1", "tap MainMenu settings", "wait 1", "tap Settings toggle_music", "show"));
		Assert.Contains("IcoSoundOn: [on]", screen);
		Assert.Contains("IcoMusicOff: [off]", screen);
		// The second run on the same phone still has music off, and toggling sound turns sound off
		// too.
		screen = Player.LastScreen(Player.Play(phone, "wait 1", "tap MainMenu settings", "wait 1", "tap Settings toggle_sound", "show"));
		Assert.Contains("IcoSoundOff: [off]", screen);
		Assert.Contains("IcoMusicOff: [off]", screen);
		// Music off is stored as a float music_volume of -1.
		Assert.Contains("f\tmusic_volume\t-1", File.ReadAllText(phone));
	}

	[Fact]
	public void ControlsApplyAfterTheConfirmation()
	{
		string phone = Player.NewPhone();
		// The confirmation shown after choosing inverted is gone a second later. Reopening
		// controls still marks inverted; then TwoHanded is chosen and quit writes the prefs.
		string output = Player.Play(phone, "wait 1", "tap MainMenu settings", "wait 1", "tap Settings controls", "wait 1", "tap Settings inverted",
			"wait 1", "show", "wait 1", "show", "tap Settings controls", "wait 1", "show", "tap Settings TwoHanded", "wait 2", "quit");
		string[] screens = Player.Screens(output);
		Assert.Contains("IcoSelected_inverted", screens[0]);
		Assert.Contains("back_from_controlsselection", screens[0]);
		Assert.DoesNotContain("back_from_controlsselection", screens[1]);
		Assert.Contains("IcoSelected_inverted", screens[2]);
		Assert.DoesNotContain("IcoSelected_normal", screens[2]);
		string prefs = File.ReadAllText(phone);
		// TwoHanded is stored both as handed 1 and by name.
		Assert.Contains("i\thanded\t1", prefs);
		Assert.Contains("s\tTakenControl\tTwoHanded", prefs);
	}

	[Fact]
	public void EachLanguageSwitchesTheTextsHelpScreensAndPopup()
	{
		string[] languages = { "ger", "esp", "ita", "por", "fra", "eng" };
		string phone = Player.NewPhone();
		// One phone for all runs, so each run starts in the language the previous run chose, and
		// the list ends with English.
		for (int i = 0; i < languages.Length; i++)
		{
			string language = languages[i];
			string[] screens = Player.Screens(Player.Play(phone, "wait 1", "tap MainMenu settings", "wait 1", "tap Settings language", "wait 1", "show",
				"tap Settings " + language, "wait 1", "show", "tap MainMenu show_helpscreens", "wait 1", "tap MainMenu purchasebanner", "wait 1", "show"));
			// English is marked on the first run, and after that the language the previous run
			// picked.
			Assert.Contains("IcoSelected_" + (i == 0 ? "eng" : languages[i - 1]), screens[0]);
			Assert.Equal(1, Count(screens[0], "IcoSelected"));
			Assert.Contains("play: " + Loca(language, "btn_play"), screens[1]);
			Assert.Contains("HelpText: " + Loca(language, "help_1"), screens[2]);
			Assert.Contains("InfoLine1: " + Loca(language, "purchase_info_1"), screens[2]);
		}
	}

	[Fact]
	public void ResetCancelKeepsAndConfirmClearsProgressButNotLanguageControlsOrPurchase()
	{
		string phone = Player.Phone(Paid + "unlocked_paris=1;unlocked_moscow=1;paris_stage01_highscore=1234;", "s\tlanguage\tger", "s\tTakenControl\tTwoHanded");
		// reset[6] is the resetcancel tap, which the second run swaps for resetconfirm.
		string[] reset = { "wait 1", "tap MainMenu settings", "wait 1", "tap Settings reset", "wait 1", "show", "tap Settings resetcancel",
			"wait 1", "key Escape", "wait 1", "tap MainMenu play", "wait 1", "tap GameModes worldrampage", "wait 2", "show" };
		string[] screens = Player.Screens(Player.Play(phone, reset));
		// The phone's German setting shows in the confirm prompt and in the city names.
		Assert.Contains("Gesamten Fortschritt löschen?", screens[0]);
		Assert.Contains("ButtonText: Moskau", screens[1]);

		reset[6] = "tap Settings resetconfirm";
		// screens[0] is the prompt, [1] the world map and [2] Paris after the reset.
		screens = Player.Screens(Player.Play(phone, Then(reset, "tap StageSelect paris", "wait 1", "show", "quit")));
		Assert.Contains("ButtonText: Paris", screens[1]);
		Assert.DoesNotContain("Moskau", screens[1]);
		Assert.Contains("TextHighscore: Noch keine Punkte", screens[2]);
		Assert.DoesNotContain("purchasebanner", screens[2]);
		// Quit writes the prefs, which keep language, controls and the purchase through the reset.
		string prefs = File.ReadAllText(phone);
		Assert.Contains("s\tlanguage\tger", prefs);
		Assert.Contains("s\tTakenControl\tTwoHanded", prefs);
		Assert.Contains(Paid, prefs);
	}

	[Fact]
	public void CreditsScrollAndCloseAndFlipScreen()
	{
		// The second credits are left for five seconds and have closed by themselves by then;
		// flipscreen then turns the screen.
		string output = Player.Play(Player.NewPhone(), "wait 1", "tap MainMenu settings", "wait 1", "tap Settings credits", "wait 1", "show", "key Escape", "wait 1", "show",
			"tap Settings credits", "wait 5", "show", "tap Settings flipscreen", "wait 1");
		string[] screens = Player.Screens(output);
		Assert.Contains("CreditText: Credits /  / Programming", screens[0]);
		Assert.Contains("toggle_music", screens[1]);
		Assert.DoesNotContain("CreditText", screens[1]);
		Assert.DoesNotContain("CreditText", screens[2]);
		Assert.Contains("Screen.orientation LandscapeRight", output);
		Assert.DoesNotContain("Screen.orientation LandscapeLeft", output);
	}

	[Fact]
	public void StatisticsShowWhatWasTrackedScrollAndClose()
	{
		// 3725 seconds played, a distance of 12345 and 17 jumps, and visits with Sydney's six the
		// only ones.
		string phone = Player.Phone("unlocked_paris=1;gametime_played=3725;distance_run=12345;jump_count=17;powerup_star=2;destroyed_swat_van=3;endlessrun_games_played=4;",
			"s\tworld_rampage_alltime_visited_cities\t0_0_0_6_0_0_0_0");
		string output = Player.Play(phone, "wait 1", "tap MainMenu statistics", "wait 1", "show", "tap Statistics leave_statistics", "wait 1", "show",
			"tap MainMenu statistics", "wait 1", "key Escape", "wait 1", "show", "tap MainMenu statistics", "wait 1", "drag 1000", "wait 15", "show");
		string[] screens = Player.Screens(output);
		Assert.Contains("Left: General /  / Game completed", screens[0]);
		// 3725 s shows as 01:02:05 and 12345 as 12.3; completion stays 0.0X because nothing that
		// counts towards it is set.
		Assert.Contains("Right:   /  / 0.0X /  / 01:02:05 / 12.3 / 0 / 17 / ", screens[0]);
		Assert.Contains("Sydney", screens[0]);
		// the last one closed by itself, sooner for the drag up: without it the text scrolls some 22 s
		for (int i = 1; i < 4; i++)
		{
			// Screens 1 to 3 follow the leave button, Escape and the self-closing scroll, and each
			// shows the main menu.
			Assert.DoesNotContain("Right:", screens[i]);
			Assert.Contains("play: Play", screens[i]);
		}
	}
}
