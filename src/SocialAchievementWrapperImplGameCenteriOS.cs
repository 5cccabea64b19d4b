/*
 * Sends scores and achievements to Game Center on iOS through GameCenterBinding calls and receives
 * the results through GameCenterManager events. _ConnectToSocialPlugin must run first: it starts
 * authentication and subscribes the handlers. The playerAuthenticated handler then replays
 * achievements and scores kept in PlayerPrefs. Each report stores its value under the entry's
 * internal key before sending, so a report made while signed out can be resent later. The finish
 * handlers then delete a stored score or zero a stored achievement, which keeps the next resend
 * from sending it again.
 */
using UnityEngine;
using System;

internal class SocialAchievementWrapperImplGameCenteriOS : SocialAchievementBase, IAchievementWrapper
{
    
    #region IAchievementWrapper implementation

	/// <summary>
	/// The resends run right after the authentication request, without waiting for the
	/// playerAuthenticated event. If the handlers are subscribed, that event resends again.
	/// </summary>
	public void _ReAuthenticate ()
	{
		Debug.Log("reauthenticate local player at GC");
		GameCenterBinding.authenticateLocalPlayer();

		_ResendAchievements();
		_ResendScore();
	}

	#region scores
	public void ReportScore (int score, int index)
	{
		Debug.Log("adding score: "+score + " to GCs board: "+LeaderBoardIds[index].gameCenterIdent);

		// The score is stored before it is sent. It stays stored until reportScoreFinished deletes
		// the key named in that event.
		PlayerPrefs.SetInt(LeaderBoardIds[index].internalIdent, score);

		GameCenterBinding.reportScore(score, LeaderBoardIds[index].gameCenterIdent);
	}

	public bool IsAvailable ()
	{
		// Every platform other than the iPhone player returns false, so the binding is queried
		// only on the device.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			return GameCenterBinding.isGameCenterAvailable();
		}
		return false;
	}
	
	public void _ShowAchievements ()
	{
		Debug.Log("show achievements for GC");

		// get latest achievements from GC
		GameCenterBinding.getAchievements();

		// The achievements screen is shown immediately after the fetch request, with no wait for
		// its result.
		GameCenterBinding.showAchievements();
	}
	
	/// <summary>
	/// The scope and the entry's Game Center id are both passed to the binding.
	/// </summary>
	public void _ShowLeaderboardWithTimeScopeAndCategory (GameCenterLeaderboardTimeScope scope, int index )
	{
		Debug.Log("show leaderboard: "+LeaderBoardIds[index].gameCenterIdent+" for GC with scope: "+scope);

		// only active leaderboard is supported
		GameCenterBinding.showLeaderboardWithTimeScopeAndCategory(scope, LeaderBoardIds[index].gameCenterIdent);
	}
	#endregion
	
	#region achievements
	public void _ReportAchievement (int index, float progress)
	{
		Debug.Log("sending GC achievement: "+AchievementsIds[index].gameCenterIdent+" to gamecenter plugin. progress: "+progress);
	
		// keep track of achievements reported. if there was no user logged in resend it as soon as possible
		PlayerPrefs.SetInt(AchievementsIds[index].internalIdent,Convert.ToInt32(progress));

		// The binding receives the unrounded float. The stored int is rounded to the nearest value
		// with ties to even, so 99.6 becomes 100 and 0.5 becomes 0.
		GameCenterBinding.reportAchievement(AchievementsIds[index].gameCenterIdent, progress);
	}
	#endregion
	
	
	public bool _ConnectToSocialPlugin ()
	{
		Debug.Log("GC connecting");

		// Sign in to Game Center
		if (GameCenterBinding.isGameCenterAvailable()) {

			GameCenterBinding.authenticateLocalPlayer();

			Debug.Log("GameCenter is available. setting up event handlers");

			// Listen to all the events to see them in the console
			GameCenterManager.playerAuthenticated += GameCenterManager_playerAuthenticated;
			// These handlers are added with += and never removed. Each successful call adds
			// another copy of each one, and every copy runs on later events.
			GameCenterManager.reportAchievementFinished += GameCenterManager_reportAchievementFinished;
			GameCenterManager.reportScoreFinished += GameCenterManager_reportScoreFinished;
			GameCenterManager.loadAchievementsFailed += GameCenterManager_loadAchievementsFailed;
			GameCenterManager.playerFailedToAuthenticate += GameCenterManager_playerFailedToAuthenticate;
			GameCenterManager.reportAchievementFailed += GameCenterManager_reportAchievementFailed;
			GameCenterManager.reportScoreFailed += GameCenterManager_reportScoreFailed;

			return true;
		} else {
			// When Game Center is unavailable no handlers are subscribed, so stored values can
			// only be replayed through _ReAuthenticate.
			Debug.LogError("GC is not available. not connecting!");
		}
		return false;
	}
	
	void GameCenterManager_playerAuthenticated ()
	{
		Debug.Log("player has authenticated at GC. now resend old scores and achievements");

		// check for closed achievements
		_ResendAchievements();
		
		// check if there are still some old scores to report
		_ResendScore();
	}
	
	public void _ResendAchievements ()
	{
		PlayerPrefs.SetInt("gamecenter_resend", 1);

		// check if there are still some old achievements to report
		for (int i = 0; i < AchievementsIds.Count; i++) {
		
			// Only stored values of at least 1 are resent, so achievements zeroed by
			// reportAchievementFinished are skipped.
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
		
			// Every stored key is resent, 0 included, until reportScoreFinished deletes it.
			if(PlayerPrefs.HasKey(LeaderBoardIds[i].internalIdent)){
				Debug.Log("Resend Score "+LeaderBoardIds[i].internalIdent);
				ReportScore(PlayerPrefs.GetInt(LeaderBoardIds[i].internalIdent,0),i);
			}
		}
	}
	
	/// <summary>
	/// This deletes the PlayerPrefs key named by ident. The stored score is cleared only when ident
	/// matches the entry's internalIdent, which is the key _ResendScore looks up.
	/// </summary>
	void GameCenterManager_reportScoreFinished (string ident)
	{
		Debug.Log("reporting score "+ident+" finished successful");
		PlayerPrefs.DeleteKey(ident);
	}
	
	void GameCenterManager_reportAchievementFinished (string identifier)
	{
		// The text after the last underscore picks the key, so an identifier such as abc_7 zeroes
		// Achievements_7. An identifier with no underscore is used whole. A zeroed value is below
		// 1, so _ResendAchievements will skip it.
		string[] t =identifier.Split('_');
		Debug.Log("reporting Achievements "+identifier+" finished successful");
		Debug.Log("reporting Achievements Achievements_"+t[t.Length-1]+" finished");
		PlayerPrefs.SetInt("Achievements_"+t[t.Length-1], 0);
	}
	
	
	
	void GameCenterManager_loadAchievementsFailed (string error)
	{
		Debug.LogError("loading Achievements failed. error: " + error);
	}
	
	void GameCenterManager_loadCategoryTitlesFailed (string error)
	{
		Debug.LogError("loading titles failed. error: " + error);
	}
	
	void GameCenterManager_loadPlayerDataFailed (string error)
	{
		Debug.LogError("loading player data failed. error: " + error);
	}
	
	void GameCenterManager_playerFailedToAuthenticate (string error)
	{
		Debug.LogError("loading player authentication failed. error: " + error);
	}
	
	void GameCenterManager_retrieveScoresForPlayerIdFailed (string error)
	{
		Debug.LogError("retrieving scores for player id failed. error: " + error);
	}
	
	void GameCenterManager_retrieveScoresFailed (string error)
	{
		Debug.LogError("retrieving scores failed. error: " + error);
	}
	
	void GameCenterManager_retrieveAchievementMetadataFailed (string error)
	{
		Debug.LogError("retrieving Achievements metadata failed. error: " + error);
	}
	
	void GameCenterManager_resetAchievementsFailed (string error)
	{
		Debug.LogError("resetting Achievements failed. error: " + error);
	}
	
	void GameCenterManager_reportScoreFailed (string error)
	{
		Debug.LogError("reporting score failed. error: " + error);
	}
	
	void GameCenterManager_reportAchievementFailed (string error)
	{
		Debug.LogError("reporting Achievements failed. error: " + error);
	}
	
	/// <summary>
	/// The answer comes from the binding, not from any state held here.
	/// </summary>
	public bool _IsUserAuthenticated ()
	{
		return GameCenterBinding.isPlayerAuthenticated ();
	}
	
	public void ShowDashboard ()
	{
		Debug.LogError("no dashboard for GC");
	}
    #endregion
}
