// Part of the engine stand-in: stands in for Unity's player loop (frames, lifecycle messages, scene
// loading, SendMessage dispatch) and holds the host-facing API the console host drives it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameStep = 1f / 30f;
		public static int FrameCount;
		public static int SystemMemorySize = 512;
		public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static DeviceOrientation DeviceOrientation = DeviceOrientation.FaceUp;   // lying flat: no landscape reading
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		public static string DeviceId = "android-0000000000000001";
		public static int DensityDpi = 240;
		public static float ScaledDensity = 1.5f;
		public static float DefaultClipLength = 0.5f;
		// Touches reported by Input.touches/touchCount during the following frames (empty by default).
		public static Touch[] Touches = new Touch[0];
		public static List<string> Log = new List<string>();
		public static int ExceptionCount;
		public static bool QuitRequested;
		public static string LoadedLevelName;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		internal static System.Random rng = new System.Random(0);
		internal static float realTime;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly List<(string name, bool additive, AsyncOperation op)> loads = new List<(string, bool, AsyncOperation)>();
		static readonly List<(MonoBehaviour owner, IEnumerator it, Coroutine co)> routines = new List<(MonoBehaviour, IEnumerator, Coroutine)>();
		static List<MonoBehaviour> deferred;   // non-null while a scene builder runs
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		public static IEnumerable<GameObject> AllObjects => objects.ToArray();
		internal static bool Loading => loads.Count > 0;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void LoadFirstScene(string name) { Load(name, false); }
		public static void SetScreen(int width, int height) { Screen.w = width; Screen.h = height; }
		public static void PressKey(KeyCode key) { pressed.Add(key); }
		public static void Seed(int seed) { rng = new System.Random(seed); }
		public static void SetClipLength(Animation a, string clip, float seconds) { a[clip].clip.length = seconds; }
		// Scene data standing for a blank clip's curves: where the clip leaves its object (local position) when it ends.
		public static void SetClipPose(Animation a, string clip, Vector3 localPosition) { a[clip].clip.pose = localPosition; }

		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f; t += FrameStep) Frame();
		}

		public static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			foreach (var b in Behaviours()) Send(b, "OnApplicationQuit", null, false);
			PlayerPrefs.Save();
		}

		// Destroys every object (OnDestroy sent, so scripts drop their static event handlers), forgets pending work,
		// log and clock (registered scenes stay); PlayerPrefs reload from file.
		public static void Reset()
		{
			foreach (var g in objects.ToArray()) Kill(g, true);
			objects.Clear(); doomed.Clear(); loads.Clear(); routines.Clear(); pressed.Clear(); down.Clear(); Log.Clear();
			FrameCount = ExceptionCount = 0; QuitRequested = false; LoadedLevelName = null; Touches = new Touch[0];
			Time.time = Time.deltaTime = realTime = 0; Time.timeScale = 1; PlayerPrefs.prefs = null;
		}

		public static void Frame()
		{
			FrameCount++;
			down.Clear(); down.UnionWith(pressed); pressed.Clear();
			// Each frame advances the clocks by exactly FrameStep (game time scaled by timeScale),
			// unlike Unity, which measures the real time between frames.
			Time.deltaTime = FrameStep * Time.timeScale; Time.time += Time.deltaTime; realTime += FrameStep;
			var bs = Behaviours();
			foreach (var b in bs) if (Live(b) && !b.started) { b.started = true; Send(b, "Start", null, false); }
			// FixedUpdate and physics run once a frame and not at all while timeScale is 0, unlike
			// Unity, which runs them on a fixed timestep, zero or more times a frame.
			if (Time.deltaTime > 0) { Each(bs, "FixedUpdate"); Rigidbody.Step(Time.deltaTime); }   // once a frame; none while time stands
			Each(bs, "Update");
			foreach (var r in routines.ToArray()) Step(r);
			Each(bs, "LateUpdate");
			// Animations advance after LateUpdate, unlike Unity, which evaluates them between
			// Update and LateUpdate, so a clip's end pose overrides a position set in LateUpdate
			// that frame.
			Animation.Step(Time.deltaTime);
			// Sent once a frame, unlike Unity, which calls OnGUI once for each GUI event.
			Each(bs, "OnGUI");
			while (doomed.Count > 0) { var d = doomed.ToArray(); doomed.Clear(); foreach (var o in d) Kill(o, true); }
			var todo = loads.ToArray(); loads.Clear();
			foreach (var l in todo) { Load(l.name, l.additive); if (l.op != null) l.op.isDone = true; }
		}

		static void Each(List<MonoBehaviour> bs, string msg)
		{
			foreach (var b in bs) if (Live(b) && b.started) Send(b, msg, null, false);
		}

		static bool Live(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.go.active;

		static List<MonoBehaviour> Behaviours()
		{
			var l = new List<MonoBehaviour>();
			foreach (var g in objects.ToArray()) if (g.active) l.AddRange(g.comps.OfType<MonoBehaviour>());
			return l;
		}

		// ---- scenes ----
		internal static AsyncOperation Request(string name, bool additive, bool async)
		{
			var op = async ? new AsyncOperation() : null;
			if (!additive) { foreach (var l in loads) if (l.op != null) l.op.isDone = true; loads.Clear(); }
			loads.Add((name, additive, op));
			return op;
		}

		static void Load(string name, bool additive)
		{
			if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' is not registered with the engine"); return; }
			if (!additive)
			{
				foreach (var g in objects.ToArray()) if (!g.destroyed && g.transform.parent == null && !g.keep) Kill(g, true);
				LoadedLevelName = name;
			}
			// Builders set serialized fields after AddComponent, so Awake/OnEnable wait until the builder is done.
			deferred = new List<MonoBehaviour>();
			try { build(); } catch (Exception e) { Report(e); }
			var wake = deferred; deferred = null;
			foreach (var b in wake) { b.deferred = false; if (!b.destroyed && !b.awoken && b.go.active) Wake(b); }
		}

		// ---- lifecycle ----
		internal static void Added(Component c)
		{
			if (!(c is MonoBehaviour b)) return;
			if (deferred != null) { b.deferred = true; deferred.Add(b); }
			else if (c.go.active) Wake(b);
		}

		internal static void Wake(MonoBehaviour b)
		{
			if (b.deferred) return;
			b.awoken = true;
			Send(b, "Awake", null, false);
			if (!b.destroyed && b.enabled && b.go.active) Send(b, "OnEnable", null, false);
		}

		internal static void Activated(GameObject g, bool on)
		{
			foreach (var b in g.comps.OfType<MonoBehaviour>().ToArray())
				if (!b.awoken) { if (on) Wake(b); }
				else if (b.enabled) Send(b, on ? "OnEnable" : "OnDisable", null, false);
		}

		internal static void Destroy(Object o) { if (!o.destroyed && !doomed.Contains(o)) doomed.Add(o); }

		internal static void Kill(Object o, bool notify)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				foreach (var ch in g.transform.children.ToArray()) Kill(ch.go, notify);
				foreach (var c in g.comps.ToArray()) Kill(c, notify);
				g.destroyed = true;
				objects.Remove(g);
				g.transform.SetParent(null);
			}
			else if (o is Component c)
			{
				if (notify && c is MonoBehaviour b && b.awoken)
				{
					if (b.enabled && b.go.active) Send(b, "OnDisable", null, false);
					Send(b, "OnDestroy", null, false);
				}
				c.destroyed = true;
				if (!c.go.destroyed && !(c is Transform)) c.go.comps.Remove(c);
			}
			else o.destroyed = true;
		}

		// ---- coroutines ----
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator it)
		{
			var r = (owner, it, new Coroutine());
			routines.Add(r);
			Step(r);
			return r.Item3;
		}

		static void Step((MonoBehaviour owner, IEnumerator it, Coroutine co) r)
		{
			var w = r.it.Current;
			// Only an unfinished AsyncOperation or Coroutine holds a routine; any other yielded
			// value resumes it at its next step, unlike Unity, where a WaitForSeconds waits out
			// its time.
			if (w is AsyncOperation a && !a.isDone || w is Coroutine c && !c.done) return;
			bool more = false;
			// A destroyed owner ends the routine, but an inactive object does not, unlike Unity,
			// which stops a script's coroutines when its object is deactivated.
			if (!r.owner.destroyed) try { more = r.it.MoveNext(); } catch (Exception e) { Report(e); }
			if (!more) { r.co.done = true; routines.Remove(r); }
		}

		// ---- messages ----
		// Like Unity, messages reach every script of an active object, disabled ones included; none reach an inactive object.
		internal static bool Broadcast(GameObject go, string name, object arg, bool hasArg)
		{
			bool any = false;
			if (!go.active) return false;
			foreach (var c in go.comps.ToArray()) if (!c.destroyed) any |= Send(c, name, arg, hasArg);
			return any;
		}

		// Calls method `name` (any visibility) on a script, choosing the overload whose parameter type is the most
		// specific one accepting the argument's runtime type; a parameterless method also takes a call with an argument.
		internal static bool Send(Component c, string name, object arg, bool hasArg)
		{
			var t = c.GetType();
			if (!methods.TryGetValue((t, name), out var ms))
			{
				var l = new List<MethodInfo>();
				for (var x = t; x != null && x.Assembly != typeof(Engine).Assembly; x = x.BaseType)
					l.AddRange(x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters));
				methods[(t, name)] = ms = l.ToArray();
			}
			MethodInfo best = null, none = null;
			Type bt = null;
			foreach (var m in ms)
			{
				var ps = m.GetParameters();
				if (ps.Length == 0) { none = none ?? m; continue; }
				var pt = ps[0].ParameterType;
				if (hasArg && (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg)) && (best == null || pt != bt && bt.IsAssignableFrom(pt))) { best = m; bt = pt; }
			}
			var pick = best ?? none;
			if (pick == null) return false;
			try { pick.Invoke(c, pick == best ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			return true;
		}

		// Like Unity, an exception in a callback is logged and the frame goes on.
		internal static void Report(Exception e)
		{
			ExceptionCount++;
			string at = "?";
			foreach (var f in new StackTrace(e, true).GetFrames())
			{
				var m = f.GetMethod();
				var asm = m?.DeclaringType?.Assembly.GetName().Name ?? "System";
				// Only the first frame outside the UnityEngine, System and Microsoft assemblies is
				// printed, unlike Unity, which logs the whole stack trace.
				if (asm == "UnityEngine" || asm.StartsWith("System") || asm.StartsWith("Microsoft")) continue;
				at = m.DeclaringType.FullName + "." + m.Name + (f.GetFileName() == null ? "" : " (" + Path.GetFileName(f.GetFileName()) + ":" + f.GetFileLineNumber() + ")");
				break;
			}
			Print("EXCEPTION: " + e.GetType().Name + ": " + e.Message + " at " + at);
		}

		internal static void Print(string line)
		{
			line = line.Replace("\r", "").Replace("\n", " / ");   // one line per message
			Log.Add(line);
			Console.WriteLine(line);
		}
	}
}
