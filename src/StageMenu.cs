/*
 * Drives the result screen shown after a stage ends, either completed or game over, for the city
 * stages and for the "endless" mode. FadeIn is the entry point: it subscribes to purchase
 * notifications, picks the buttons to show, tracks player deaths and calls InitState. InitState
 * fills the result box, plays the win or loss animations, checks challenges, perfect-stage and
 * roar flags and achievements, then resets the per-run statistics. Update polls flags set by
 * InitState and PlayerInput to open delayed popups and to load the "StartUp" scene once a replay
 * is requested. PlayerInput maps button names to navigation, sharing and popup actions, and
 * FadeOut plays the matching out-animations.
 */
using UnityEngine;
using System;

public class StageMenu : MenuBase
{
    /// <summary>
    /// Challenge modes chosen in CheckChallengeCompleted from the challenge props of the current
    /// city and stage; any other value makes that method log an error and stop.
    /// </summary>
    private const int ChallengeModeTails = 0;
    private const int ChallengeModeScore = 1;
    private const int ChallengeModePropSingle = 2;
    private const int ChallengeModePropMult = 3;

    /// <summary>
    /// Stays null when Start finds no object tagged "MainMenu", which is why most menu actions
    /// check it before use.
    /// </summary>
    private MainMenu m_MainMenu;
    /// <summary>
    /// State last set by InitState; PlayZillaOutAnim reads it to pick the sad or happy character,
    /// and FadeOut sets it back to Unknown.
    /// </summary>
    private MenuState m_StageMenuState = MenuState.Unknown;

	public GameObject   m_NextLevelButton;
	public TextMesh     m_LevelName = null;
    public TextMesh m_GameOverTitle;
    public TextMesh     m_LevelScore = null;
    public TextMesh     m_MultiplierText = null;

    public Animation    m_PoleCenterAnimation = null;
    public Animation    m_PoleLeftAnimation = null;
    public Animation    m_PoleRightAnimation = null;

    public Animation    m_ResultBoxAnimation = null;
	public Animation	m_ResultHeaderAnimation = null;

    public Animation    m_FacebookAnimation = null;
    public Animation    m_TwitterAnimation = null;

    #region SocialPlugin_Buttons
    [SerializeField]
    private GameObject m_twitterButtonforFeedingFrenzy = null;
    [SerializeField]
    private GameObject m_facebookButtonforFeedingFrenzy = null;

    [SerializeField]
    private GameObject m_twitterButtonforWorldRampage = null;
    [SerializeField]
    private GameObject m_facebookButtonforWorldRampage = null;

    [SerializeField]
    private GameObject m_centerPole = null;
    #endregion

    public Animation m_ScoreTrophy = null;
	public Animation m_MultiplierTrophy = null;
	public Animation m_TimeTrophy = null;

    /// <summary>
    /// Initialised with an empty delegate, so raising it never meets a null delegate even when
    /// nothing has subscribed.
    /// </summary>
    public static event EventHandler SignificantEvent = delegate { };

    /// <summary>
    /// Index of the last achievement given to ShowAchievmentPopup; both the Facebook and the
    /// Twitter achievement posts build their text from it.
    /// </summary>
    private int m_LastUnlockedAchievementForFacebook;
    public Transform m_EndlessModeReminderPopUp;
    public TextMesh m_EndlessModeReminderText;
    public TextMesh m_EndlessModeReminderHeaderText;

    public Transform m_Scenery = null;

    public TextMesh m_GameOverHeader = null;
    public TextMesh m_LevelCompletedHeader = null;

    public Transform m_ResultBoxFeedingFrenzy;
    public Transform m_ResultBoxWorldRampage;

    /// <summary>
    /// Set by "playagain" and by "next" for stage01 and stage02; Update then loads the "StartUp"
    /// scene as soon as the runner has finished loading.
    /// </summary>
    private bool m_PlayGameAfterMenu = false;

    public Animation m_HappyZillaAnim;
    public Animation m_SadZillaAnim;

    public AudioClip m_WinSfx;
    public AudioClip m_LooseSfx;

    // FROM LEFT TO RIGHT! --> HAS TO BE SAME ORDER THEN THE CITY-BUTTONS! 
    public Animation[] m_LandmarkAnimations = null;

    public TextMesh m_NextStageButtonText;
    public TextMesh m_PlayAgainButtonText;
    public Material m_FontMaterialGreen;
    public Material m_FontMaterialNormal;

    /// <summary>
    /// True means no endless-mode reminder check is pending. FadeIn sets it to false for city
    /// stages, and Update runs CheckForPlayerDeathPopup once the challenge animation has stopped,
    /// then sets it back to true.
    /// </summary>
    private bool m_playerDeathPopup = true;

    private bool m_HasShared = false;
    /// <summary>
    /// Holds the last Twitter text; both Twitter posts overwrite it before sending.
    /// </summary>
    private string m_ScoreText;

    /// <summary>
    /// Filled from the "highscore" statistic in InitState before the per-run statistics are reset,
    /// so the share actions can still post the score of the run just ended.
    /// </summary>
    private ulong m_lCurrentScore = 0;

    public Animation challengeAnimation;
    public TextMesh challengeText;

    public Animation achievmentAnimation;
    public TextMesh achievementPopUpHeader;
    public TextMesh achievementPopUpText;

    public GameObject m_WorldMapButton;
    public GameObject m_StatisticsButton;
    public GameObject m_DifficultyButton;

    /// <summary>
    /// True while any pole or character animation, or an animation on the end screen, is still
    /// running; PlayerInput ignores every button while it is true, so actions cannot overlap
    /// transitions.
    /// </summary>
    private bool m_IsAnimating
    {
        get
        {
            return m_PoleCenterAnimation.isPlaying ||
                m_PoleLeftAnimation.isPlaying ||
                m_PoleRightAnimation.isPlaying ||
                m_HappyZillaAnim.isPlaying ||
                m_SadZillaAnim.isPlaying ||
                (m_MainMenu != null && m_MainMenu.m_EndScreenMenuScript != null && m_MainMenu.m_EndScreenMenuScript.m_IsAnimating);
        }
    }

    /// <summary>
    /// False means a promotion-code check waits for the challenge animation to end;
    /// CheckChallengeCompleted clears it and Update runs checkForPromotionCode once, then sets it
    /// to true again.
    /// </summary>
    private bool promoCheckDone = true;
    private int cheatAchievmentNumber = 1;
    [SerializeField]
    private Transform m_purchaseBanner;

    /// <summary>
    /// Registers this script with the main menu found by tag and hides the secondary camera;
    /// without that object the script runs with a null m_MainMenu.
    /// </summary>
    public void Start()
    {
        GameObject go = GameObject.FindWithTag("MainMenu");

        if (go != null)
        {
            this.m_MainMenu = (MainMenu)go.GetComponent(typeof(MainMenu));
            this.m_MainMenu.m_StageMenuScript = this;

            this.m_SecondaryCam.gameObject.active = false;
        }
    }

    /// <summary>
    /// Plays the banner's "Out" animation once a purchase completes; FadeIn subscribes this handler
    /// to PurchaseSystemBase.ItemPurchased.
    /// </summary>
    public void PurchaseSystemBase_ItemPurchased(PurchaseArgs obj)
    {
        Debug.Log("item purchased try to fade out banner");

        if (this.m_purchaseBanner != null)
        {
            Debug.Log("Fade out Banner");
            this.m_purchaseBanner.animation.Play("Out");
        }
    }

    public void Update()
    {
        // Loading is deferred until the runner reports it is not loading, so the iris close
        // started by CloseIrisForMenu can run first.
        if (this.m_PlayGameAfterMenu && !Runner.Instance.m_IsLoading)
        {
            Application.LoadLevel("StartUp");
        }

        // The reminder popup is held back until the challenge animation started in
        // CheckChallengeCompleted has finished, so the two never play at once.
        if (!challengeAnimation.isPlaying && !m_playerDeathPopup)
        {
            m_playerDeathPopup = true;
            CheckForPlayerDeathPopup();
        }

        if (!promoCheckDone && !challengeAnimation.isPlaying)
        {
            promoCheckDone = true;
            checkForPromotionCode();
        }

        // The back key acts as the "menu" button, but only on the completed or game-over screens
        // and only while the statistics panel is closed.
        if (Input.GetKeyDown(KeyCode.Escape) && this.m_MainMenu != null)
        {
            if (this.m_MainMenu.m_CurrentMenuState == MenuState.StageCompleted ||
                (this.m_MainMenu.m_CurrentMenuState == MenuState.GameOver))
            {
                if (!this.m_MainMenu.m_StatisticsScript.IsActive())
                {
                    this.PlayerInput("menu");
                }
            }
        }
    }

    /// <summary>
    /// Shows the endless-mode reminder only when the player has not chosen
    /// "never_remind_for_endless" and has at least two recorded deaths on the current level; FadeIn
    /// keeps the "player_death" counter per level.
    /// </summary>
    private void CheckForPlayerDeathPopup()
    {
        ulong checker = 0;

        if (SingletonPlayer.Instance.GetStatistic("never_remind_for_endless", out checker) || SingletonPlayer.Instance.GetStatistic("player_death") < 2)
        {
            return; // don't show endless mode popup - player no longer in deathchaser mode
        }

        m_EndlessModeReminderText.text = CH_LocaHelper.Tr("endless_mode_reminder_text");
        m_EndlessModeReminderHeaderText.text = CH_LocaHelper.Tr("endless_mode_reminder_header");
        m_EndlessModeReminderPopUp.animation.Play("In");
    }

    /// <summary>
    /// Receives button names, matched without regard to case; unknown names do nothing, and every
    /// name is ignored while m_IsAnimating is true.
    /// </summary>
    public override void PlayerInput(string param)
    {
        if (this.m_IsAnimating)
        {
            return;
        }

        switch (param.ToLower())
        {
            case "menu":
                if (this.m_MainMenu != null)
                {
                    this.PlayZillaOutAnim();
                    if (SingletonPlayer.Instance.m_SelectedCity == "endless")
                    {
                         this.m_MainMenu.InitState(MenuState.MainMenu);
                         SoundManager.Instance.SwitchToMenuMusic();
                    }
                    else
                    {
						this.m_MainMenu.InitState ( MenuState.MainMenu );
						SoundManager.Instance.SwitchToMenuMusic();
                    }
                }

                
                break;

            // Plays the character out, stops effects, switches to the music of the current city (a
            // fixed track number for endless) and closes the iris; Update then reloads the game
            // scene through m_PlayGameAfterMenu.
            case "playagain":
                this.PlayZillaOutAnim();
                m_PlayGameAfterMenu = true;
                SoundManager.Instance.SFXStop();
                if (SingletonPlayer.Instance.m_SelectedCity == "endless")
                    SoundManager.Instance.SwitchToCityMusic(7);
                else
                    SoundManager.Instance.SwitchToCityMusic(StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity));
                Runner.Instance.CloseIrisForMenu(true);
                break;

            case "achievementpopupconfirm":
                this.achievmentAnimation.Play("Out");
                break;


            case "facebook":
                this.OpenFacebook();
                break;

            case "facebookachievement":
                this.PostFacebookAchievement();
                break;

            case "twitter":
                this.PostTwitterMessage();
                break;

            case "twitterachievement":
                this.PostTwitterAchievement();
                break;

            case "achievements":
                if (this.m_MainMenu != null)
                {
                    this.m_MainMenu.ShowAchievements();
                }
                break;

            case "highscores":
                if (this.m_MainMenu != null)
                {
                    // The leaderboard shown is chosen only by the stage index passed to
                    // ShowLoaderBoard below.
                    string leaderboardId = AppInfoService.m_HDVersionPrefix;
                    leaderboardId += SingletonPlayer.Instance.m_SelectedCity + "_highscore";
                    int index = StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity);
                    // GetStageIndex gives -1 for a name that is not a city, such as "endless"; the
                    // selected stage then picks a fixed leaderboard index, "easy" giving 8 and
                    // "normal" giving 9, and any other stage leaves -1.
                    if (index == -1)
                    {
                        if (SingletonPlayer.Instance.m_SelectedStage == "easy")
                        {
                            index = 8;
                        }

                        if (SingletonPlayer.Instance.m_SelectedStage == "normal")
                        {
                            index = 9;
                        }
                    }
                    this.m_MainMenu.ShowLoaderBoard(index);
                }
                break;

            case "next":
                if (this.m_MainMenu != null)
                {
                    this.PlayZillaOutAnim();
                    // Without full content, every city after the first (index 1 and up) opens the
                    // purchase popup instead of moving on.
                    if (!AppInfoService.IsFullContentAvailable() && StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity) >= 1)
                    {
                        Runner.Instance.m_PurchasePopup.FadeIn();
                    }
                    else
                    {
                        // Stages go stage01 to stage02 to stage03 inside one city and restart
                        // play; after stage03 the city is stored as m_NextLevelCity and the stage
                        // select screen opens instead.
                        if (SingletonPlayer.Instance.m_SelectedStage.Equals("stage01"))
                        {
                            SingletonPlayer.Instance.m_SelectedStage = "stage02";
                            m_PlayGameAfterMenu = true;
                            Runner.Instance.CloseIrisForMenu(true);
                            SoundManager.Instance.SFXStop();
                            SoundManager.Instance.SwitchToCityMusic(StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity));
                        }
                        else if (SingletonPlayer.Instance.m_SelectedStage.Equals("stage02"))
                        {
                            SingletonPlayer.Instance.m_SelectedStage = "stage03";
                            m_PlayGameAfterMenu = true;
                            Runner.Instance.CloseIrisForMenu(true);
                            SoundManager.Instance.SFXStop();
                            SoundManager.Instance.SwitchToCityMusic(StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity));
                        }
                        else
                        {
                            SoundManager.Instance.SFXStop();
                            SingletonPlayer.Instance.m_NextLevelCity = SingletonPlayer.Instance.m_SelectedCity;
                            this.m_MainMenu.InitState(MenuState.StageSelect);
                        }
                    }
                }
                break;

            case "worldmap":
                if (this.m_MainMenu != null)
                {
                    this.PlayZillaOutAnim();
                    this.m_MainMenu.InitState(MenuState.StageSelect);
                    SoundManager.Instance.SFXStop();
                    SoundManager.Instance.SwitchToMenuMusic();
                }
                break;

            case "statistics":

                this.m_MainMenu.m_StatisticsScript.FadeIn();

                break;

            case "difficulty":
                this.PlayZillaOutAnim();
                this.m_MainMenu.m_GameModesScript.FadeInWithDifficulty();
                this.m_MainMenu.InitState(MenuState.GameModes);
                SoundManager.Instance.SwitchToMenuMusic();
                break;

            case "purchasebanner":
                Runner.Instance.m_PurchasePopup.FadeIn();
                break;

            // Stores a permanent statistic so CheckForPlayerDeathPopup never shows the reminder
            // again, and saves it at once.
            case "endless_mode_reminder_button_not_again":
                this.m_EndlessModeReminderPopUp.animation.Play("Out");
                SingletonPlayer.Instance.Track("never_remind_for_endless", 1, true);
                SingletonPlayer.Instance.SaveStatistics();
                break;

            case "endless_mode_reminder_button_close":
                this.m_EndlessModeReminderPopUp.animation.Play("Out");
                break;

	    default:
	break;
        }
    }

    /// <summary>
    /// Fills "[value]" in the localised Twitter achievement text with the name of the last unlocked
    /// achievement; index 4, for example, looks up "achievements_4_name". A failed post shows the
    /// no-internet popup.
    /// </summary>
    private void PostTwitterAchievement()
    {
        m_ScoreText = CH_LocaHelper.Tr("twitter_achievement");
		string tempString = m_ScoreText.Replace("[value]", CH_LocaHelper.Tr("achievements_" + this.m_LastUnlockedAchievementForFacebook.ToString() + "_name", "achievements_" + this.m_LastUnlockedAchievementForFacebook.ToString() + "_name_social"));
        m_ScoreText = tempString;
        SocialPluginMgr.SelectSocialPlugin(AvailableSocialPlugins.Twitter);

        if (!SocialPluginMgr.GetSocialWrapper().PostMessage(this.m_ScoreText))
        {
            Runner.Instance.m_NoInternetPopup.PlayInAnim();
        }
    }

    /// <summary>
    /// Fills "[value]" with m_lCurrentScore, the high score read in InitState, and posts it; a
    /// failed post shows the no-internet popup.
    /// </summary>
    private void PostTwitterMessage()
    {
        m_ScoreText = CH_LocaHelper.Tr("twitter_android");
        string tempString = m_ScoreText.Replace("[value]", m_lCurrentScore.ToString());
        m_ScoreText = tempString;
        SocialPluginMgr.SelectSocialPlugin(AvailableSocialPlugins.Twitter);

        if (!SocialPluginMgr.GetSocialWrapper().PostMessage(this.m_ScoreText))
        {
            Runner.Instance.m_NoInternetPopup.PlayInAnim();
        }
    }

    /// <summary>
    /// Builds the localised achievement text as in PostTwitterAchievement and posts it with a link,
    /// title, image and picture text; a failed post shows the no-internet popup.
    /// </summary>
    private void PostFacebookAchievement()
    {
        string pattern = CH_LocaHelper.Tr("facebook_achievement");
        string temp = pattern.Replace("[value]", CH_LocaHelper.Tr("achievements_" + this.m_LastUnlockedAchievementForFacebook.ToString() + "_name", "achievements_" + this.m_LastUnlockedAchievementForFacebook.ToString() + "_name_social"));
        string url = string.Empty;

		SocialPluginMgr.SelectSocialPlugin(AvailableSocialPlugins.Facebook);

         url = "http://game-site.example/goto/?76803";
		

        string pictureUrl = string.Empty;

        pictureUrl = CH_LocaHelper.Tr("facebookpic_android");

        if (!SocialPluginMgr.GetSocialWrapper().PostMessageWithOptions(temp, url, "Demolition Dash", "http://game-site.example/wp-content/uploads/Demolition_Dash.png", pictureUrl))
        {
            Runner.Instance.m_NoInternetPopup.PlayInAnim();
        }
    }

    private void OpenFacebook()
    {
        // Checks reachability first, so without a network only the no-internet popup is shown.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            string selectedLevel = string.Empty;
            // Maps stage01, stage02 and stage03 to the letters A, B and C; any other stage leaves
            // the letter empty.
            if (SingletonPlayer.Instance.m_SelectedStage == "stage01")
            {
                selectedLevel = "A";
            }

            if (SingletonPlayer.Instance.m_SelectedStage == "stage02")
            {
                selectedLevel = "B";
            }

            if (SingletonPlayer.Instance.m_SelectedStage == "stage03")
            {
                selectedLevel = "C";
            }

            string pattern;

            string levelName = string.Empty;
            string test = string.Empty;

            if (SingletonPlayer.Instance.m_SelectedCity != "endless")
            {
                pattern = CH_LocaHelper.Tr("facebook_android");
                levelName = CH_LocaHelper.Tr("fb_" + SingletonPlayer.Instance.m_SelectedCity);
                // Drops the last character of the localised city name before the stage letter is
                // appended, so a name of five characters keeps four.
                string sub = levelName.Remove(levelName.Length - 1, 1);
                test = sub + " "+ selectedLevel;
            }
            else
            {
                pattern = CH_LocaHelper.Tr("facebook_endless_android");
            }

            string temp = pattern.Replace("[value]", this.m_lCurrentScore.ToString());
            string facebookPost = temp.Replace("[level]", test);

            string url = string.Empty;
            string lang = PlayerPrefs.GetString("language", "eng");

            url = "http://game-site.example/goto/?76803";
            
            FacebookAndroid.showPostMessageDialogWithOptions(url, "Demolition Dash", "http://game-site.example/wp-content/uploads/Demolition_Dash.png", CH_LocaHelper.Tr("facebookpic"));
        }
        else
        {
            Runner.Instance.m_NoInternetPopup.PlayInAnim();
        }
    }
    #region Zilla_In_Out_anim
    /// <summary>
    /// Plays the "Out" clip of the character shown by InitState: always the happy one in endless
    /// mode, else the sad one after game over and the happy one after a completed stage; in any
    /// other state nothing plays.
    /// </summary>
    private void PlayZillaOutAnim()
    {
        if(SingletonPlayer.Instance.m_SelectedCity == "endless")
            m_HappyZillaAnim.Play("Out");
        else
            if (this.m_StageMenuState == MenuState.GameOver)
            {
                m_SadZillaAnim.Play("Out");
            }
            else if (this.m_StageMenuState == MenuState.StageCompleted)
                m_HappyZillaAnim.Play("Out");
    }
    #endregion
    /// <summary>
    /// Always stores the index for the achievement share buttons, but shows the in-game popup only
    /// when the platform achievement service is unavailable. Localisation keys count from one, so
    /// index 0 uses "achievement_name_1" and "achievement_desc_1".
    /// </summary>
    public void ShowAchievmentPopup(int achievementIndex)
    {
        this.m_LastUnlockedAchievementForFacebook = achievementIndex;

        if (AchievementPluginMgr.GetAchievementWrapper().IsAvailable() == false)
        {
            this.achievementPopUpHeader.text = CH_LocaHelper.Tr("achievementheader");
            this.achievementPopUpText.text = CH_LocaHelper.Tr("achievement_name_" + (achievementIndex + 1)) + "\n" + CH_LocaHelper.Tr("achievement_desc_" + (achievementIndex + 1));
            this.achievmentAnimation.Play("In");
        }
    }

    /// <summary>
    /// Builds the screen for StageCompleted or GameOver; any other state logs an error and returns
    /// before the state is stored. The steps after the switch must stay in this order: challenge
    /// and achievement checks read the run statistics, the high score is copied for sharing, and
    /// only then are the volatile statistics reset.
    /// </summary>
    internal void InitState(MenuState menuState)
    {

        this.CleanupState(this.m_StageMenuState);
        this.SetCorrectTextHighlighting(menuState);

        switch (menuState)
        {
            case MenuState.StageCompleted:
                // Opens the end screen when the last city's stage03 was completed; it is checked
                // first, and while the end screen animates m_IsAnimating blocks all buttons.
                this.CheckForWinningGameScreen();
                SoundManager.Instance.PlayWinSound(this.m_WinSfx);
                m_NextLevelButton.SetActiveRecursively(true);
                m_GameOverHeader.gameObject.SetActiveRecursively(false);
                m_LevelCompletedHeader.gameObject.SetActiveRecursively(true);
                
                this.FillCorrectResultBox(menuState);
                this.m_HappyZillaAnim.Play("In");

                CheckForShowingAppirater();

                // The counter is read before IncrementLevelsPlayed runs, so the event fires on the
                // completion that finds the stored count already at 5 or more.
                int appiraterShowEvent = 0;
                if (PlayerPrefs.HasKey("appirater_level_count"))
                {
                    appiraterShowEvent = PlayerPrefs.GetInt("appirater_level_count", 0);
                }

                if (appiraterShowEvent >= 5)
                {
                    SignificantEvent(this, new EventArgs());
                }

                IncrementLevelsPlayed();
                break;
            case MenuState.GameOver:
                SoundManager.Instance.PlayGameOverSound(this.m_LooseSfx);
                m_NextLevelButton.SetActiveRecursively(false);

                m_GameOverHeader.gameObject.SetActiveRecursively(true);
                // The second argument appears to be the text used when no translation exists, as
                // in the other two-argument calls.
                m_GameOverHeader.text = CH_LocaHelper.Tr("endless_game_over", "game over");
                m_LevelCompletedHeader.gameObject.SetActiveRecursively(false);

                this.FillCorrectResultBox(menuState);
                // Endless mode has no losing outcome on screen, so game over there still shows the
                // happy character.
                if (SingletonPlayer.Instance.m_SelectedCity == "endless")
                    m_HappyZillaAnim.Play("In");
                else
                    m_SadZillaAnim.Play("In");
                IncrementLevelsPlayed();
                break;
            default:
                Debug.LogError("state missing in stage menu: " + menuState);
                return;
        }
        
        this.PlayCityLandmarkAnimation();

        this.CheckForNewAchievementsAndChallengesCompleted(menuState); // needed otherwise stats are never reset

        SingletonPlayer.Instance.GetStatistic("highscore", out m_lCurrentScore);

        // A high score of 750000 or more in endless mode also raises SignificantEvent.
        if (SingletonPlayer.Instance.m_SelectedCity == "endless" && m_lCurrentScore>= 750000)
        {
            SignificantEvent(this, new EventArgs());
        }

        SingletonPlayer.Instance.ResetVolatileStatistics();

        // Stored last so that CleanupState, on the next call, sees the state that was actually
        // shown.
        m_StageMenuState = menuState;
    }

    /// <summary>
    /// Raises SignificantEvent at one fixed point of progress: in the free version after stage01 of
    /// the city at index 1, otherwise after stage02 of the city at index 2.
    /// </summary>
    private void CheckForShowingAppirater()
    {
         if (AppInfoService.IsFreeVersion)
         {
             if (StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity) == 1  && SingletonPlayer.Instance.m_SelectedStage.Equals("stage01"))
               {
                   SignificantEvent(this, new EventArgs());
               }
         }
         else
         {
             if (StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity) == 2 && SingletonPlayer.Instance.m_SelectedStage.Equals("stage02"))
               {
                   SignificantEvent(this, new EventArgs());
               }
         }
    }

    /// <summary>
    /// Counts played levels only once the key exists; it is never created here. The count stops
    /// growing at 6: a stored 5 becomes 6, and a stored 6 is written back as 6.
    /// </summary>
    private void IncrementLevelsPlayed()
    {
        if (PlayerPrefs.HasKey("appirater_level_count"))
        {
            int appiraterShowEvent = PlayerPrefs.GetInt("appirater_level_count", 0);
            if (appiraterShowEvent <= 5)
            {
                appiraterShowEvent++;
            }

            PlayerPrefs.SetInt("appirater_level_count", appiraterShowEvent);
        }
    }

    /// <summary>
    /// Both buttons get the normal font material whatever the state.
    /// </summary>
    private void SetCorrectTextHighlighting(MenuState menuState)
    {
        if (menuState == MenuState.StageCompleted)
        {
            this.m_PlayAgainButtonText.renderer.material = this.m_FontMaterialNormal;
            this.m_NextStageButtonText.renderer.material = this.m_FontMaterialNormal;
        }
        else
        {
            this.m_NextStageButtonText.renderer.material = this.m_FontMaterialNormal;
            this.m_PlayAgainButtonText.renderer.material = this.m_FontMaterialNormal;
        }
    }

    /// <summary>
    /// The last city is the one whose index equals the number of city buttons minus one; with eight
    /// buttons that is index 7, and only its stage03 opens the end screen.
    /// </summary>
    private void CheckForWinningGameScreen()
    {
        int stage = StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity);
        if (this.m_MainMenu != null && this.m_MainMenu.m_StageSelectScript != null && stage == this.m_MainMenu.m_StageSelectScript.m_CityButtons.Length - 1 && SingletonPlayer.Instance.m_SelectedStage.Equals("stage03"))
        {
            this.m_MainMenu.m_EndScreenMenuScript.FadeIn(string.Empty);
        }
    }

    /// <summary>
    /// Landmark clips are indexed by the city's stage index; out-of-range indices, including -1 for
    /// endless, play nothing.
    /// </summary>
    private void PlayCityLandmarkAnimation()
    {
        int index = StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity);
        if (index >= 0 && index < this.m_LandmarkAnimations.Length)
        {
            this.m_LandmarkAnimations[index].Play("In");
        }
    }

    /// <summary>
    /// Runs every per-stage check against the statistics of the run just ended, saves the
    /// statistics and then lets the runner unlock achievements for this state; new-city unlocks are
    /// checked only on completion.
    /// </summary>
    private void CheckForNewAchievementsAndChallengesCompleted(MenuState menuState)
    {
        ulong checker = 0;
        CheckChallengeCompleted(SingletonPlayer.Instance.m_SelectedCity, SingletonPlayer.Instance.m_SelectedStage);
        if (menuState == MenuState.StageCompleted)
        {
            CheckNewCityUnlocked(SingletonPlayer.Instance.m_SelectedCity, SingletonPlayer.Instance.m_SelectedStage);
        }

        // achievment no kills in stage
        CheckAndWritePerfectStage();
        CheckAndWritePerfectRoar(menuState);

        SingletonPlayer.Instance.SaveStatistics();
        Runner.Instance.UnlockAchievements(menuState, this);
    }

    /// <summary>
    /// A stage counts as perfect only when the life counter for achievements is exactly 3 and the
    /// city is not endless. Each city takes three characters in the 24-character flag string: the
    /// city at index 2 on "stage03" gives 2*3 + (3-1) = 8, so character 8 becomes '1'.
    /// </summary>
    private void CheckAndWritePerfectStage()
    {
        ulong checker = (ulong)ZillaController.m_lifeCounterForAchievement;
        if (checker != 3 || SingletonPlayer.Instance.m_SelectedCity == "endless")
        {
            return;
        }
        Debug.Log("perfect stage in " + SingletonPlayer.Instance.m_SelectedCity + "_" + SingletonPlayer.Instance.m_SelectedStage);
        int cityindex = StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity) * 3;
        // Characters 5 and 6 of names such as "stage02" are the stage number, so "02" gives index
        // 1.
        int stageindex = (Convert.ToInt32(SingletonPlayer.Instance.m_SelectedStage.Substring(5, 2)) - 1);

        SingletonPlayer.Instance.Track("perfect_" + SingletonPlayer.Instance.m_SelectedCity + "_" + SingletonPlayer.Instance.m_SelectedStage, 1, true);

        string perfectStages = PlayerPrefs.GetString("perfect_stages", "000000000000000000000000");
        char[] perfectStage = perfectStages.ToCharArray();
        perfectStage[cityindex + stageindex] = '1';
        perfectStages = new string(perfectStage);
        
        PlayerPrefs.SetString("perfect_stages", perfectStages);
    }

    /// <summary>
    /// Marks the stage in "roar_free_stages" with the same three-characters-per-city layout as the
    /// perfect flags, but only on a completed city stage while the "roarFree" key exists; the key
    /// is deleted afterwards, so one flag is written per key set.
    /// </summary>
    private void CheckAndWritePerfectRoar(MenuState menuState)
    {
        if (SingletonPlayer.Instance.m_SelectedCity == "endless")
        {
            return;
        }

        if (!PlayerPrefs.HasKey("roarFree") || menuState != MenuState.StageCompleted)
        {
            return;
        }

        int cityindex = StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity) * 3;
        int stageindex = (Convert.ToInt32(SingletonPlayer.Instance.m_SelectedStage.Substring(5, 2)) - 1);


        string perfectStages = PlayerPrefs.GetString("roar_free_stages", "000000000000000000000000");
        char[] perfectStage = perfectStages.ToCharArray();
        perfectStage[cityindex + stageindex] = '1';
        perfectStages = new string(perfectStage);
        PlayerPrefs.SetString("roar_free_stages", perfectStages);
        PlayerPrefs.DeleteKey("roarFree");
    }

    /// <summary>
    /// Counts occurrences of one character, for example 3 for '1' in "110100".
    /// </summary>
    private int CountCharInString(string str, char c)
    {
        int result = 0;
        char[] arr = str.ToCharArray();
        foreach (char item in arr)
        {
            if (item == c)
            {
                result++;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns false at the first city and stage, from stage01 to stage03 of the eight listed
    /// cities, whose challenge statistic does not exist; the names match those written by
    /// PlayChallengeCompletedAnimationAndTrack, such as "challenge_paris_stage01".
    /// </summary>
    private bool CheckAllChallengesComplete()
    {
        string[] cities = { "paris", "moscow", "tokyo", "sydney", "rio_de_janeiro", "san_francisco", "new_york", "london" };

        ulong temp = 0;

        foreach (string oneCity in cities)
        {
            for (int i = 1; i < 4; i++)
            {
                if (!SingletonPlayer.Instance.GetStatistic("challenge_" + oneCity + "_stage" + i.ToString("00"),out temp))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// After stage03 of a city, records that city's index when no "unlocked_" statistic exists yet
    /// for the next city in the configuration.
    /// </summary>
    private void CheckNewCityUnlocked(string city, string stage)
    {
        if ( city.Equals( "endless" )) {
            return;
        }

        if (stage.Equals("stage03"))
        {
            ulong value;
            string nextCity = string.Empty;
            int currentCityIndex = StageConfig.Instance.GetStageIndex(city);
            
            nextCity = StageConfig.Instance.GetCityString(currentCityIndex + 1);

            if (!SingletonPlayer.Instance.GetStatistic("unlocked_" + nextCity, out value))
            {
                SingletonPlayer.Instance.m_CityIndexWhichUnlocksNewCity = currentCityIndex;
            }
        }
    }

    /// <summary>
    /// Stores a promotion code once, after stage03 of the first city; the "code_unlocked" key marks
    /// that it was already stored, so later runs leave it alone.
    /// </summary>
    public void checkForPromotionCode()
    {
        if (StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity) == 0)
        {
            if (!SingletonPlayer.Instance.m_SelectedStage.Contains("03"))            
                return;
                
            if (!PlayerPrefs.HasKey("code_unlocked"))
            {
                string promocode = "1234567890";
                PlayerPrefs.SetInt("code_unlocked", 0);
                PlayerPrefs.SetString("promotion_code", promocode);
            }
        }
    }

    /// <summary>
    /// Decides whether the stage challenge was met and records the best count reached. One prop of
    /// "category_tails" compares the life counter, one of "score" the high score, any other single
    /// prop its own statistic, and several props the sum of their statistics. Afterwards the
    /// matching tick or cross animation plays and the promotion-code check is queued for Update.
    /// </summary>
    private void CheckChallengeCompleted(string city, string stage)
    {
        Debug.Log("check for challenge completed in city: " + city + " stage: " + stage);
		if ( city.Equals( "endless" ) ) { return; }

        bool hasAchievedChallenge = false;

		int cityIndex = StageConfig.Instance.GetStageIndex( city );
		int stageIndex = -1;
		switch ( stage ) {
		case "stage01":
			stageIndex = 0;
			break;

		case "stage02":
			stageIndex = 1;
			break;

		case "stage03":
			stageIndex = 2;
			break;

		// An unknown stage leaves the index at -1, which is still passed to the configuration
		// lookups below.
		default:
			Debug.LogError ( "stage index not correct: " + stage );
			break;
		}
		string[] props = StageConfig.Instance.GetChallengeProps( cityIndex, stageIndex );
		int count = StageConfig.Instance.GetChallengeCount( cityIndex, stageIndex );

		// The stored best count is keyed by city and stage, for example
		// "challenge_count_paris_stage02".
		string ident = "challenge_count_" + SingletonPlayer.Instance.m_SelectedCity + "_" + SingletonPlayer.Instance.m_SelectedStage
			, challengeSaveShort = "challenge_";
		ulong countUlong = ( ulong )count;

		// Empty props leave the mode at -1, so the default case returns before any animation and
		// before the promotion check is queued.
		int mode = -1;
		if ( props.Length == 1 && props[0].Equals( "category_tails" ) ) {
			mode = ChallengeModeTails;
		} else if ( props.Length == 1 && props[0].Equals( "score" ) ) {
			mode = ChallengeModeScore;
		} else if ( props.Length == 1 ) {
			mode = ChallengeModePropSingle;
		} else if ( props.Length > 1 ) {
			mode = ChallengeModePropMult;
		}
		Debug.Log ( "mode: " + mode );
		switch ( mode ) {
		case ChallengeModeTails:
			if ( AchievedSavedTails( countUlong ) ) {
				hasAchievedChallenge = true;
			}
			SaveChallengeCountTails( ident );
			break;
		case ChallengeModeScore:
			if ( AchievedScore( countUlong ) ) {
				hasAchievedChallenge = true;
			}
			SaveChallengeCountScore( ident );
			break;
		case ChallengeModePropSingle:
			if ( AchievedProp( props[0], countUlong ) ) {
				hasAchievedChallenge = true;
			}
			SaveChallengeCountProp( props[0], ident );
			break;
		// Only the mode with several props records no best count.
		case ChallengeModePropMult:
			if ( AchievedProp( props, countUlong ) ) {
				hasAchievedChallenge = true;
			}
			break;
		default:
			Debug.LogError ( "challenge completed check mode false: " + mode + " for city: " + city + " stage: " + stage );
			return;
        }

        if (hasAchievedChallenge)
        {
            this.PlayChallengeCompletedAnimationAndTrack(city, stage);
        }
        else
        {
            this.PlayChallengeNotCompletedAnimation(city, stage);
        }

        this.promoCheckDone = false;
    }

    /// <summary>
    /// Keeps the highest count seen: a stored 7 stays when 5 arrives and becomes 9 when 9 arrives.
    /// </summary>
    private void SaveChallengeCount(string ident, int count)
    {
        int oldValue = PlayerPrefs.GetInt(ident, 0);
        if (count > oldValue)
        {
            PlayerPrefs.SetInt(ident, count);
        }
    }

    private void SaveChallengeCountProp(string prop, string ident)
    {
        ulong checker = 0;
        SingletonPlayer.Instance.GetStatistic(prop, out checker);

        this.SaveChallengeCount(ident, (int)checker);
    }

    private void SaveChallengeCountScore(string ident)
    {
        ulong checker = 0;
        SingletonPlayer.Instance.GetStatistic("highscore", out checker);

        this.SaveChallengeCount(ident, (int)checker);
    }

    private void SaveChallengeCountTails(string ident)
    {
        ulong checker = (ulong)ZillaController.m_lifeCounterForAchievement;

        this.SaveChallengeCount(ident, (int)checker);
    }

    /// <summary>
    /// Plays the cross icon in the city result box; in endless mode, or when the icon or its "In"
    /// clip is missing, it only logs a warning.
    /// </summary>
    private void PlayChallengeNotCompletedAnimation(string city, string stage)
    {
        Transform iconChecker = null;
        Animation iconAnimation = null;

        if (!city.Equals("endless"))
        {
            iconChecker = m_ResultBoxWorldRampage.Find("CheckerAnchor/IcoCross");
        }
        if (iconChecker != null)
        {
            iconAnimation = (Animation)iconChecker.GetComponent(typeof(Animation));
        }
        if (iconAnimation != null && iconAnimation["In"] != null)
        {
            iconAnimation.Play("In");
        }
        else
        {
            Debug.LogWarning("Animation for challenge completed not played");
        }
    }

    /// <summary>
    /// Shows the completed banner, tracks the "challenge_" statistic for this city and stage, and
    /// plays the tick icon, with the same fallbacks as the cross.
    /// </summary>
    private void PlayChallengeCompletedAnimationAndTrack(string city, string stage)
    {
        this.challengeText.text = CH_LocaHelper.Tr("challenge_completed");
        this.challengeAnimation.Play();

        SingletonPlayer.Instance.Track("challenge_" + city + "_" + stage, 1, true);

        Transform iconChecker = null;
        Animation iconAnimation = null;

        if (!city.Equals("endless"))
        {
            iconChecker = m_ResultBoxWorldRampage.Find("CheckerAnchor/IcoChecker");
        }
        if (iconChecker != null)
        {
            iconAnimation = (Animation)iconChecker.GetComponent(typeof(Animation));
        }
        if (iconAnimation != null && iconAnimation["In"] != null)
        {
            iconAnimation.Play("In");
        }
        else
        {
            Debug.LogWarning("Animation for challenge completed not played");
        }
    }

    /// <summary>
    /// Met when the life counter is at least the required count: 3 against 2 passes, 1 against 2
    /// fails.
    /// </summary>
    private bool AchievedSavedTails(ulong value)
    {
        Debug.Log( "achieved saved tails: " + ZillaController.m_lifeCounterForAchievement + " had to get: " + value );
        if ( (ulong)ZillaController.m_lifeCounterForAchievement >= value )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sums every listed statistic that exists and skips missing ones; with values 3 and 4 against
    /// a target of 6 the sum of 7 passes.
    /// </summary>
    private bool AchievedProp(string[] props, ulong count)
    {
        ulong currentCount = 0;
        ulong temp;
        foreach (string oneProp in props)
        {
            if (SingletonPlayer.Instance.GetStatistic(oneProp, out temp))
            {
                currentCount += temp;
            }
        }
        if (currentCount >= count)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A missing "highscore" statistic counts as not achieved, whatever the target.
    /// </summary>
    public bool AchievedScore(ulong score)
    {
		ulong value;
		if ( SingletonPlayer.Instance.GetStatistic("highscore", out value) && value >= score) {
			return true;
		}
		
        return false;
    }

    /// <summary>
    /// A missing statistic counts as not achieved, even for a target of 0.
    /// </summary>
    private bool AchievedProp(string propName, ulong count)
    {
        ulong value;
		bool hasProp = SingletonPlayer.Instance.GetStatistic(propName, out value);

        if (hasProp && value >= count)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fills the header text and one of two result boxes: the endless box shows multiplier, score
    /// and time with trophies for new bests, and the city box shows the score and the challenge
    /// progress. Each box is filled only when all of its child objects are found by name.
    /// </summary>
    private void FillCorrectResultBox(MenuState menuState)
    {
        ulong highscore;
        SingletonPlayer.Instance.GetStatistic("highscore", out highscore);
        if (menuState == MenuState.StageCompleted)
        {
            this.m_LevelName.text = CH_LocaHelper.Tr("btn_" + SingletonPlayer.Instance.m_SelectedCity) + 
                                    " " + CH_LocaHelper.Tr(SingletonPlayer.Instance.m_SelectedStage) +
                                    " " + CH_LocaHelper.Tr("completed","completed");
        }
        else if (menuState == MenuState.GameOver && !SingletonPlayer.Instance.m_SelectedCity.Equals("endless"))
        {
            this.m_GameOverTitle.text = CH_LocaHelper.Tr("btn_" + SingletonPlayer.Instance.m_SelectedCity)
                                    + " " + CH_LocaHelper.Tr(SingletonPlayer.Instance.m_SelectedStage)
                                    + " " + CH_LocaHelper.Tr("result_game_over", "Game Over");
        }

        if (SingletonPlayer.Instance.m_SelectedCity.Equals("endless"))
        {
            Transform iconScore = this.m_ResultBoxFeedingFrenzy.Find("IcoScore");
            Transform textHighscore = this.m_ResultBoxFeedingFrenzy.Find("TextHighscore");
            Transform textTime = this.m_ResultBoxFeedingFrenzy.Find("TextTime");

            this.m_ResultBoxWorldRampage.gameObject.SetActiveRecursively(false);
            this.m_ResultBoxFeedingFrenzy.gameObject.SetActiveRecursively(true);

            if (iconScore != null && textHighscore != null && textTime != null)
            {
                // The multiplier trophy shows only when this run's multiplier beats the best
                // stored for the selected stage, which is then replaced; a stored 3 and a run of 4
                // stores 4.
                int multi = PlayerPrefs.GetInt("last_multiplier", 1);
                m_MultiplierText.text = "x" + multi.ToString();

                int HighestMulti = PlayerPrefs.GetInt("endlessrun_highest_multi_" + SingletonPlayer.Instance.m_SelectedStage, 0);

                if (multi > HighestMulti)
                {
                    PlayerPrefs.SetInt("endlessrun_highest_multi_" + SingletonPlayer.Instance.m_SelectedStage, multi);
                    m_MultiplierTrophy.gameObject.SetActiveRecursively(true);
                    m_MultiplierTrophy.Play("In");
                }

                ((TextMesh)( textHighscore.GetComponent(typeof(TextMesh)) )).text = highscore.ToString();

                // The "new_highscore" key is deleted once the trophy is shown, so it appears only
                // for the run that set the key.
                if (PlayerPrefs.HasKey("new_highscore"))
                {
                    m_ScoreTrophy.gameObject.SetActiveRecursively(true);
                    m_ScoreTrophy.Play("In");
                    PlayerPrefs.DeleteKey("new_highscore");
                }

                ulong playtime;
                SingletonPlayer.Instance.GetStatistic("timeplayed", out playtime);

                ulong bestPlaytime = 0;
                SingletonPlayer.Instance.GetStatistic("endlessrun_best_run_" + SingletonPlayer.Instance.m_SelectedStage, out bestPlaytime);

                // A longer run beats the stored best time per stage, plays the time trophy and
                // overwrites the stored best.
                if (playtime > bestPlaytime)
                {
                    m_TimeTrophy.gameObject.SetActiveRecursively(true);
                    m_TimeTrophy.Play("In");
                    SingletonPlayer.Instance.TrackAndOverride("endlessrun_best_run_" + SingletonPlayer.Instance.m_SelectedStage, playtime, true);
                }

                // Play time is in seconds here: 125 gives minutes 2 and seconds 5, shown as
                // "02:05".
                int minutes = Convert.ToInt32(playtime / 60);
                int seconds = Convert.ToInt32(playtime % 60);

                ((TextMesh)(textTime.GetComponent(typeof(TextMesh)))).text = minutes.ToString("00") + ":" + seconds.ToString("00");
            }
        }
        else
        {
            Transform iconChallenge = this.m_ResultBoxWorldRampage.Find("IcoChallenge");
            Transform challengeIcon = this.m_ResultBoxWorldRampage.Find("ChallengeIcon");
            Transform iconChecker = this.m_ResultBoxWorldRampage.Find("CheckerAnchor/IcoChecker");

            Transform iconScore = this.m_ResultBoxWorldRampage.Find("IcoScore");
            Transform textChallenge = this.m_ResultBoxWorldRampage.Find("TextChallenge");
            Transform textHighscore = this.m_ResultBoxWorldRampage.Find("TextHighscore");

            this.m_ResultBoxFeedingFrenzy.gameObject.SetActiveRecursively(false);
            this.m_ResultBoxWorldRampage.gameObject.SetActiveRecursively(true);

            if (challengeIcon != null && iconChecker != null && iconScore != null && textChallenge != null && textHighscore != null)
            {
                ((TextMesh)(textHighscore.GetComponent(typeof(TextMesh)))).text = highscore.ToString();
                ((TextMesh)(textChallenge.GetComponent(typeof(TextMesh)))).text = CH_LocaHelper.Tr("no_highscore", "@@@");

                int stageIndex = -1;
                if (SingletonPlayer.Instance.m_SelectedStage.Equals("stage01"))
                {
                    stageIndex = 0;
                }
                else if (SingletonPlayer.Instance.m_SelectedStage.Equals("stage02"))
                {
                    stageIndex = 1;
                }
                else if (SingletonPlayer.Instance.m_SelectedStage.Equals("stage03"))
                {
                    stageIndex = 2;
                }
                ActivateCorrectChallengeIcon(ref challengeIcon, stageIndex);

                TextMesh textchallenge = (TextMesh)(textChallenge.GetComponent(typeof(TextMesh)));
                int cityIndex = StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity);

                ulong val;
                string challengeCount = StageConfig.Instance.GetChallengeObject(cityIndex, stageIndex);
                SingletonPlayer.Instance.GetStatistic(challengeCount, out val);

                // Score challenges show only the target; other challenges show progress as
                // value/target, such as "3/5".
                if (challengeCount.Equals("score"))
                {
                    textchallenge.text = StageConfig.Instance.GetChallengeCount(cityIndex, stageIndex).ToString();
                }
                else
                {
                    // Tail challenges take the life counter of the run instead of a stored
                    // statistic.
                    if (challengeCount.Equals("category_tails"))
                    {
                        val = (ulong)ZillaController.m_lifeCounterForAchievement;
                    }

                    textchallenge.text = val + "/" +
                                         StageConfig.Instance.GetChallengeCount(cityIndex, stageIndex).ToString();
                }
            }
        }
    }

    /// <summary>
    /// Shows only the child of the challenge icon named after the first challenge prop: everything
    /// under the icon is switched off, then the icon itself and that child are switched on again. A
    /// negative stage index falls back to city 0, stage index 1; a missing child only logs a
    /// warning.
    /// </summary>
    internal static void ActivateCorrectChallengeIcon(ref Transform challengeIcon, int stageIndex)
    {
        int cityIndex;
        if (stageIndex < 0)
        {
            stageIndex = 1;
            cityIndex = 0;
        }
        else
        {
            cityIndex = StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity);
        }
        string[] props = StageConfig.Instance.GetChallengeProps(cityIndex, stageIndex);
        if (props.Length > 0)
        {
            Transform prop = challengeIcon.Find(props[0]);
            if (prop != null)
            {
                challengeIcon.gameObject.SetActiveRecursively(false);
                challengeIcon.gameObject.active = true;
                prop.gameObject.active = true;
            }
            else
            {
                Debug.LogWarning("couldnt activate challenge icon: " + props[0]);
            }
        }
    }

    /// <summary>
    /// Logs an error for any old state other than Unknown, StageCompleted or GameOver and takes no
    /// other action.
    /// </summary>
    private void CleanupState(MenuState oldState)
    {
        switch (oldState)
        {
            case MenuState.Unknown:
                break;
            case MenuState.StageCompleted:
                break;
            case MenuState.GameOver:
                break;
            default:
                Debug.LogError("state missing in stage menu: " + oldState);
                return;
        }
    }

    internal override void FadeIn(string parameter)
    {
        Debug.Log("register at action itemPurchased");
        // Removing before adding keeps exactly one subscription however often the screen fades in.
        PurchaseSystemBase.ItemPurchased -= this.PurchaseSystemBase_ItemPurchased;
        PurchaseSystemBase.ItemPurchased += this.PurchaseSystemBase_ItemPurchased;

        // Endless mode swaps the world-map button for the statistics and difficulty buttons.
        if (SingletonPlayer.Instance.m_SelectedCity == "endless")
        {
            m_WorldMapButton.SetActiveRecursively(false);
            m_StatisticsButton.SetActiveRecursively(true);
            m_DifficultyButton.SetActiveRecursively(true);
        }
        else
        {
            m_WorldMapButton.SetActiveRecursively(true);
            m_StatisticsButton.SetActiveRecursively(false);
            m_DifficultyButton.SetActiveRecursively(false);
        }

        if (SingletonPlayer.Instance.m_SelectedCity != "endless")
        {
            // Queues the reminder check for Update and keeps "player_death" per level: a new city
            // and stage pair starts it at 0, each game over adds 1, and a completed stage resets
            // it to 0. Two game overs in a row on one level thus reach 2, the threshold
            // CheckForPlayerDeathPopup needs.
            m_playerDeathPopup = false;
            
            string lastLevel = PlayerPrefs.GetString("last_level", string.Empty);
            string lev = SingletonPlayer.Instance.m_SelectedCity + "_" + SingletonPlayer.Instance.m_SelectedStage;

            if (!lastLevel.Equals(lev))
            {
                SingletonPlayer.Instance.TrackAndOverride("player_death", 0, true);
                PlayerPrefs.SetString("last_level", lev);
            }

            if (parameter.Equals("GameOver"))
            {
                SingletonPlayer.Instance.Track("player_death", 1, true);
            }
            else
            {
                SingletonPlayer.Instance.TrackAndOverride("player_death", 0, true);
            }
        }
        // Only the parameters "StageCompleted" and "GameOver" build the result content; any other
        // value still plays the poles, box and buttons.
        if (parameter.Equals("StageCompleted"))
        {
            this.InitState(MenuState.StageCompleted);
            this.m_ResultHeaderAnimation.Play("In");
        }
        else if (parameter.Equals("GameOver"))
        {
            this.InitState(MenuState.GameOver);
            this.m_ResultHeaderAnimation.Play("In_Part2");
        }

        this.m_PoleCenterAnimation.Play("In");
        this.m_PoleLeftAnimation.Play("In");
        this.m_PoleRightAnimation.Play("In");
        this.m_ResultBoxAnimation.Play("In");
        this.PlayInAnimationForPluginButtons();
        this.m_Scenery.gameObject.SetActiveRecursively(true);
        // Players who bought the full version never see the purchase banner; it is switched off
        // instead of animated.
        if(!AppInfoService.HasPurchasedFullVersion)
        {
            this.m_purchaseBanner.animation.Play("In");   
        }
        else
        {
            this.m_purchaseBanner.gameObject.SetActiveRecursively(false);
        }
    }

    private void PlayInAnimationForPluginButtons()
    {
        this.m_FacebookAnimation.Play("In");
        this.m_TwitterAnimation.Play("In");
    }

    /// <summary>
    /// Plays the landmark out for city stages, resets the state to Unknown and reverses the
    /// in-animations started by FadeIn.
    /// </summary>
    internal override void FadeOut(string parameter)
    {
        if (!SingletonPlayer.Instance.m_SelectedCity.Equals("endless"))
        {
            int i = StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity);

            if (i >= 0 && i < m_LandmarkAnimations.Length)
            {
                m_LandmarkAnimations[i].Play("Out");
            }
        }

        this.m_StageMenuState = MenuState.Unknown;
        SoundManager.Instance.SFXStop();
        this.m_PoleCenterAnimation.Play("Out");
        this.m_PoleLeftAnimation.Play("Out");
        this.m_PoleRightAnimation.Play("Out");
        this.PlayOutAnimationForPluginButtons();
        this.m_ResultBoxAnimation.Play("Out");
        this.m_ResultHeaderAnimation.Play("Out");
        this.m_Scenery.gameObject.SetActiveRecursively(false);
        if (!AppInfoService.HasPurchasedFullVersion)
        {
            this.m_purchaseBanner.animation.Play("Out");
        }
    }

    private void PlayOutAnimationForPluginButtons()
    {
        this.m_FacebookAnimation.Play("Out");
        this.m_TwitterAnimation.Play("Out");
    }
}
