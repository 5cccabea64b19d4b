/*
 * Sends scores and achievements to OpenFeint on iOS through the static OpenFeint calls. The
 * availability check and both dashboards depend on OpenFeint.hasUserApprovedFeint.
 * _ConnectToSocialPlugin subscribes the CallbackFetcherOpenFeint handlers, removing each one first
 * so it stays single, and then presents the approval modal. ReportScore and _ReportAchievement
 * keep each value in PlayerPrefs under the entry's internal key. When the logged-in event arrives,
 * every stored achievement and score is replayed.
 */
using System;
using UnityEngine;
using Gree.Unity;

internal class SocialAchievementWrapperImplOpenFeintiOS : SocialAchievementBase, IAchievementWrapper
{
    public void _ReAuthenticate()
    {
        Debug.Log("reauthenticate OF on iOS. user approved: " + OpenFeint.hasUserApprovedFeint + " is online: " + OpenFeint.isOnline);

        // The modal is presented even when approval was already given. Unlike
        // _ConnectToSocialPlugin, this subscribes no handlers.
        OpenFeint.PresentUserFeintApprovalModal();
        Debug.Log("user approved: " + OpenFeint.hasUserApprovedFeint + " is online: " + OpenFeint.isOnline);
    }

    public void ReportScore(int score, int index)
	{
        Debug.Log("reporting score: " + score + " to leaderboard: " + LeaderBoardIds[index].openFeintIdent);
		// keep track of last score
		PlayerPrefs.SetInt(LeaderBoardIds[index].internalIdent, score);

        // The int score is widened to long for the submission. The stored copy is never cleared
        // here, so every later resend submits it again.
        OpenFeint.SubmitHighScore(Convert.ToInt64(score), LeaderBoardIds[index].openFeintIdent);
	}

    public bool IsAvailable()
    {
        // feint opens up when you want to show your achievements.
		Debug.Log("is OF available: "+OpenFeint.hasUserApprovedFeint);
		// Approval alone decides availability. isOnline is only logged, in _ReAuthenticate.
		return OpenFeint.hasUserApprovedFeint;
	}

    public void _ShowAchievements()
    {
		Debug.Log("show OF achievements");

		// open feint asks for feint approval if it is not already done
		if(!OpenFeint.hasUserApprovedFeint){
			OpenFeint.PresentUserFeintApprovalModal();
			return;
		}

		OpenFeint.LaunchDashboard(OpenFeint.eDashboardPage.ACHIEVEMENTS);
    }

    public void _ShowLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope scope, int index)
    {
        Debug.Log("show OF leaderboard");

        // open feint asks for feint approval if it is not already done
        if (!OpenFeint.hasUserApprovedFeint)
        {
            OpenFeint.PresentUserFeintApprovalModal();
            return;
        }

		OpenFeint.LaunchDashboardWithLeaderboardID(LeaderBoardIds[index].openFeintIdent);
    }

	public void _ReportAchievement (int index, float progress)
	{
        long achievementId = AchievementsIds[index].openFeintIdent;
		Debug.Log("report OF achievement: "+AchievementsIds[index]);
        // keep track of achievements reported. if there was no user logged in resend it as soon as possible
		PlayerPrefs.SetInt(AchievementsIds[index].internalIdent,Convert.ToInt32(progress));

		// progress is only stored, rounded to int. The unlock uses the id alone, so any call
		// unlocks the achievement fully.
		OpenFeint.UnlockAchievement(achievementId);
	}
	
	public bool _ConnectToSocialPlugin ()
	{
		Debug.Log("OF connecting");

        CallbackFetcherOpenFeint.OnUserLoggedInToOF -= OpenFeint_OnUserLoggedIn;
        CallbackFetcherOpenFeint.OnUserLoggedInToOF += OpenFeint_OnUserLoggedIn;

        CallbackFetcherOpenFeint.OnUserLoggedOutOfOF -= OpenFeint_OnUserLoggedOut;
        CallbackFetcherOpenFeint.OnUserLoggedOutOfOF += OpenFeint_OnUserLoggedOut;

        CallbackFetcherOpenFeint.OnChallengeResultSubmitted -= OpenFeint_OnChallengeResultSubmitted;
        CallbackFetcherOpenFeint.OnChallengeResultSubmitted += OpenFeint_OnChallengeResultSubmitted;

        CallbackFetcherOpenFeint.OnHighScoreSubmitted -= OpenFeint_OnHighScoreSubmitted;
        CallbackFetcherOpenFeint.OnHighScoreSubmitted += OpenFeint_OnHighScoreSubmitted;

        CallbackFetcherOpenFeint.OnAchievementUnlocked -= OpenFeint_OnAchievementUnlocked;
        CallbackFetcherOpenFeint.OnAchievementUnlocked += OpenFeint_OnAchievementUnlocked;

		// Returns true whatever the user answers in the modal.
		OpenFeint.PresentUserFeintApprovalModal();
		return true;
	}

	void OpenFeint_OnAchievementUnlocked (bool result)
	{
		Debug.Log("unlocking achievement result: "+result);
    }

	void OpenFeint_OnHighScoreSubmitted (bool result)
	{
		Debug.Log("submitting highscore result: "+result);
	}

	void OpenFeint_OnChallengeResultSubmitted (bool result)
	{
		Debug.Log("challenge submitted result: "+result);
	}


    void OpenFeint_OnUserLoggedIn(string userId)
    {
        Debug.Log("user: " + userId + " logged in succesfully at OF");

        // Every login replays stored values, and nothing clears them afterwards, so the same
        // achievements and scores are sent on each login.
        _ResendAchievements();
        _ResendScore();
    }

    void OpenFeint_OnUserLoggedOut(string userId)
    {
        Debug.Log("user: " + userId + " logged out at OF");
    }

    public void _ResendAchievements()
	{
		Debug.Log("Achievements Resent Feint cnt: "+AchievementsIds.Count);
		
		// check if there are still some old achievements to report
		for (int i = 0; i < AchievementsIds.Count; i++) {
		
			// Stored progress of 1 or more is resent as 100, which also overwrites the stored
			// value with 100.
			if(PlayerPrefs.HasKey(AchievementsIds[i].internalIdent) && PlayerPrefs.GetInt(AchievementsIds[i].internalIdent,0) >= 1)
			{
                Debug.Log("Resend Achievements_" + (i));
				_ReportAchievement(i, 100);
			}
			else{
				Debug.Log("no resending: "+AchievementsIds[i].internalIdent+" : "+PlayerPrefs.HasKey(AchievementsIds[i].internalIdent)+ " : "+PlayerPrefs.GetInt(AchievementsIds[i].internalIdent));
			}	
		}
	}
	
	public void _ResendScore ()
	{
		Debug.Log("Score Resent Feint");
		
		// check if there are still some old scores to report
		for (int i = 0; i < LeaderBoardIds.Count; i++) {
		
			// Every stored score, 0 included, is submitted again.
			if(PlayerPrefs.HasKey(LeaderBoardIds[i].internalIdent.ToString())){
				Debug.Log("Resend Score "+LeaderBoardIds[i].internalIdent);
			ReportScore(PlayerPrefs.GetInt(LeaderBoardIds[i].internalIdent),i);
			}
		}
	}
	
	public bool _IsUserAuthenticated ()
	{
		// Approval stands in for authentication here. A signed-in state is not checked.
		return OpenFeint.hasUserApprovedFeint;
	}
	
	public void ShowDashboard ()
	{
		OpenFeint.LaunchDashboard();
	}
}
