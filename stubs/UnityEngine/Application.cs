// Part of the engine stand-in: stands in for Unity's Application (scene loading, platform, URLs, quit),
// PlayerPrefs (kept in one file) and Resources (the Resources/ folder copied next to the program).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor => false;
		public static RuntimePlatform platform => Engine.Platform;
		public static NetworkReachability internetReachability => Engine.InternetReachability;
		/// <summary>
		/// The program's own folder with trailing separators cut, whereas on an Android device
		/// Unity gives the path of the APK.
		/// </summary>
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static bool isLoadingLevel => Engine.Loading;

		// All loads happen at the end of the current frame, like Unity's (StartUpGameScript only uses the
		// additive scene's objects after isLoadingLevel turned false).
		public static void LoadLevel(string name) { Engine.Request(name, false, false); }
		public static void LoadLevelAdditive(string name) { Engine.Request(name, true, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) => Engine.Request(name, true, true);

		public static void OpenURL(string url) { Engine.Print("OpenURL " + url); }
		public static void Quit() { Engine.Print("Application.Quit"); Engine.Quit(); }
	}

	// File format, one entry a line: "i|f|s <TAB> key <TAB> value", tabs, newlines and backslashes escaped.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> prefs;

		/// <summary>
		/// GAME_PREFS, if set and non-empty, names the file, else one under the home folder; on
		/// Android, Unity keeps prefs in SharedPreferences instead.
		/// </summary>
		static string Path => Environment.GetEnvironmentVariable("GAME_PREFS") is string p && p != "" ? p
			: System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local/share/arcade-runner/prefs.txt");

		static Dictionary<string, object> All
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(Path))
					foreach (var line in File.ReadAllLines(Path))
					{
						var f = line.Split('\t');
						if (f.Length != 3) continue;
						string k = Unescape(f[1]), v = Unescape(f[2]);
						if (f[0] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) prefs[k] = i;
						else if (f[0] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var x)) prefs[k] = x;
						else if (f[0] == "s") prefs[k] = v;
					}
				return prefs;
			}
		}

		public static bool HasKey(string key) => All.ContainsKey(key);
		public static void DeleteKey(string key) { All.Remove(key); }
		public static void DeleteAll() { All.Clear(); }
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => All.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key) => GetFloat(key, 0);
		public static float GetFloat(string key, float defaultValue) => All.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => All.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) { All[key] = value; }
		public static void SetFloat(string key, float value) { All[key] = value; }
		public static void SetString(string key, string value) { All[key] = value ?? ""; }

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var kv in All)
			{
				var v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(kv.Value is int ? "i" : kv.Value is float ? "f" : "s").Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
			File.WriteAllText(Path, sb.ToString());
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
				if (s[i] != '\\' || i + 1 == s.Length) sb.Append(s[i]);
				else { char c = s[++i]; sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
			return sb.ToString();
		}
	}

	public static class Resources
	{
		static readonly string[] text = { "", ".txt", ".bytes", ".xml", ".json" }, image = { ".png", ".jpg", ".jpeg", ".tga" };

		// `path` (no extension) under <program folder>/Resources: a text file gives a TextAsset, an image a blank
		// Texture2D, anything else null.
		public static Object Load(string path)
		{
			var full = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path);
			var name = System.IO.Path.GetFileName(full);
			foreach (var ext in text) if (File.Exists(full + ext)) return new TextAsset { name = name, text = File.ReadAllText(full + ext) };
			// An image gives a Texture2D with no pixels, unlike Unity, which loads the picture.
			foreach (var ext in image) if (File.Exists(full + ext)) return new Texture2D { name = name };
			return null;
		}
	}
}
