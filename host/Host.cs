// The host's command language: each command stands for what a player does on the phone.
//   tap <object> <parameter>   one touch on the screen point of the button with that callback parameter inside the
//                              named (active) object, or else of any active button with that parameter which calls
//                              that object; the game's touch code decides what it hits. A button out of view or
//                              covered by another collider is not touched.
//   key Escape                 the back key
//   hold <jump|roar|pause> <s> a touch held on an in-game button for s seconds
//   drag <dy>                  one touch in the middle of the screen moving dy pixels up (negative: down)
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
				case "--orientation":
					Engine.DeviceOrientation = args[i + 1] == "left" ? DeviceOrientation.LandscapeLeft : args[i + 1] == "right" ? DeviceOrientation.LandscapeRight : DeviceOrientation.FaceUp;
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
		float number = 0f;
		int at = words[0] == "hold" ? 2 : words[0] == "wait" || words[0] == "drag" ? 1 : words.Length;   // where the command's number stands
		if (at < words.Length && !Number(words[at], out number))
		{
			Console.WriteLine("not understood: " + line.Trim());
			return;
		}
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
				Hold(words.Length > 1 ? words[1] : "", words.Length > 2 ? number : 0.1f);
				break;
			case "wait":
				Engine.Run(words.Length > 1 ? number : 1f);
				break;
			case "drag":
				Drag(number);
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

	static bool Number(string word, out float number)
	{
		return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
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
		string miss = null;
		foreach (Component c in buttons)
		{
			ButtonScript button = (ButtonScript)c;
			if (button.gameObject.active && string.Equals(button.m_CallbackParameter, parameter, StringComparison.OrdinalIgnoreCase))
			{
				Vector3 point;
				Camera cam = Showing(button.transform.position, out point);
				RaycastHit hit = new RaycastHit();
				if (cam != null && Physics.Raycast(cam.ScreenPointToRay(point), out hit, 100f) && hit.collider.gameObject == button.gameObject)
				{
					Touch(point, 0f);
					return;
				}
				miss = miss ?? parameter + (cam == null ? " is not on screen" : hit.collider == null ? " is not hit" : " is covered: the touch hits " + hit.collider.name);
			}
		}
		Console.WriteLine(miss ?? "no button " + parameter + " in " + objectName);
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
		Vector3 point;
		if (Showing(input.transform.position, out point) == null)
		{
			Console.WriteLine(button + " is not on screen");
			return;
		}
		Touch(point, seconds);
	}

	/// <summary>The active camera in whose view the world point lies (the main camera first), and the point on its screen.</summary>
	static Camera Showing(Vector3 world, out Vector3 point)
	{
		List<Camera> cameras = new List<Camera>();
		cameras.Add(Camera.main);
		foreach (GameObject go in Engine.AllObjects)
		{
			cameras.Add(go.active ? (Camera)go.GetComponent(typeof(Camera)) : null);
		}
		foreach (Camera cam in cameras)
		{
			point = cam != null && cam.enabled && cam.gameObject.active ? cam.WorldToScreenPoint(world) : new Vector3(-1, -1, -1);
			if (point.x >= 0 && point.x <= Screen.width && point.y >= 0 && point.y <= Screen.height && point.z >= 0)
			{
				return cam;
			}
		}
		point = Vector3.zero;
		return null;
	}

	/// <summary>One finger on the screen point: it begins, stays s seconds, ends a frame later, then no touch.</summary>
	static void Touch(Vector2 point, float seconds)
	{
		Finger(TouchPhase.Began, point, Vector2.zero);
		Engine.Frame();
		if (seconds > 0f)
		{
			Finger(TouchPhase.Stationary, point, Vector2.zero);
			Engine.Run(seconds);
		}
		Finger(TouchPhase.Ended, point, Vector2.zero);
		Engine.Frame();
		Engine.Touches = new Touch[0];
	}

	/// <summary>One finger from the middle of the screen moving dy pixels up over five frames.</summary>
	static void Drag(float dy)
	{
		Vector2 point = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Finger(TouchPhase.Began, point, Vector2.zero);
		Engine.Frame();
		Vector2 step = new Vector2(0, dy / 5);
		for (int i = 0; i < 5; i++)
		{
			point.y += step.y;
			Finger(TouchPhase.Moved, point, step);
			Engine.Frame();
		}
		Finger(TouchPhase.Ended, point, Vector2.zero);
		Engine.Frame();
		Engine.Touches = new Touch[0];
	}

	static void Finger(TouchPhase phase, Vector2 point, Vector2 delta)
	{
		Engine.Touches = new Touch[] { new Touch { fingerId = 0, phase = phase, position = point, deltaPosition = delta } };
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
