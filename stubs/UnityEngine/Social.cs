// Part of the engine stand-in: stands in for Unity's Social API and its Game Center platform, used only
// by an iOS/Mac wrapper this Android build never creates; it answers "not available".
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement { }

	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ShowLeaderboardUI();
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform : ISocialPlatform
	{
		class NoUser : ILocalUser
		{
			/// <summary>
			/// Sign-in always fails here, because the callback gets false at once, where Unity's
			/// Game Center platform asks Game Center to sign the player in.
			/// </summary>
			public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
			public bool authenticated => false;
		}

		public ILocalUser localUser { get; } = new NoUser();
		public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
		public void ReportProgress(string id, double progress, Action<bool> callback) { callback?.Invoke(false); }
		public void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(new IAchievement[0]); }
		public void ShowAchievementsUI() { Engine.Print("GameCenter not available: ShowAchievementsUI"); }
		public void ShowLeaderboardUI() { Engine.Print("GameCenter not available: ShowLeaderboardUI"); }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static SocialPlatforms.ISocialPlatform active;
		public static SocialPlatforms.ISocialPlatform Active
		{
			get => active ?? (active = new SocialPlatforms.GameCenter.GameCenterPlatform());
			set => active = value;
		}
		public static SocialPlatforms.ILocalUser localUser => Active.localUser;
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}
