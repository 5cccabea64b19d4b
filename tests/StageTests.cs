using System;
using System.IO;
using Xunit;

/// <summary>
/// Stages played through the host as a player does: from the menus into a stage, with timed roars and held
/// jumps (the frames are fixed, so a run repeats exactly), to the results. Where a job needs earlier
/// progress or the bought full version, the phone's prefs file is written first with what the game stores.
/// </summary>
public class StageTests
{
	const string Paid = "full_version=1;";

	static readonly string[] FirstStartOfParisA =
	{
		"wait 1", "tap MainMenu play", "wait 1", "tap GameModes worldrampage", "wait 2", "tap StageSelect paris", "wait 1",
		"tap StageSelect stage01", "wait 1", "tap StageSelect continue_help", "tap StageSelect continue_help", "tap StageSelect continue_help",
		"tap StageSelect continue_help", "tap StageSelect continue_help", "tap StageSelect continue_help", "wait 3",
	};

	/// <summary>Through Paris stage A without a hit: roar at each SWAT prop, hold jump over each gap.</summary>
	static readonly string[] CleanParisA =
	{
		"wait 7.9333", "hold roar 0.1", "wait 1.3", "hold jump 0.3", "wait 4.5667", "show", "hold jump 0.3", "wait 4.1667",
		"hold roar 0.1", "wait 1.2667", "hold jump 0.3", "wait 11.5", "show",
	};

	static string Phone(string statistics, params string[] prefs)
	{
		string phone = Player.NewPhone();
		File.WriteAllLines(phone, prefs);
		File.AppendAllText(phone, "s\tstatistics\t" + statistics + "\n");
		return phone;
	}

	/// <summary>Plays the command lists one after another; returns what each "show" printed.</summary>
	static string[] Play(string phone, params string[][] commands)
	{
		string output = Player.Play(phone, Array.ConvertAll(commands, c => string.Join("\n", c)));
		Assert.DoesNotContain("EXCEPTION", output);
		string[] parts = output.Split("> show");
		string[] screens = new string[parts.Length - 1];
		for (int i = 1; i < parts.Length; i++)
		{
			int end = parts[i].IndexOf("\n> ");
			screens[i - 1] = end < 0 ? parts[i] : parts[i].Substring(0, end);
		}
		return screens;
	}

	static string[] Commands(params string[] commands)
	{
		return commands;
	}

	[Fact]
	public void StoryStageSwimsInRunsScoresAndEndsCompletedOrInGameOver()
	{
		string[] screens = Play(Player.NewPhone(), FirstStartOfParisA, CleanParisA);
		Assert.Contains("ChallengeText: Smash 8 cars", screens[0]);
		Assert.Contains("ChallengeCount: 5/8", screens[0]);
		Assert.Contains("Score: 60", screens[0]);
		Assert.Contains("LevelName: Paris Stage A completed", screens[1]);
		Assert.Contains("TextHighscore: 6120", screens[1]);

		screens = Play(Player.NewPhone(), FirstStartOfParisA, Commands("wait 21", "show", "wait 3", "show"));
		Assert.Contains("GameOverText: Game Over", screens[0]);
		Assert.Contains("GameOverTitle: Paris Stage A Game Over", screens[1]);
	}

	[Fact]
	public void PauseStopsTheStageContinuesRestartsAndQuits()
	{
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
}
