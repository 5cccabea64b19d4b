using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>
/// Plays the game the way a player does: starts the host program on its own prefs file, types the
/// commands on its input and returns everything it printed. Two calls on the same prefs file are
/// two starts of the game on one phone.
/// </summary>
static class Player
{
	internal static string NewPhone()
	{
		return Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid() + ".prefs");
	}

	/// <summary>
	/// A phone whose prefs hold these statistics (name=value;...) and prefs lines (i|f|s TAB key TAB
	/// value), as the game would have stored them.
	/// </summary>
	internal static string Phone(string statistics, params string[] prefs)
	{
		string phone = NewPhone();
		File.WriteAllLines(phone, prefs);
		File.AppendAllText(phone, "s\tstatistics\t" + statistics + "\n");
		return phone;
	}

	internal static string Play(string phone, params string[] commands)
	{
		return Play(phone, new string[0], commands);
	}

	/// <summary>Starts the host with program arguments (e.g. --screen 480x320, --memory 256); the run must throw nothing.</summary>
	internal static string Play(string phone, string[] args, params string[] commands)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "host.dll") + "\" " + string.Join(" ", args));
		info.RedirectStandardInput = true;
		info.RedirectStandardOutput = true;
		info.UseShellExecute = false;
		info.Environment["GAME_PREFS"] = phone;
		using (Process host = Process.Start(info))
		{
			var output = host.StandardOutput.ReadToEndAsync();
			foreach (string command in commands)
			{
				host.StandardInput.WriteLine(command);
			}
			host.StandardInput.Close();
			if (!host.WaitForExit(180000))
			{
				host.Kill();
			}
			Assert.DoesNotContain("EXCEPTION", output.Result);
			return output.Result;
		}
	}

	/// <summary>What each "show" printed, in order.</summary>
	internal static string[] Screens(string output)
	{
		string[] parts = output.Split("> show");
		string[] screens = new string[parts.Length - 1];
		for (int i = 1; i < parts.Length; i++)
		{
			int end = parts[i].IndexOf("\n> ");
			screens[i - 1] = end < 0 ? parts[i] : parts[i].Substring(0, end);
		}
		return screens;
	}

	/// <summary>What the last "show" printed.</summary>
	internal static string LastScreen(string output)
	{
		string[] screens = Screens(output);
		return screens[screens.Length - 1];
	}
}
