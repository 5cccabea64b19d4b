using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The game keeps static state (statistics, plugins, prefs): its tests run one after another, on
// prefs in a temporary file.
[CollectionDefinition("game state", DisableParallelization = true)]
public class GameStateCollection
{
	[ModuleInitializer]
	internal static void UseTemporaryPrefs()
	{
		Environment.SetEnvironmentVariable("GAME_PREFS", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid() + ".prefs"));
	}
}

/// <summary>The host run in this process, so that tests can prepare and inspect the game's objects.</summary>
static class InProcess
{
	/// <summary>Runs host commands, after booting the host when boot is set; returns what was printed. Nothing may throw.</summary>
	internal static string Run(bool boot, params string[] commands)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			if (boot)
			{
				Host.Boot(new string[0]);
			}
			foreach (string command in commands)
			{
				Host.Execute(command);
			}
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Equal(0, Engine.ExceptionCount);
		return output.ToString();
	}

	/// <summary>Boots and starts the stage straight away, as the world map does once the help screens were seen; returns the player after seconds.</summary>
	internal static ZillaController Stage(string city, string stage, float seconds)
	{
		Run(true, "wait 1");
		PlayerPrefs.SetInt("first_start", 1);
		SingletonPlayer.Instance.m_SelectedCity = city;
		SingletonPlayer.Instance.m_SelectedStage = stage;
		Application.LoadLevel("StartUp");
		Run(false, "wait " + seconds);
		return (ZillaController)GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController));
	}
}
