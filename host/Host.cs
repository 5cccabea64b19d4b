// The host's command language: each command stands for what a player does on the phone.
//   tap <object> <parameter>   touch the button with that callback parameter inside the named (active) object,
//                              or else any active button with that parameter which calls that object
//   key Escape                 the back key
//   hold <jump|roar|pause> <s> hold an in-game button for s seconds
//   wait <s>                   let s seconds pass
//   show                       print the texts on screen (every active, rendered TextMesh and GUIText in view)
//   net on|off                 switch the phone's internet connection
//   quit                       leave the game
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

static class Host
{
	static string m_Scene;

	internal static void Boot(string[] args)
	{
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--screen":
					string[] size = args[i + 1].Split('x');
					Engine.SetScreen(int.Parse(size[0]), int.Parse(size[1]));
					break;
				case "--memory":
					Engine.SystemMemorySize = int.Parse(args[i + 1]);
					break;
				case "--seed":
					Engine.Seed(int.Parse(args[i + 1]));
					break;
			}
		}
		BootScene.Register();
		MenuScene.Register();
		GameScenes.Register();
		Engine.LoadFirstScene(BootScene.Name);
		Engine.Frame();
	}

	internal static void Execute(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
		{
			return;
		}
		Console.WriteLine("> " + line.Trim());
		switch (words[0])
		{
			case "tap":
				Tap(words.Length > 1 ? words[1] : "", words.Length > 2 ? string.Join(" ", words, 2, words.Length - 2) : "");
				break;
			case "key":
				Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				Engine.Frame();
				break;
			case "hold":
				Hold(words[1], Seconds(words, 2, 0.1f));
				break;
			case "wait":
				Engine.Run(Seconds(words, 1, 1f));
				break;
			case "show":
				Show();
				break;
			case "net":
				Engine.InternetReachability = words.Length > 1 && words[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
				break;
			case "quit":
				Engine.Quit();
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
		if (Engine.LoadedLevelName != m_Scene)
		{
			m_Scene = Engine.LoadedLevelName;
			Console.WriteLine("  (scene " + m_Scene + ")");
		}
	}

	static float Seconds(string[] words, int index, float fallback)
	{
		return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : fallback;
	}

	static void Tap(string objectName, string parameter)
	{
		GameObject menu = GameObject.Find(objectName);
		if (menu == null)
		{
			Console.WriteLine("nothing named " + objectName + " on screen");
			return;
		}
		List<Component> buttons = new List<Component>(menu.GetComponentsInChildren(typeof(ButtonScript)));
		foreach (GameObject go in Engine.AllObjects)
		{
			ButtonScript b = go.active ? (ButtonScript)go.GetComponent(typeof(ButtonScript)) : null;
			if (b != null && b.m_CallbackScript == menu)
			{
				buttons.Add(b);
			}
		}
		foreach (Component c in buttons)
		{
			ButtonScript button = (ButtonScript)c;
			if (button.gameObject.active && string.Equals(button.m_CallbackParameter, parameter, StringComparison.OrdinalIgnoreCase))
			{
				Touch(button.gameObject, 0f);
				return;
			}
		}
		Console.WriteLine("no button " + parameter + " in " + objectName);
	}

	static void Hold(string button, float seconds)
	{
		GameObject player = GameObject.Find("ZillaControl");
		ZillaController zilla = player == null ? null : (ZillaController)player.GetComponent(typeof(ZillaController));
		if (zilla == null)
		{
			Console.WriteLine("not in a stage");
			return;
		}
		ZillaInputController input = button == "jump" ? zilla.jumpButton : button == "roar" ? zilla.roarButton : zilla.pauseButton;
		Touch(input.gameObject, seconds);
	}

	static void Touch(GameObject target, float seconds)
	{
		Engine.MouseDown(target);
		Engine.Frame();
		if (seconds > 0f)
		{
			Engine.Run(seconds);
		}
		Engine.MouseUp(target);
		Engine.Frame();
	}

	/// <summary>Prints the active texts in view of an active camera (the code hides things by moving them 1000 units aside).</summary>
	static void Show()
	{
		List<Vector3> cameras = new List<Vector3>();
		foreach (GameObject go in Engine.AllObjects)
		{
			Camera cam = (Camera)go.GetComponent(typeof(Camera));
			if (go.active && cam != null && cam.enabled)
			{
				cameras.Add(go.transform.position);
			}
		}
		foreach (GameObject go in Engine.AllObjects)
		{
			Vector3 p = go.transform.position;
			if (!go.active || (go.renderer != null && !go.renderer.enabled) || !cameras.Exists(c => Math.Abs(c.x - p.x) < 500 && Math.Abs(c.y - p.y) < 500))
			{
				continue;
			}
			TextMesh mesh = (TextMesh)go.GetComponent(typeof(TextMesh));
			GUIText gui = (GUIText)go.GetComponent(typeof(GUIText));
			string text = mesh != null ? mesh.text : gui != null ? gui.text : null;
			if (!string.IsNullOrEmpty(text))
			{
				Console.WriteLine("  " + go.name + ": " + text.Replace("\n", " / "));
			}
		}
	}
}
