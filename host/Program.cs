// The start: plays the engine host's part. Builds the first scene (the Runner), runs frames and reads
// commands standing for the player's touches and keys, one per line, until the end of input or "quit".
using System;

static class Program
{
	static void Main(string[] args)
	{
		Host.Boot(args);
		string line;
		while (!UnityEngine.Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Host.Execute(line);
		}
		if (!UnityEngine.Engine.QuitRequested)
		{
			UnityEngine.Engine.Quit();
		}
	}
}
