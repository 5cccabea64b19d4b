// Part of the engine stand-in: stands in for Unity's Input, Screen, SystemInfo, Time, Debug, Event/GUI and
// the device enums. Values come from the host (see Engine); defaults are a landscape 800x480 phone.
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum EventType { mouseDown = 0, mouseUp = 1, Repaint = 7, Layout = 8 }

	public static class Input
	{
		// True during the one frame after Engine.PressKey.
		public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
		public static Touch[] touches => Engine.Touches.ToArray();
		public static int touchCount => Engine.Touches.Length;
		public static Vector3 mousePosition => Vector3.zero;
		public static DeviceOrientation deviceOrientation => Engine.DeviceOrientation;
	}

	public static class Screen
	{
		internal static int w = 800, h = 480;
		public static int width => w;
		public static int height => h;
		public static Resolution currentResolution => new Resolution { width = w, height = h };
		static ScreenOrientation o = ScreenOrientation.LandscapeLeft;
		public static ScreenOrientation orientation
		{
			get => o;
			set { if (value != o) Engine.Print("Screen.orientation " + value); o = value; }
		}
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Engine.Print("Screen.SetResolution " + width + "x" + height + (fullscreen ? " fullscreen" : ""));
			if (width > 0 && height > 0) { w = width; h = height; }
		}
	}

	public static class SystemInfo
	{
		public static int systemMemorySize => Engine.SystemMemorySize;
		public static string operatingSystem => "Android OS (engine stand-in)";
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	// One line per message, printed and appended to Engine.Log.
	public static class Debug
	{
		public static void Log(object message) { Engine.Print((message ?? "Null").ToString()); }
		public static void LogWarning(object message) { Engine.Print("WARNING: " + (message ?? "Null")); }
		public static void LogError(object message) { Engine.Print("ERROR: " + (message ?? "Null")); }
	}

	// OnGUI only ever sees a repaint event: the host delivers taps as touches (Input.touches) instead.
	public class Event
	{
		public static Event current { get; } = new Event();
		public EventType type => EventType.Repaint;
	}

	public static class GUI
	{
		public static bool Button(Rect position, string text) => false;
	}
}
