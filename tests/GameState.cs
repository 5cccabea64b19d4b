using System;
using System.IO;
using System.Runtime.CompilerServices;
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
