/*
 * Supplies fixed app settings to social plugins. The achievement and leaderboard ID resource names
 * depend on whether AppInfoService reports the free version; otherwise the HD names are used.
 */
using UnityEngine;
 
internal class GameCenterConfigImpl: ISocialPluginConfig,ISocialPluginWithLeaderboardAndAchievementsConfig
{
	public string AppName
	{
		get { return "Demolition Dash"; }
	}

	public string AppKey
	{
		get { return "YOUR_APP_KEY"; }
	}
	
	public string AppSecret
	{
		get { return "YOUR_APP_SECRET"; }
	}
	
	public string AppId
	{
		get { return "YOUR_APP_ID"; }
	}
	
	public string PathAchievementFile
	{
		get
		{
			if(AppInfoService.IsFreeVersion)
				return "achievementsID_free";
			else
				return "achievementsID_HD";
		}
	}
	
	public string PathLeaderboardFile
	{
		get
		{
			if(AppInfoService.IsFreeVersion)	
				return "leaderboardID_free";
			else
				return "leaderboardID_HD";
		}
	}
}
