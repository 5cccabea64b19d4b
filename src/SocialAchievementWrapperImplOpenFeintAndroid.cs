/*
 * Sends scores and achievements to OpenFeint on Android through the facade returned by
 * DIContainer.GetOpenFeintFacade, and stores reported values in PlayerPrefs under each entry's
 * internal key. _ConnectToSocialPlugin subscribes the CallbackFetcherOpenFeint handlers and, when
 * no user is logged in, initializes OpenFeint with the SocialPluginConfig credentials;
 * _ReAuthenticate calls it. The login handler here only logs. Stored values are replayed only when
 * a caller invokes the public resend methods.
 */
using System;
using UnityEngine;
using Gree.Unity;

internal class SocialAchievementWrapperImplOpenFeintAndroid : SocialAchievementBase, IAchievementWrapper
{
    /// <summary>
    /// Reconnects only when no user is logged in, and it replays no stored values.
    /// </summary>
    public void _ReAuthenticate()
    {
        if (!DIContainer.GetOpenFeintFacade().isUserLoggedIn())
        {
            _ConnectToSocialPlugin();
            return;
        }
    }

    public void ReportScore(int score, int index)
    {
        Debug.Log("report score: " + score + " ident: " + LeaderBoardIds[index].openFeintIdent);

        // In the editor the score is neither sent nor stored.
        if (!Application.isEditor)
		{
            // check if user is already logged in to send data to OF.
            if (DIContainer.GetOpenFeintFacade().isUserLoggedIn())
            {
                // The long OpenFeint id is sent as its decimal string.
                DIContainer.GetOpenFeintFacade().SubmitScore(LeaderBoardIds[index].openFeintIdent.ToString(), score);
            }

			// keep track of achievements reported. if there was no user logged in resend it as soon as possible
			PlayerPrefs.SetInt(LeaderBoardIds[index].internalIdent, score);
		}
	}

    public bool IsAvailable()
    {
        // feint opens up when you want to show your achievements.
        return DIContainer.GetOpenFeintFacade().isUserLoggedIn();
    }

    public void _ShowAchievements()
    {
        // In the editor the call is skipped entirely.
        if (!Application.isEditor)
		{
            Debug.Log("show achievements");

            DIContainer.GetOpenFeintFacade().LaunchAchievements();
        }
    }

	/// <summary>
	/// scope is ignored: the board is picked by the entry's OpenFeint id. Unlike the other facade
	/// calls, this one also runs in the editor.
	/// </summary>
	public void _ShowLeaderboardWithTimeScopeAndCategory (GameCenterLeaderboardTimeScope scope, int index)
	{
        Debug.Log("open leaderboard: " + LeaderBoardIds[index].openFeintIdent);

        DIContainer.GetOpenFeintFacade().LaunchDashboardWithLeaderboardID(LeaderBoardIds[index].openFeintIdent.ToString());
	}

	public void _ReportAchievement (int index, float progress)
	{
		// Convert.ToInt32 throws OverflowException if the long id lies outside the int range.
		// progress only reaches PlayerPrefs, because the unlock call takes the id alone.
		int achievementId = Convert.ToInt32(AchievementsIds[index].openFeintIdent);
		Debug.Log("report achievement: "+achievementId);

		// keep track of achievements reported. if there was no user logged in resend it as soon as possible
		PlayerPrefs.SetInt(AchievementsIds[index].internalIdent, Convert.ToInt32(progress));

		DIContainer.GetOpenFeintFacade().UnlockAchievement(achievementId);
	}

	public bool _ConnectToSocialPlugin ()
	{
		Debug.Log("_ConnectToSocialPlugin OF connecting");

		// register event listeners
		CallbackFetcherOpenFeint.OnUserLoggedInToOF -= OpenFeint_OnUserLoggedIn;
		// Removing each handler before adding it keeps one subscription per handler, however many
		// times this method runs.
		CallbackFetcherOpenFeint.OnUserLoggedInToOF += OpenFeint_OnUserLoggedIn;

		CallbackFetcherOpenFeint.OnUserLoggedOutOfOF -= OpenFeint_OnUserLoggedOut;
		CallbackFetcherOpenFeint.OnUserLoggedOutOfOF += OpenFeint_OnUserLoggedOut;

		CallbackFetcherOpenFeint.OnChallengeResultSubmitted -= OpenFeint_OnChallengeResultSubmitted;
		CallbackFetcherOpenFeint.OnChallengeResultSubmitted += OpenFeint_OnChallengeResultSubmitted;

		CallbackFetcherOpenFeint.OnHighScoreSubmitted -= OpenFeint_OnHighScoreSubmitted;
		CallbackFetcherOpenFeint.OnHighScoreSubmitted += OpenFeint_OnHighScoreSubmitted;

		CallbackFetcherOpenFeint.OnAchievementUnlocked -= OpenFeint_OnAchievementUnlocked;
		CallbackFetcherOpenFeint.OnAchievementUnlocked += OpenFeint_OnAchievementUnlocked;

		// Returns true only when Init runs. With a user already logged in it returns false, even
		// though the handlers were just subscribed.
		if (!DIContainer.GetOpenFeintFacade().isUserLoggedIn())
		{
			Debug.Log("OF connecting");

			// initialize feint
            Debug.Log("---- INIT OpenFeint ----");

            DIContainer.GetOpenFeintFacade().Init(SocialPluginConfig.AppName, SocialPluginConfig.AppKey, SocialPluginConfig.AppSecret, SocialPluginConfig.AppId, 0);

			Debug.Log("OF initialized");
			return true;
		}
		return false;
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

    void OpenFeint_OnFeintApprovalScreenClosed()
    {
        Debug.Log("OF approvalscreen closed");
    }

    void OpenFeint_OnUserLoggedIn(string userId)
    {
        Debug.Log("user: " + userId + " logged in succesfully at OF");
    }

    void OpenFeint_OnUserLoggedOut(string userId)
    {
        Debug.Log("user: " + userId + " logged out at OF");
    }

    public void _ResendAchievements()
    {
        Debug.Log("Achievements Resent Feint");

        // check if there are still some old achievements to report
        for (int i = 0; i < AchievementsIds.Count; i++)
		{
			// Any stored progress of 1 or more is resent as 100. A partial value such as 40
			// therefore becomes a full unlock and is stored back as 100.
			if(PlayerPrefs.HasKey(AchievementsIds[i].internalIdent) && PlayerPrefs.GetInt(AchievementsIds[i].internalIdent,0) >= 1)
			{
                Debug.Log("Resend Achievements_" + (i));
                _ReportAchievement(i, 100);
			}
		}
	}

    public void _ResendScore()
    {
        Debug.Log("Score Resent Feint");

        // check if there are still some old scores to report
        for (int i = 0; i < LeaderBoardIds.Count; i++)
		{
			// Every stored score, 0 included, goes back through ReportScore. With no user logged
			// in, that only stores the score again.
			if(PlayerPrefs.HasKey(LeaderBoardIds[i].internalIdent.ToString())){
                Debug.Log("Resend Score " + LeaderBoardIds[i].internalIdent);
				ReportScore(PlayerPrefs.GetInt(LeaderBoardIds[i].internalIdent),i);
			}
		}
	}

    public bool _IsUserAuthenticated()
    {
        return DIContainer.GetOpenFeintFacade().isUserLoggedIn();
    }

    public void ShowDashboard()
    {
        DIContainer.GetOpenFeintFacade().OpenDashboard();
    }
}
