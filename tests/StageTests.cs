/*
 * Each test starts the real host once per Play or Run call, on a new prefs file or one
 * Player.Phone prefills. Each command list is joined into one newline-separated block, so the host
 * receives every command as its own line. The "show" screens come back in the order they appear
 * across all lists, which is what the indexes refer to. Runs that check the chat or share text
 * search the whole output, since those lines are not part of a screen. Because frames are fixed,
 * the waits and holds below land on the same props on every run.
 */
using System;
using System.IO;
using Xunit;

/// <summary>
/// Stages played through the host as a player does: from the menus into a stage, with timed roars and held
/// jumps (the frames are fixed, so a run repeats exactly), to the results. Where a stage needs earlier
/// progress or the bought full version, the phone's prefs file is written first with what the game stores.
/// </summary>
public class StageTests
{
	/// <summary>
	/// Prefix for Player.Phone statistics strings; further pairs are appended straight after it, as
	/// in Paid + "unlocked_london=1;".
	/// </summary>
	const string Paid = "full_version=1;";

	/// <summary>
	/// From the main menu into Paris stage A on a phone without first_start. The six continue_help
	/// taps page through the help screens; phones written with first_start=1 omit them.
	/// </summary>
	internal static readonly string[] FirstStartOfParisA =
	{
		"wait 1", "tap MainMenu play", "wait 1", "tap GameModes worldrampage", "wait 2", "tap StageSelect paris", "wait 1",
		"tap StageSelect stage01", "wait 1", "tap StageSelect continue_help", "tap StageSelect continue_help", "tap StageSelect continue_help",
		"tap StageSelect continue_help", "tap StageSelect continue_help", "tap StageSelect continue_help", "wait 3",
	};

	/// <summary>Through Paris stage A without a hit: roar at each SWAT prop, hold jump over each gap.</summary>
	internal static readonly string[] CleanParisA =
	{
		"wait 7.9333", "hold roar 0.1", "wait 1.3", "hold jump 0.3", "wait 4.5667", "show", "hold jump 0.3", "wait 4.1667",
		"hold roar 0.1", "wait 1.2667", "hold jump 0.3", "wait 11.5", "show",
	};

	/// <summary>Plays the command lists one after another; returns what each "show" printed.</summary>
	static string[] Play(string phone, params string[][] commands)
	{
		// Screens are counted across all lists together, so screens[0] may come from the second
		// list.
		return Player.Screens(Run(phone, commands));
	}

	static string Run(string phone, params string[][] commands)
	{
		// WriteLine on a joined block writes each command as its own input line.
		return Player.Play(phone, Array.ConvertAll(commands, c => string.Join("\n", c)));
	}

	/// <summary>
	/// Lets an inline list sit among the params string[][] arguments next to the static ones.
	/// </summary>
	static string[] Commands(params string[] commands)
	{
		return commands;
	}

	[Fact]
	public void StoryStageSwimsInRunsScoresAndEndsCompletedOrInGameOver()
	{
		// screens[0] is the mid-stage show of CleanParisA, screens[1] the results after it.
		string[] screens = Play(Player.NewPhone(), FirstStartOfParisA, CleanParisA);
		Assert.Contains("ChallengeText: Smash 8 cars", screens[0]);
		Assert.Contains("ChallengeCount: 5/8", screens[0]);
		Assert.Contains("Score: 60", screens[0]);
		Assert.Contains("Landmark: [landmark of paris]", screens[0]);
		Assert.Contains("LevelName: Paris Stage A completed", screens[1]);
		Assert.Contains("TextHighscore: 6120", screens[1]);

		string phone = Player.NewPhone();
		// With no input after starting, Paris A ends in game over within 21 seconds, and the game
		// then stores roar_free_stages in the prefs file.
		screens = Play(phone, FirstStartOfParisA, Commands("wait 21", "show", "wait 3", "show"));
		Assert.Contains("GameOverText: Game Over", screens[0]);
		Assert.Contains("GameOverTitle: Paris Stage A Game Over", screens[1]);
		Assert.Contains("s\troar_free_stages\t000000000000000000000000\n", File.ReadAllText(phone));
	}

	[Fact]
	public void PauseStopsTheStageContinuesRestartsAndQuits()
	{
		// Screens: 0 the pause just opened; 1 three seconds later, still at score 10, so the stage
		// stopped; 2 after continue, score 30 with the menu gone; 3 after restart, score 0; 4
		// after quit.
		string[] screens = Play(Player.NewPhone(), FirstStartOfParisA, Commands("wait 5", "hold pause 0.1", "show", "wait 3", "show",
			"tap PauseMenu continue", "wait 3", "show", "key Escape", "tap PauseMenu restart", "wait 3", "show", "wait 9", "key Escape", "tap PauseMenu quit", "wait 3", "show"));
		Assert.Contains("Label: Continue", screens[0]);
		Assert.Contains("Label: Quit", screens[0]);
		Assert.Contains("Score: 10", screens[1]);
		Assert.Contains("Label: Restart", screens[1]);
		Assert.Contains("Score: 30", screens[2]);
		Assert.DoesNotContain("Label: Continue", screens[2]);
		Assert.Contains("Score: 0", screens[3]);
		Assert.Contains("GameOverTitle: Paris Stage A Game Over", screens[4]);
	}

	[Fact]
	public void ResultsSaveTheHighscoreUnlockStageBReportAchievementsAndRemindOfEndlessAfterTwoDeaths()
	{
		// Screens: 0 mid-stage, 1 results, 2 the Paris stage list reached from the world map,
		// where stage B is now listed without a score.
		string output = Run(Player.Phone("", "s\tperfect_stages\t011111111100000000000000"), FirstStartOfParisA, CleanParisA,
			Commands("tap StageMenu worldmap", "wait 2", "tap StageSelect paris", "wait 1", "show"));
		string[] screens = Player.Screens(output);
		Assert.Contains("CompletedHeader: Stage completed!", screens[1]);
		Assert.Contains("IcoChecker: [challenge done]", screens[1]);
		Assert.Contains("OpenFeint: achievement", output);
		Assert.Contains("TextHighscore: 6120", screens[2]);
		Assert.Contains("stage02: Stage B\n  score: [score]\n  IcoCross: [challenge open]\n  TextHighscore: No score yet", screens[2]);

		// The prefs start with one death and a known last level. A death in this run then shows
		// the endless reminder, and its close button removes it.
		screens = Play(Player.Phone("player_death=1;", "i\tfirst_start\t1", "s\tlast_level\tparis_stage01"), Commands("wait 1", "tap MainMenu play",
			"wait 1", "tap GameModes worldrampage", "wait 2", "tap StageSelect paris", "wait 1", "tap StageSelect stage01", "wait 30", "show",
			"tap StageMenu endless_mode_reminder_button_close", "wait 1", "show"));
		Assert.Contains("GameOverHeader: Game Over", screens[0]);
		Assert.Contains("Need a break?", screens[0]);
		Assert.DoesNotContain("Need a break?", screens[1]);
	}

	[Fact]
	public void ResultsShareOnFacebookAndTwitterOrTellThatThereIsNoInternet()
	{
		// The achievement share buttons and their confirm come first, then the plain share
		// buttons. A last Twitter tap with the network off gives the no-internet text on screen 2.
		string output = Run(Player.Phone("", "s\tperfect_stages\t011111111100000000000000", "s\tselected_achievement_plugin\tNone"), FirstStartOfParisA, CleanParisA,
			Commands("tap StageMenu facebookachievement", "tap StageMenu twitterachievement", "tap StageMenu achievementpopupconfirm", "wait 1",
			"tap StageMenu facebook", "tap StageMenu twitter", "net off", "tap StageMenu twitter", "wait 1", "show"));
		Assert.Contains("Text: Untouchable", Player.Screens(output)[1]);
		Assert.Contains("Facebook: would post \"I unlocked the achievement \"Untouchable\"!\" http", output);
		Assert.Contains("Twitter: would post \"I unlocked the achievement \"Untouchable\"!\"", output);
		Assert.Contains("Facebook: post dialog for Demolition Dash http://game-site.example/goto/?76803 (A giant lizard is on the loose!)", output);
		Assert.Contains("Twitter: would post \"I smashed my way to 6120 points as a giant lizard!\"", output);
		Assert.Contains("Text: No internet connection.", Player.Screens(output)[2]);
	}

	[Fact]
	public void CompletingLondonStageCWinsTheGameUntilContinue()
	{
		// London is unlocked and stages A and B have highscores, so stage C can be picked; its
		// timed inputs clear it.
		string[] screens = Play(Player.Phone(Paid + "unlocked_london=1;london_stage01_highscore=100;london_stage02_highscore=100;", "i\tfirst_start\t1"),
			Commands("wait 1", "tap MainMenu play", "wait 1", "tap GameModes worldrampage", "wait 2", "tap StageSelect london", "wait 1",
			"tap StageSelect stage03", "wait 7.5667", "hold roar 0.1", "wait 0.8333", "hold jump 0.3", "wait 3.0667", "hold jump 0.3", "wait 2.9667",
			"hold roar 0.1", "wait 0.7667", "hold jump 0.3", "wait 3", "hold jump 0.3", "wait 2.9", "hold roar 0.1", "wait 0.7333", "hold jump 0.3",
			"wait 10.1667", "show", "tap EndScreen game_won_continue", "wait 1", "show"));
		Assert.Contains("LevelName: London Stage C completed", screens[0]);
		Assert.Contains("You have flattened the whole world!", screens[0]);
		Assert.DoesNotContain("You have flattened the whole world!", screens[1]);
	}

	/// <summary>
	/// From the main menu to the endless difficulty choice; each test appends the difficulty tap.
	/// </summary>
	static readonly string[] ToEndless = { "wait 1", "tap MainMenu play", "wait 1", "tap GameModes feedingfrenzy", "wait 1" };

	[Fact]
	public void EndlessStartsAChapterWithTheHighscoreAsChallenge()
	{
		string phone = Player.Phone(Paid + "endless_easy_highscore=520;", "i\tfirst_start\t1");
		string[] screens = Play(phone, ToEndless, Commands("tap GameModes easy", "wait 4", "show"));
		Assert.Contains("ChallengeText: Beat your best: 520 points", screens[0]);
		Assert.Contains("ChallengeCount: 520", screens[0]);
		Assert.Contains("Score: 0", screens[0]);

		// Same phone, normal difficulty: only the easy highscore was stored, so the challenge
		// count is 0.
		screens = Play(phone, ToEndless, Commands("tap GameModes normal", "wait 4", "show"));
		Assert.Contains("Multiplier: x1", screens[0]);
		Assert.Contains("ChallengeCount: 0", screens[0]);
	}

	[Fact]
	public void EndlessChapterEndTurnsTailsIntoMultiplierShowsTheCrossOverAndCarriesOn()
	{
		// Screens: 0 during the first chapter, 1 the cross-over between chapters, 2 the next
		// chapter, carrying score 240 with the multiplier raised to x4.
		string[] screens = Play(Player.Phone(Paid, "i\tfirst_start\t1"), ToEndless, Commands("tap GameModes easy", "wait 12.3667", "hold roar 0.1",
			"wait 1.6333", "hold jump 0.3", "wait 5.3667", "hold jump 0.3", "wait 4.6333", "hold roar 0.1", "wait 1.5667", "hold jump 0.3", "wait 5.1333",
			"hold jump 0.3", "wait 4.4333", "hold roar 0.1", "wait 1.5333", "hold jump 0.3", "wait 4.9333", "hold jump 0.3", "wait 4.3", "hold roar 0.1",
			"wait 1.4333", "hold jump 0.3", "wait 6.7667", "show", "wait 3.6", "show", "wait 5", "show"));
		Assert.Contains("Multiplier: x1", screens[0]);
		Assert.Contains("DistanceValue: 0.9", screens[1]);
		Assert.Contains("ScoreValue: 240", screens[1]);
		Assert.Contains("LastCity: Next city: ", screens[1]);
		Assert.Contains("NextCity: Last city: ", screens[1]);
		Assert.Contains("Score: 240", screens[2]);
		Assert.Contains("Multiplier: x4", screens[2]);
	}

	[Fact]
	public void EndlessGameOverShowsTheEndlessResultsAndPlaysAgain()
	{
		// Forty seconds without input end the run, and the results show the new-record trophies;
		// the statistics screen and play again follow.
		string[] screens = Play(Player.Phone(Paid, "i\tfirst_start\t1"), ToEndless, Commands("tap GameModes easy", "wait 40", "show",
			"tap StageMenu statistics", "wait 2", "show", "tap Statistics leave_statistics", "wait 2", "tap StageMenu playagain", "wait 4", "show"));
		Assert.Contains("GameOverHeader: Game Over", screens[0]);
		Assert.Contains("Multiplier: x1", screens[0]);
		Assert.Contains("ScoreTrophy: [new highscore]", screens[0]);
		Assert.Contains("TimeTrophy: [longest run]", screens[0]);
		Assert.Contains("difficulty: Difficulty", screens[0]);
		Assert.Contains("Most cities in one run", screens[1]);
		Assert.Contains("Score: 0", screens[2]);
	}
}
