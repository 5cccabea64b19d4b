using System;
using System.Diagnostics;
using System.IO;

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

	internal static string Play(string phone, params string[] commands)
	{
		return Play(phone, new string[0], commands);
	}

	/// <summary>Starts the host with program arguments (e.g. --screen 480x320, --memory 256).</summary>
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
			return output.Result;
		}
	}

	/// <summary>The lines that the last "show" printed.</summary>
	internal static string LastScreen(string output)
	{
		int start = output.LastIndexOf("> show");
		int end = output.IndexOf("\n> ", start + 1);
		return end < 0 ? output.Substring(start) : output.Substring(start, end - start);
	}
}
