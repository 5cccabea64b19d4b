/*
 * Reports scores and achievements through a shared static GameCenterPlatform on macOS, and stores
 * each reported value in PlayerPrefs under the entry's internal key. Callers pick entries by index
 * into the LeaderBoardIds and AchievementsIds lists. _ConnectToSocialPlugin starts authentication.
 * Its callback makes the shared platform the active Social platform and then replays the stored
 * achievements and scores through the two resend methods. The finish callbacks only log, so stored
 * values stay in PlayerPrefs and are sent again on every later resend.
 */
using UnityEngine;
using System;

internal class SocialAchievementWrapperImplGameCenterMacOS : SocialAchievementBase, IAchievementWrapper
{
    #region IAchievementWrapper implementation
	    
	/// <summary>
	/// The resends below run right away, without waiting for the authentication callback. If
	/// authentication succeeds, that callback resends everything a second time.
	/// </summary>
	public void _ReAuthenticate ()
	{
		Debug.Log("reauthenticate local player at GC");
		m_gameCenter.localUser.Authenticate(GameCenterManager_playerAuthenticated);
	
		_ResendAchievements();
		_ResendScore();
	}
	
	#region scores
	
	/// <summary>
	/// Static, so every instance shares one platform object and its authenticated user.
	/// </summary>
	private static UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform m_gameCenter = new UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform();
	
	public void ReportScore (int score, int index)
	{
		Debug.Log("adding score: "+score+" to GCs board: "+LeaderBoardIds[index].gameCenterIdent);
	
		// The score is stored before it is sent, so _ResendScore can replay it even if no user was
		// signed in.
		PlayerPrefs.SetInt(LeaderBoardIds[index].internalIdent, score);
	
		m_gameCenter.ReportScore(score, LeaderBoardIds[index].gameCenterIdent, GameCenterManager_reportScoreFinished);
	}
	
	public bool IsAvailable ()
	{
		if(UnityEngine.SystemInfo.operatingSystem.Contains(string.Empty))
		{
		}
		
		// This reads Social.localUser rather than m_gameCenter's user, so it depends on whichever
		// platform Social.Active currently holds.
		return UnityEngine.Social.localUser.authenticated;
	}
	
	public void _ShowAchievements ()
	{
		Debug.Log("show achievements for GC");
		
		// get latest achievements from GC
		m_gameCenter.LoadAchievements(AchievementsLoaded);
		
		// The UI opens without waiting for the load, and the load callback only logs.
		m_gameCenter.ShowAchievementsUI();
	}
	
	void AchievementsLoaded (UnityEngine.SocialPlatforms.IAchievement[] achievements)
	{
		Debug.Log("achievements have been loaded");
	}
	
	
	/// <summary>
	/// scope and index only appear in the log. ShowLeaderboardUI selects no particular board.
	/// </summary>
	public void _ShowLeaderboardWithTimeScopeAndCategory (GameCenterLeaderboardTimeScope scope, int index )
	{
		Debug.Log("show leaderboard: "+LeaderBoardIds[index].gameCenterIdent+" for GC with scope: "+scope);
	
		// only active leaderboard is supported
		m_gameCenter.ShowLeaderboardUI();
	}

	public void _ReportAchievement (int index, float progress)
	{
		Debug.Log("sending GC achievement: "+AchievementsIds[index].gameCenterIdent+" to gamecenter plugin. progress: "+progress);
	
		// The platform gets progress as a double. The stored int is rounded to the nearest value,
		// with ties to even, so 99.6 is kept as 100 and 0.5 as 0.
		m_gameCenter.ReportProgress(AchievementsIds[index].gameCenterIdent, Convert.ToDouble(progress), GameCenterManager_reportAchievementFinished);
	
		// keep track of achievements reported. if there was no user logged in resend it as soon as possible
		PlayerPrefs.SetInt(AchievementsIds[index].internalIdent,Convert.ToInt32(progress));
	}
	
	public bool _ConnectToSocialPlugin ()
	{
		Debug.Log("GC connecting");
		
		// function automaticly gets called when player is authenticated
		m_gameCenter.localUser.Authenticate(GameCenterManager_playerAuthenticated);
		return true;
	}
	
	/// <summary>
	/// Social.Active is switched to this platform and the stored values are replayed only when
	/// authentication succeeded. A failure only produces the log line.
	/// </summary>
	void GameCenterManager_playerAuthenticated (bool authenticated)
	{
		Debug.Log("player has authenticated at GC. now resend old scores and achievements");
		if(authenticated){
			UnityEngine.Social.Active = m_gameCenter;
			_ResendAchievements();
			_ResendScore();
		}
	}
	
	public void _ResendAchievements ()
	{
		PlayerPrefs.SetInt("gamecenter_resend", 1);
	
		// check if there are still some old achievements to report
		for (int i = 0; i < AchievementsIds.Count; i++) {
		
			// Only stored values of 1 or more are replayed, so a 0 is skipped. Each replay goes
			// through _ReportAchievement, which writes the same value back.
			if(PlayerPrefs.HasKey(AchievementsIds[i].internalIdent) && PlayerPrefs.GetInt(AchievementsIds[i].internalIdent,0) >= 1)
			{
				Debug.Log("Resend Achievements_"+(i));
				_ReportAchievement(i, PlayerPrefs.GetInt(AchievementsIds[i].internalIdent));
			}
			else{
				Debug.Log("no resending: "+AchievementsIds[i].internalIdent+" : "+PlayerPrefs.HasKey(AchievementsIds[i].internalIdent)+ " : "+PlayerPrefs.GetInt(AchievementsIds[i].internalIdent));
			}	
		}
		Debug.Log("Achievements Resent GameCenter cnt: "+AchievementsIds.Count);
	}
	
	public void _ResendScore ()
	{
		PlayerPrefs.SetInt("gamecenter_resend", 1);
	
		// check if there are still some old scores to report
		for (int i = 0; i < LeaderBoardIds.Count; i++) {
		
			// Every stored score is replayed, 0 included. ReportScore rewrites the same key with
			// the same value.
			if(PlayerPrefs.HasKey(LeaderBoardIds[i].internalIdent)){
				Debug.Log("Resend Score "+LeaderBoardIds[i].internalIdent);
				ReportScore(PlayerPrefs.GetInt(LeaderBoardIds[i].internalIdent,0),i);
			}
		}
	}
	
	void GameCenterManager_reportScoreFinished (bool reportSuccessful)
	{
		if(reportSuccessful){
			Debug.Log("reporting last score finished successful");
		}
	}
	
	void GameCenterManager_reportAchievementFinished (bool successful)
	{
		if(successful)
		{
		}
	}
	
	public bool _IsUserAuthenticated ()
	{
		return UnityEngine.Social.localUser.authenticated;
	}
	#endregion
	
	public void ShowDashboard ()
	{
		UnityEngine.Social.ShowLeaderboardUI();
	}
    #endregion
}
