using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the achievement plugins: keeps the config and the id tables, and forwards the game's
/// static calls to the active plugin (AchievementPluginMgr). Id files are text resources, one row
/// per line, line i = index i: "internalIdent;gameCenterIdent;openFeintIdent"; blank lines are skipped.
/// </summary>
internal abstract class SocialAchievementBase
{
	protected ISocialPluginWithLeaderboardAndAchievementsConfig SocialPluginConfig { get; private set; }
	protected List<LeaderBoardIdent> AchievementsIds { get; private set; }
	protected List<LeaderBoardIdent> LeaderBoardIds { get; private set; }

	public void Initialize(ISocialPluginWithLeaderboardAndAchievementsConfig config)
	{
		SocialPluginConfig = config;
		AchievementsIds = LoadIds(config.PathAchievementFile);
		LeaderBoardIds = LoadIds(config.PathLeaderboardFile);
	}

	private static List<LeaderBoardIdent> LoadIds(string resource)
	{
		List<LeaderBoardIdent> ids = new List<LeaderBoardIdent>();
		TextAsset file = (TextAsset)Resources.Load(resource);
		if (file == null)
		{
			Debug.LogError("id file not found: " + resource);
			return ids;
		}

		foreach (string line in file.text.Split('\n'))
		{
			if (line.Trim().Length == 0)
			{
				continue;
			}
			string[] fields = line.Trim().Split(';');
			LeaderBoardIdent ident = new LeaderBoardIdent();
			ident.internalIdent = fields[0];
			ident.gameCenterIdent = fields[1];
			ident.openFeintIdent = Convert.ToInt64(fields[2]);
			ids.Add(ident);
		}
		return ids;
	}

	internal static void ShowAchievements()
	{
		AchievementPluginMgr.GetAchievementWrapper()._ShowAchievements();
	}

	internal static void ShowLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope scope, int index)
	{
		AchievementPluginMgr.GetAchievementWrapper()._ShowLeaderboardWithTimeScopeAndCategory(scope, index);
	}

	internal static void ReportAchievement(int index, float progress)
	{
		AchievementPluginMgr.GetAchievementWrapper()._ReportAchievement(index, progress);
	}
}
