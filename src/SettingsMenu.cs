/*
 * Runs the settings menu: sound and music toggles, control layout and control type choice,
 * language choice, credits, game reset and purchase restore. PlayerInput handles every command
 * string, both from buttons and from Escape, which Update maps to the right back command for
 * whichever sub-screen is open. Choices are stored in PlayerPrefs under keys such as "handed",
 * "TakenControl", "language", "music_volume" and "sfx_volume", and other code reads the control
 * type through ActiveControlType. A control choice is committed after a short delay in Update, and
 * a language change reloads the game and raises the static LanguageChange event. Sub-screens are
 * shown by playing "In" and "Out" clips on pole and button animations, and input is dropped while
 * any of the listed animations plays.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class SettingsMenu : MenuBase
{
    /// <summary>
    /// Seconds between picking a control option and committing it; choosing again within this time
    /// restarts the wait.
    /// </summary>
    private const float CONTROL_SELECTION_TIME = 1.5f;

    /// <summary>
    /// Reference to parent class
    /// </summary>
    private MainMenu m_MainMenu;

    /// <summary>
    /// Version number text mesh
    /// </summary>
    public GUIText versionNumber;

    #region Animation        

    /// <summary>
    /// Left pole animation
    /// </summary>
    public Animation m_PoleLeft;
    /// <summary>
    /// Middle pole animation
    /// </summary>
    public Animation m_PoleMiddle;
    /// <summary>
    /// Right pole animation
    /// </summary>
    public Animation m_PoleRight;

    /// <summary>
    /// Controls pole animation
    /// </summary>
    public Animation m_ControlsPole;

    /// <summary>
    /// Language A animation
    /// </summary>
    public Animation m_LanguageAButton;
    /// <summary>
    /// Language B animation
    /// </summary>
    public Animation m_LanguageBButton;
    /// <summary>
    /// Language back button animation
    /// </summary>
    public Animation m_LanguageBackButton;

    /// <summary>
    /// Controls inverted button animation
    /// </summary>
    public Animation m_ControlsInvertedButton;
    /// <summary>
    /// Controls normal button animation
    /// </summary>
    public Animation m_ControlsNormalButton;
    /// <summary>
    /// Controls back button animation
    /// </summary>
    public Animation m_ControlsBackButton;
    /// <summary>
    /// Jump button animation for changing control preference
    /// </summary>
    public Animation m_ControlsJumpButton;
    /// <summary>
    /// Roar button animation for changing control preference
    /// </summary>
    public Animation m_ControlsRoarButton;
    #endregion

    #region GameObjectsReferences        
    /// <summary>
    /// The back and restore buttons listed here are moved far out of view in Awake, so Escape in
    /// Update is the way back from each screen.
    /// </summary>
    [SerializeField]
    private GameObject m_settingsBackButton;        
    [SerializeField]
    private GameObject m_creditsBackButton;

    [SerializeField]
    private Animation m_controlsButtonSingledHandedOneJump;
    [SerializeField]
    private Animation m_controlsButtonSingledHandedOneRoar;
    [SerializeField]
    private Animation m_controlsButtonSingledHandedTwoJump;
    [SerializeField]
    private Animation m_controlsButtonSingleHandedTwoRoar;
    [SerializeField]
    private Animation m_controlsButtonTwoHandedJump;
    [SerializeField]
    private Animation m_controlsButtonTwoHandedRoar;

    [SerializeField]
    private Animation m_controlsStandaloneJumpButton;
    [SerializeField]
    private Animation m_controlsStandaloneRoarButton;

    [SerializeField]
    private Animation m_singleHandedOneControlCheckerAnim;
    [SerializeField]
    private Animation m_singleHandedTwoControlCheckerAnim;
    [SerializeField]
    private Animation m_twoHandedControlCheckerAnim;

    [SerializeField]
    private Transform m_langaugeButton;
    [SerializeField]
    private Transform m_restoreButton;

    #endregion

    #region Public control variables
    /// <summary>
    /// Anchor position for the left sided control 
    /// </summary>
    public Transform m_LeftControlAnchor;
    /// <summary>
    /// Anchor position for the right sided control 
    /// </summary>
    public Transform m_RightControlAnchor;

    #endregion

    /// <summary>
    /// Counts down from CONTROL_SELECTION_TIME while m_ControlChanging is set; Update commits the
    /// choice when it drops below zero.
    /// </summary>
    private float m_ControlSelectionTimer = 0;
    /// <summary>
    /// Layout to be stored under "handed": 0 puts jump on the left anchor and roar on the right, 1
    /// swaps them.
    /// </summary>
    private int m_WantedControlValue = 0;
    private bool m_ControlChanging = false;

    /// <summary>
    /// Animation for use in control change confirmation
    /// </summary>
    public Animation m_NormalControlCheckerAnim;
    /// <summary>
    /// Animation for use in control change confirmation
    /// </summary>
    public Animation m_InvertedControlCheckerAnim;

    /// <summary>
    /// Text mesh header above language selection
    /// </summary>
    public TextMesh m_LanguageSelectionHeader;

    public TextMesh m_ControlsSelectionHeader;

    /// <summary>
    /// The transform that gets positioned at the sfx enabled statement
    /// In a RetinaDisplay Project, it might be to the left if there is also a disabled sfx icon
    /// </summary>
    public Transform m_SfxEnabled_Icon;

    /// <summary>
    /// The transform that gets moved to the center or hidden completely, 
    /// if sfx are enabled (in the GUI)
    /// </summary>
    public Transform m_SfxDisabled_Icon;

    /// <summary>
    /// The icon to signal that the background music is enabled
    /// </summary>
    public Transform m_MusicEnabled_Icon;

    /// <summary>
    /// The icon to signal that the background music is disabled
    /// </summary>
    public Transform m_MusicDisabled_Icon;

    public Animation m_ResetWarningAnimation;


    public GameObject[] languageIcons;

    public Animation creditScreenAnimation;
    public TextMesh creditText;
    public ScrollingTextScript creditTextAnimation;
    /// <summary>
    /// While true, Update scrolls the credit text each frame and ends the credits when the scroller
    /// reports a positive GetMaxPosTime.
    /// </summary>
    private bool creditsShown = false;


    public TextMesh resetWarningText;

    /// <summary>
    /// These flags record which sub-screen is open, and Update uses them to pick the back command
    /// that Escape sends.
    /// </summary>
    private bool inWarning = false;
    private bool isControlsState = false;
    private bool isCreditState = false;
    private bool isLanguageState = false;

    /// <summary>
    /// Gets the active control type.
    /// Every control type manager should use this for initializing
    /// </summary>
    /// <value>The type of the active control.</value>
    internal static AvailableControls ActiveControlType
    {
        get
        {
            // Defaults to SingleHandedOne when nothing is stored; Enum.Parse throws if the stored
            // string is not a member name of AvailableControls.
            return (AvailableControls)Enum.Parse(typeof(AvailableControls), PlayerPrefs.GetString("TakenControl", AvailableControls.SingleHandedOne.ToString()));
        }
    }

    /// <summary>
    /// Raised by ReloadGameForLocaChange after a new language is chosen; PurchasePopup subscribes
    /// to reload its localized texts.
    /// </summary>
    internal static event Action LanguageChange;

    private bool m_IsAnimating
    {
        get
        {
            // Only the root animation and the listed pole, language and normal or inverted button
            // clips count; while any of them plays, PlayerInput ignores every command.
            return ((m_RootAnimation.isPlaying || m_PoleLeft.isPlaying || m_PoleMiddle.isPlaying || m_PoleRight.isPlaying ||
                m_ControlsPole.isPlaying || m_LanguageAButton.isPlaying || m_LanguageBButton.isPlaying || m_ControlsInvertedButton.isPlaying || m_ControlsNormalButton.isPlaying || m_LanguageBackButton.isPlaying));
        }
    }

    public void Awake()
    {
        // The main menu is found by tag; without it the menu still works, but the "back" command
        // and the Escape route to the main menu do nothing.
        GameObject mainMenu = GameObject.FindWithTag("MainMenu");

        versionNumber.active = false;

        if (mainMenu != null)
        {
            m_MainMenu = (MainMenu)mainMenu.GetComponent(typeof(MainMenu));

            m_MainMenu.m_SettingsMenuScript = this;
            m_SecondaryCam.gameObject.active = false;
        }

        // Volumes default to 1 (enabled) on first run; a negative stored value means disabled.
        float music_volume = PlayerPrefs.GetFloat("music_volume", 1f);
        float sfx_volume = PlayerPrefs.GetFloat("sfx_volume", 1f);

        SetMusicVolume(music_volume);
        SetSfxVolume(sfx_volume);

        // set controls for first run
        PlayerPrefs.SetInt("handed", PlayerPrefs.GetInt("handed", 0));
        // Writing the defaults back means later reads of "handed" and "language" get the stored
        // value even when no default is passed.
        PlayerPrefs.SetString("language", PlayerPrefs.GetString("language", "eng"));

        m_LanguageSelectionHeader.text = CH_LocaHelper.Tr("gui_language_selection", "Choose your language");
        m_ControlsSelectionHeader.text = CH_LocaHelper.Tr("gui_controls_selection", "select the control style");

        SetCorrectControlCheckerIcon();

        MoveControlButtonsOfIfNecessary();

        // The credits text is loaded once here and kept hidden until the credits screen is opened.
        TextAsset textAsset = (TextAsset)Resources.Load("credits");
        if(textAsset == null)
        {
            Debug.LogError("TextAsset is null");            
        }

        creditText.text = textAsset.text;
        creditText.renderer.enabled = false;
    }

    private void MoveControlButtonsOfIfNecessary()
    {
        // move back buttons out - should these ever be necessary, show them. this puts them out of view
        Vector3 changedPosition = new Vector3(0, 99999.9f, 0);
        // These are world positions, so the buttons end up at y 99999.9 whatever their parents
        // are.
        m_settingsBackButton.transform.position = changedPosition;
        m_LanguageBackButton.transform.position = changedPosition;
        m_ControlsBackButton.transform.position = changedPosition;
        m_creditsBackButton.transform.position = changedPosition;
        m_restoreButton.position = changedPosition;
    }

    /// <summary>
    /// Gets control preference from player prefs and correctly ticks one of the two options (inverted or normal)
    /// </summary>
    private void SetCorrectControlCheckerIcon()
    {
        // Any non-zero value counts as inverted; only one of the two checker icons is left active.
        if (PlayerPrefs.GetInt("handed", 0) == 0)
        {
            m_NormalControlCheckerAnim.gameObject.active = true;
            m_InvertedControlCheckerAnim.gameObject.active = false;
            m_NormalControlCheckerAnim.Play("In");
        }
        else
        {
            m_InvertedControlCheckerAnim.gameObject.active = true;
            m_NormalControlCheckerAnim.gameObject.active = false;
            m_InvertedControlCheckerAnim.Play("In");
        }
    }

    private void DeactivateControlCheckerIcons()
    {
        m_NormalControlCheckerAnim.gameObject.active = false;
        m_InvertedControlCheckerAnim.gameObject.active = false;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
        if (m_ControlChanging)
        {
            // For example, after "inverted" the timer starts at 1.5; about 1.5 seconds of frames
            // later, 1 is written to "handed", the controls screen closes and its icons are
            // hidden.
            m_ControlSelectionTimer -= Time.deltaTime;
            if (m_ControlSelectionTimer < 0)
            {
                PlayerPrefs.SetInt("handed", m_WantedControlValue);
                HideControlsButtons();
                m_ControlChanging = false;
                isControlsState = false;

                DeactivateControlCheckerIcons();
            }
        }

        if(creditsShown)
        {
            // The scroller is moved up by the frame time each frame, so the scroll speed is one
            // unit per second.
            creditTextAnimation.Move(new Vector3(0, Time.deltaTime, 0));
            if (creditTextAnimation.GetMaxPosTime() > 0)
            {
                creditText.renderer.enabled = false;
                creditScreenAnimation.Play("OutBottom");
                creditTextAnimation.Stop();
                creditsShown = false;
                isCreditState = false;
            }
        }

        // Escape is checked in priority order, reset warning first, then language, controls and
        // credits, and only then back to the main menu; the else chain makes each press trigger at
        // most one command.
        if (inWarning && Input.GetKeyDown(KeyCode.Escape))
        {
            PlayerInput("resetcancel");
        }
        else if (isLanguageState && Input.GetKeyDown(KeyCode.Escape))
        {
            PlayerInput("back_fromlanguageselection");
        }
        else if (isControlsState && Input.GetKeyDown(KeyCode.Escape))
        {
            PlayerInput("back_from_controlsselection");
        }
        else if (isCreditState && Input.GetKeyDown(KeyCode.Escape))
        {
            PlayerInput("backfromcredits");
        }
        else if (Input.GetKeyDown(KeyCode.Escape) && m_MainMenu != null && m_MainMenu.m_CurrentMenuState == MenuState.Settings)
        {
            PlayerInput("back");
        }
    }

    public override void PlayerInput(string param)
    {
        // Input arriving during a transition is dropped, not queued, so the player has to press
        // again once the animation ends.
        if (m_IsAnimating) return;

        // While the reset warning is open, only cancel or confirm are handled, case-insensitively;
        // every other command is ignored.
        if (inWarning)
        {
            switch (param.ToLower())
            {
                case "resetcancel":
                    inWarning = false;
                    m_ResetWarningAnimation.Play("Out");
                    break;
                case "resetconfirm":
                    inWarning = false;
                    m_ResetWarningAnimation.Play("Out");
                    ResetGame();
                    break;
            }
        }
        else
        {
            // This first switch matches control type names case-sensitively and stores the name at
            // once, while the delayed commit in Update still writes m_WantedControlValue to
            // "handed".
            switch (param)
            {
                case "SingleHandedOne":
                case "SingleHandedTwo":
                case "TwoHanded":
                    PlayerPrefs.SetString("TakenControl", param);
                    m_ControlChanging = true;
                    m_ControlSelectionTimer = CONTROL_SELECTION_TIME;
                    SetCorrectControlCheckerIcon();
                    break;
            }

            // The second switch compares the lower-cased command, so the button strings below
            // match in any case.
            switch (param.ToLower())
            {
                case "help":
                    break;

                case "toggle_sound":
                    // GetFloat returns 0 when the key is missing, so a missing value is treated as
                    // enabled and the toggle writes -1; -1 goes back to 1.
                    float sfx_vol = PlayerPrefs.GetFloat("sfx_volume");
                    if (sfx_vol <= -1) { sfx_vol = 1; } else { sfx_vol = -1; }
                    SetSfxVolume(sfx_vol);
                    break;

                case "toggle_music":
                    float mus_vol = PlayerPrefs.GetFloat("music_volume");
                    if (mus_vol <= -1) { mus_vol = 1; } else { mus_vol = -1; }
                    SetMusicVolume(mus_vol);
                    break;

                case "controls":
                    ShowControlsButtons();
                    isControlsState = true;
                    break;

                case "normal":
                    m_WantedControlValue = 0;
                    // The jump and roar buttons move at once for feedback, while the stored layout
                    // only changes when the timer in Update runs out.
                    PositionControlButtons(0);
                    m_ControlChanging = true;
                    m_ControlSelectionTimer = CONTROL_SELECTION_TIME;

                    m_NormalControlCheckerAnim.gameObject.active = true;
                    m_InvertedControlCheckerAnim.gameObject.active = false;
                    m_NormalControlCheckerAnim.Play("In");

                    break;

                case "inverted":
                    m_WantedControlValue = 1;
                    PositionControlButtons(1);
                    m_ControlChanging = true;
                    m_ControlSelectionTimer = CONTROL_SELECTION_TIME;

                    m_InvertedControlCheckerAnim.gameObject.active = true;
                    m_NormalControlCheckerAnim.gameObject.active = false;
                    m_InvertedControlCheckerAnim.Play("In");

                    break;

                case "back_from_controlsselection":
                    // Cancelling brings back the stored layout and stops the pending commit, so
                    // "handed" stays as it was.
                    m_WantedControlValue = PlayerPrefs.GetInt("handed");
                    m_ControlChanging = false;
                    isControlsState = false;
                    HideControlsButtons();

                    DeactivateControlCheckerIcons();
                    break;
                case "eng":
                case "ger":
                case "esp":
                case "ita":
                case "por":
                case "fra":
                    // The code is stored as passed, not lower-cased; ShowLanguageButtons only
                    // recognizes the lower-case codes, and anything else shows the first icon.
                    PlayerPrefs.SetString("language", param);
                    HideLanguageButtons();

                    ReloadGameForLocaChange();
                    break;
                case "language":
                    ShowLanguageButtons();
                    isLanguageState = true;
                    break;

                case "back":
                    if (m_MainMenu != null)
                    {
                        m_MainMenu.InitState(MenuState.MainMenu);
                    }
                    break;

                case "back_fromlanguageselection":
                    HideLanguageButtons();
                    isLanguageState = false;
                    break;

                case "reset":
                    // Setting inWarning routes the next commands to the warning handling at the
                    // top of this method.
                    inWarning = true;
                    resetWarningText.text = CH_LocaHelper.Tr("reset_warning_text");
                    m_ResetWarningAnimation.Play("In");
                    break;

                case "flipscreen":
                    // Any orientation other than LandscapeLeft, including portrait, switches to
                    // LandscapeLeft.
                    if (Screen.orientation == ScreenOrientation.LandscapeLeft)
                    {
                        Screen.orientation = ScreenOrientation.LandscapeRight;
                    }
                    else
                    {
                        Screen.orientation = ScreenOrientation.LandscapeLeft;
                    }
                    break;

                case "credits":
                    creditText.renderer.enabled = true;
                    creditScreenAnimation.Play("InBottom");
                    TextAsset textAsset = null;
                    textAsset = (TextAsset)Resources.Load("credits");
                    if (textAsset == null)
                    {
                        Debug.LogError("TextAsset is null");
                    }
                    creditText.text = textAsset.text;
                    isCreditState = true;

                    // Playing and then pausing the scroller leaves it at its start, and Update
                    // then moves it along each frame while creditsShown is true.
                    creditTextAnimation.Play();
                    creditTextAnimation.Pause();
                    creditsShown = true;
                    break;
                case "backfromcredits":                    
                    creditText.renderer.enabled = false;
                    creditScreenAnimation.Play("OutBottom");
                    creditTextAnimation.Stop();
                    isCreditState = false;
                    creditsShown = false;
            break;

                case "restore":
                    // init restore with advanced purchase system...
                    PurchaseSystemMgr.GetPurchaseSystem().RestoreAllTransactions();
                break;
            }
        }
    }

    /// <summary>
    /// Resets the game
    /// </summary>
    void ResetGame()
    {
        // store language and control choice to keep them after the reset
        string language = PlayerPrefs.GetString("language");
        // Parsed before the reset so the chosen control type survives; an unknown stored name
        // makes Enum.Parse throw before anything is deleted.
        AvailableControls takenControl = (AvailableControls)Enum.Parse(typeof(AvailableControls), PlayerPrefs.GetString("TakenControl", AvailableControls.SingleHandedOne.ToString()));

        // get full version boolean for retaining after delete
        ulong flag = 0;        
        // Only the returned bool is used; the out value is not read.
        bool isFullVersionUnlocked = SingletonPlayer.Instance.GetStatistic(PurchaseSystemMgr.GetPurchaseSystem().GetConfig().GetFullVersionContentUnlockItemId(), out flag);

        // delete all player prefs, statistics etc.
        PlayerPrefs.DeleteAll();
        SingletonPlayer.Instance.Clear();
        // After the clear, "unlocked_paris" is tracked again so that entry is set, and the full
        // version is re-tracked only if it was unlocked before.
        SingletonPlayer.Instance.Track("unlocked_paris", 1, true);

        // restore full version boolean
        if (isFullVersionUnlocked)
        {
            SingletonPlayer.Instance.Track(PurchaseSystemMgr.GetPurchaseSystem().GetConfig().GetFullVersionContentUnlockItemId(), 1, true);
            SingletonPlayer.Instance.SaveStatistics();
        }

        m_SfxDisabled_Icon.renderer.enabled = false;
        m_SfxEnabled_Icon.renderer.enabled = true;
        m_MusicEnabled_Icon.renderer.enabled = true;
        m_MusicDisabled_Icon.renderer.enabled = false;

        // Called after DeleteAll, so both volume keys are written again as 1 and the sound manager
        // is re-enabled.
        SetMusicVolume(1);
        SetSfxVolume(1);

        StageSelectMenu stageSelect = (StageSelectMenu)GameObject.Find("StageSelect").GetComponent(typeof(StageSelectMenu));
        // Hides the world path animations at indices 1 to 7; index 0 is left as it is, and the
        // array needs at least 8 entries.
        for (int i = 1; i < 8; i++)
        {
            stageSelect.m_WorldPathAnimationFromCity[i].gameObject.SetActiveRecursively(false);
        }


        // restore language choice
        PlayerPrefs.SetString("language", language);
        // "handed" is not restored here, so after a reset it reads as 0, the normal layout.
        PlayerPrefs.SetString("TakenControl", takenControl.ToString());

        // refresh root statistics text mesh without reset
        GameObject stats = GameObject.Find("RootStatistics");
        if (stats != null)
        {
            StatisticScript stat = (StatisticScript)stats.GetComponent(typeof(StatisticScript));
            stat.GenerateStatisticsText();
        }
    }

    void ReloadGameForLocaChange()
    {        
        Runner.Instance.m_SplashScreen.active = true;
        // Marks the localization helper as not initialized so texts are loaded again in the new
        // language.
        CH_LocaHelper.alreadyInitalized = false;
        Runner.Instance.ResetLocaForHelpscreens();
        Application.LoadLevel("LoadingScreen");
        // Subscribers are told after the loading screen has been requested; the null check skips
        // raising when nobody is subscribed.
        if (LanguageChange != null)
        {
            LanguageChange();
        }
    }

    private void PlayPolesAnimation(string anim)
    {
        // All four poles always play the same clip, so they enter and leave together.
        m_PoleLeft.Play(anim);
        m_PoleMiddle.Play(anim);
        m_PoleRight.Play(anim);
        m_ControlsPole.Play(anim);
    }

    private void ShowLanguageButtons()
    {
        PlayPolesAnimation("Out");
        m_LanguageAButton.Play("In");
        m_LanguageBButton.Play("In");
        m_LanguageBackButton.Play("In");

        string currentLanguage = PlayerPrefs.GetString("language", "eng");
        int icon = 0;
        // Maps the stored code to an icon index, for example "fra" gives 3, so only
        // languageIcons[3] stays active; an unknown code keeps index 0.
        switch (currentLanguage)
        {
            case "eng":
                icon = 0;
                break;
            case "ger":
                icon = 1;
                break;
            case "ita":
                icon = 2;
                break;
            case "fra":
                icon = 3;
                break;
            case "esp":
                icon = 4;
                break;
            case "por":
                icon = 5;
                break;
        }

        // Every icon is switched, so exactly the matching one is active, or none when the index is
        // beyond the array.
        for(int i = 0; i < languageIcons.Length; i ++)
        {
            languageIcons[i].SetActiveRecursively(icon == i);
        }
    }

    private void HideLanguageButtons()
    {
        PlayPolesAnimation("In");
        m_LanguageAButton.Play("Out");
        m_LanguageBButton.Play("Out");
        m_LanguageBackButton.Play("Out");
    }

    private void ShowControlsButtons()
    {
        PlayPolesAnimation("Out");
        m_ControlsBackButton.Play("In");
        
        m_ControlsInvertedButton.Play("In");
        m_ControlsNormalButton.Play("In");

        // Places jump and roar by the stored layout each time the screen opens, discarding any
        // unsaved preview.
        PositionControlButtons(PlayerPrefs.GetInt("handed"));

        m_ControlsJumpButton.Play("In");
        m_ControlsRoarButton.Play("In");

        SetCorrectControlCheckerIcon();
    }

    private void HideControlsButtons()
    {
        PlayPolesAnimation("In");
        m_ControlsBackButton.Play("Out");
        m_ControlsInvertedButton.Play("Out");
        m_ControlsNormalButton.Play("Out");

        // Repositions from the stored value, which after a commit in Update is the value just
        // saved.
        PositionControlButtons(PlayerPrefs.GetInt("handed"));
        m_ControlsJumpButton.Play("Out");
        m_ControlsRoarButton.Play("Out");

    }

    private void PositionControlButtons(int mode)
    {
        // The parents of the jump and roar buttons are moved, not the buttons; any mode other than
        // 0 gives the swapped layout.
        if (mode == 0)
        {
            m_ControlsJumpButton.transform.parent.position = m_LeftControlAnchor.position;
            m_ControlsRoarButton.transform.parent.position = m_RightControlAnchor.position;
        }
        else
        {
            m_ControlsJumpButton.transform.parent.position = m_RightControlAnchor.position;
            m_ControlsRoarButton.transform.parent.position = m_LeftControlAnchor.position;
        }
    }

    private void SetMusicVolume(float musicVolume)
    {
        PlayerPrefs.SetFloat("music_volume", musicVolume);

        // Exactly zero counts as enabled; only negative values disable music and show the disabled
        // icon.
        if (musicVolume < 0)
        {
            m_MusicDisabled_Icon.renderer.enabled = true;
            m_MusicEnabled_Icon.renderer.enabled = false;

            SoundManager.Instance.m_MusicEnabled = false;
        }
        else
        {
            m_MusicEnabled_Icon.renderer.enabled = true;
            m_MusicDisabled_Icon.renderer.enabled = false;

            SoundManager.Instance.m_MusicEnabled = true;
        }
    }

    private void SetSfxVolume(float sfxVol)
    {
        PlayerPrefs.SetFloat("sfx_volume", sfxVol);

        // The value is also applied to the sfx player's volume when that player exists.
        if (SoundManager.sfxPlayer != null)
            SoundManager.sfxPlayer.volume = sfxVol;

        if (sfxVol < 0)
        {
            m_SfxDisabled_Icon.renderer.enabled = true;
            m_SfxEnabled_Icon.renderer.enabled = false;

            SoundManager.Instance.m_SfxEnabled = false;
        }
        else
        {
            m_SfxEnabled_Icon.renderer.enabled = true;
            m_SfxDisabled_Icon.renderer.enabled = false;

            SoundManager.Instance.m_SfxEnabled = true;
        }
    }

    internal override void FadeIn(string parameter)
    {
        // Each clip is played only if the root animation has it, so a missing clip is skipped
        // instead of failing.
        if (m_RootAnimation != null && m_RootAnimation["InLeft"] != null)
            m_RootAnimation.Play("InLeft");

        // The version text is visible only while the settings menu is shown.
        versionNumber.active = true;

        PlayPolesAnimation("In");
    }

    internal override void FadeOut(string parameter)
    {
        if (m_RootAnimation != null && m_RootAnimation["OutLeft"] != null)
            m_RootAnimation.Play("OutLeft");

        versionNumber.active = false;

        PlayPolesAnimation("Out");
    }
}
