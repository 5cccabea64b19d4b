// Part of the engine stand-in: stands in for Unity's legacy Animation component. Art is missing, so every
// clip a script names exists as a blank clip of Engine.DefaultClipLength seconds; only timing is simulated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class AnimationState
	{
		internal bool playing;
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1;
		public float length => clip.length;
	}

	public class Animation : Behaviour
	{
		static readonly List<Animation> all = new List<Animation>();
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		public Animation() { all.Add(this); }

		// Any name gives a state; an unknown one gets a blank clip on demand.
		public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name) ?? Add(new AnimationClip { name = name });

		AnimationState Add(AnimationClip c)
		{
			var s = new AnimationState { name = c.name, clip = c };
			states.Add(s);
			return s;
		}

		// An animation on an inactive object or a disabled component does not advance, so it does not count as
		// playing (menus polling isPlaying never wait on it); its states resume when it is active again.
		public bool isPlaying => enabled && go.active && states.Any(s => s.playing);

		// Stops the other states; a state keeps its time (0 unless a script set it), as Unity's Play does.
		public bool Play(string name) => Play(this[name]);
		public bool Play() => clip != null && Play(states.FirstOrDefault(s => s.clip == clip) ?? Add(clip));
		bool Play(AnimationState st)
		{
			foreach (var s in states) if (s != st && s.playing) { s.playing = false; s.time = 0; }
			return st.playing = true;
		}

		public void Stop() { foreach (var s in states) { s.playing = false; s.time = 0; } }
		public void Rewind() { foreach (var s in states) s.time = 0; }

		// Loop never ends; otherwise a state that reaches its length stops and goes back to time 0 (Unity's Once),
		// so a script that sets time = length and plays sees isPlaying false from the next frame on; a clip with a
		// pose leaves its object there.
		internal static void Step(float dt)
		{
			all.RemoveAll(a => a.destroyed);
			foreach (var a in all.ToArray())
			{
				if (!a.enabled || !a.go.active) continue;
				foreach (var s in a.states.Where(s => s.playing))
				{
					s.time += dt * s.speed;
					if (a.wrapMode != WrapMode.Loop && (s.speed >= 0 ? s.time >= s.length : s.time <= 0))
					{
						s.playing = false; s.time = 0;
						if (s.clip.pose.HasValue) a.transform.localPosition = s.clip.pose.Value;
					}
				}
			}
		}
	}
}
