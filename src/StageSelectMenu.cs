/*
 * Drives the world-map stage selection screen: city buttons appear along animated world paths as
 * cities are unlocked, and three stage buttons (A, B, C) slide in for the chosen city. Input
 * arrives through the two PlayerInput overloads. An object message from a city button shows that
 * city's stage buttons, and string commands start a stage, return to the world map or go back to
 * the game-mode menu. Update and OnGUI poll flags set by FadeIn and the "worldmap" command, to
 * finish steps that must wait for animations to stop. Unlock, highscore and challenge state is
 * read from and written to SingletonPlayer statistics keyed by city name, and stage buttons B and
 * C stay locked until the previous stage has a highscore, or while full content is unavailable.
 */
using System;
using UnityEngine;

public class StageSelectMenu : MenuBase
{
    /// <summary>
    /// Set in Start only when an object tagged "MainMenu" exists; each use checks it for null, so
    /// without it the menu runs but ignores back navigation.
    /// </summary>
    private MainMenu m_MainMenu;
	/// <summary>
	/// the city which was selected
	/// </summary>
	private int m_SelectedCityIndex = -1;
	/// <summary>
	/// True while the root, any of the three stage button or the back button animations plays; both
	/// PlayerInput overloads return early on it.
	/// </summary>
	private bool m_IsAnimating
	{
		get { 
			return m_RootAnimation.isPlaying || m_StageAButtonAnim.isPlaying || m_StageBButtonAnim.isPlaying || m_StageCButtonAnim.isPlaying || m_BackToGameModeSelectionButtonAnimation.isPlaying; 
		}
	}
	/// <summary>
	/// True if any world-path animation is playing; the string PlayerInput and
	/// OpenNextLevelCityIfNecessary both wait on it.
	/// </summary>
	private bool m_WorldPathAnimating
	{
		get
		{
			foreach (Animation ani in m_WorldPathAnimationFromCity)
			{
				if (ani.isPlaying)
				{
					return true;
				}
			}
			return false;
		}
	}
    public Animation m_StageAButtonAnim;
    public Animation m_StageBButtonAnim;
    public Animation m_StageCButtonAnim;
    public TextMesh m_CitySlogan;
    public Transform m_SloganAnchorFromUpper;
    public Transform m_SloganAnchorFromLower;
    public Animation m_ButtonContinueHelpAnimation;
	public GameObject[] m_CityButtons;
	/// <summary>
	/// One path animation per city; ShowUnlockWorldPath uses the same index i to pick the path and
	/// the city button.
	/// </summary>
	public Animation[] m_WorldPathAnimationFromCity = new Animation[8];
	/// <summary>
	/// Set from the CityButtonMessage in PlayerInput(object); it picks the "Lower…" or "Upper…"
	/// clips, the slogan anchor and the side the collision plane moves to.
	/// </summary>
	private AnimOrientation m_StageButtonOrientation;
    /// <summary>
    /// Active only while stage buttons are shown; Update uses its active state to decide whether
    /// Escape means "worldmap" or "back".
    /// </summary>
    public Transform m_BackToWorldMapCollisionPlane;
    public Animation m_BackToGameModeSelectionButtonAnimation;
    /// <summary>
    /// Set by FadeIn; Update keeps calling CheckIfLastUnlockedCityButtonCouldBeShown until that
    /// method clears it after showing the newest city button.
    /// </summary>
    private bool m_ShowLastUnlockedCityButtonOnWorldPathAnimationEnd;

    /// <summary>
    /// Handles to the child objects of one stage button plus its unlocked flag; because it is a
    /// struct, the m_StageA/B/C fields are only changed when passed by ref.
    /// </summary>
    internal struct StageInfo
    {
        internal Transform m_LockedStatusIcon;
        internal Transform m_ChallengeIcon;
        internal Transform m_UniveralChallengeIcon;
        internal Transform m_CheckerIcon;
        internal Transform m_CheckerCross;
        internal Transform m_ScoreIcon;
        internal TextMesh m_ChallengeText;
        internal TextMesh m_HighscoreText;
        /// <summary>
        /// Written only by LockStageButton and UnlockStageButton; PlayerInput checks it before
        /// starting a stage.
        /// </summary>
        internal bool m_Unlocked;
    }

    public Transform m_StageAInfo;
    private StageInfo m_StageA;
    public Transform m_StageBInfo;
    private StageInfo m_StageB;
    public Transform m_StageCInfo;
    private StageInfo m_StageC;

    [SerializeField]
    private TextMesh m_StageAText;
    [SerializeField]
    private TextMesh m_StageBText;
    [SerializeField]
    private TextMesh m_StageCText;
    /// <summary>
    /// Set by the "worldmap" command; OnGUI resets the stage buttons through UnlockStageButtons
    /// once stage A's out animation has stopped, then clears it.
    /// </summary>
    private bool m_UnlockStageButtonsOnAnimationEnd;

    [SerializeField]
    private Transform m_backButton;
    [SerializeField]
    private Transform m_purchaseBanner;

    /// <summary>
    /// Subscribes to purchase events (removed again in OnDestroy), sets the default stage labels,
    /// links itself to the main menu, caches each stage button's children and puts every city
    /// button in its unpressed look.
    /// </summary>
    public void Start()
    {
        PurchaseSystemBase.ItemPurchased += PurchaseSystemBase_ItemPurchased;

        m_StageAText.text = CH_LocaHelper.Tr("btn_stage01", "stage a");
        m_StageBText.text = CH_LocaHelper.Tr("btn_stage02", "stage b");
        m_StageCText.text = CH_LocaHelper.Tr("btn_stage03", "stage c");

        GameObject obj = GameObject.FindWithTag("MainMenu");
        if (obj != null)
        {
            m_MainMenu = (MainMenu)obj.GetComponent(typeof(MainMenu));
            m_MainMenu.m_StageSelectScript = this;
            // m_SecondaryCam comes from MenuBase; it is switched off only when the main menu was
            // found.
            m_SecondaryCam.gameObject.active = false;
        }

        // Passed by ref because StageInfo is a struct; a by-value copy would leave these fields
        // empty.
        CreateStageInfoStructs(ref m_StageA, m_StageAInfo);
        CreateStageInfoStructs(ref m_StageB, m_StageBInfo);
        CreateStageInfoStructs(ref m_StageC, m_StageCInfo);

		for (int i = 0; i < m_CityButtons.Length; i++)
        {
			ShowCityButtonUnPressedState(i);
		}

        MoveButtonsOutIfNecessary();
    }

    /// <summary>
    /// Moves the back button to world position (0, 9999.9, 0), with no condition.
    /// </summary>
    private void MoveButtonsOutIfNecessary()
    {
        m_backButton.position = new Vector3(0, 9999.9f, 0);
    }

    private void OnDestroy()
    {
        PurchaseSystemBase.ItemPurchased -= PurchaseSystemBase_ItemPurchased;
    }

    /// <summary>
    /// When the purchased item is the full-version unlock and a city is open, restores the normal
    /// stage labels and re-gates B and C on the stage01 and stage02 highscores, the same rule
    /// ManageStageButtons applies.
    /// </summary>
    public void PurchaseSystemBase_ItemPurchased(PurchaseArgs obj)
    {
        if (obj.m_PurchasedItem.Equals(PurchaseSystemMgr.GetPurchaseSystem().GetConfig().GetFullVersionContentUnlockItemId()) &&
            SingletonPlayer.Instance.m_SelectedCity != null &&
            SingletonPlayer.Instance.m_SelectedCity.Equals(string.Empty) == false)
        {
            m_StageAText.text = CH_LocaHelper.Tr("btn_stage01", "stage a");
            m_StageBText.text = CH_LocaHelper.Tr("btn_stage02", "stage b");
            m_StageCText.text = CH_LocaHelper.Tr("btn_stage03", "stage c");

            ulong tmp;
            // Example: with city "paris" the key is the HD prefix followed by
            // "paris_stage01_highscore"; any stored value unlocks B.
            if (SingletonPlayer.Instance.GetStatistic(AppInfoService.m_HDVersionPrefix + SingletonPlayer.Instance.m_SelectedCity + "_stage01_highscore",
                out tmp) == true)
            {
                UnlockStageButton(ref m_StageB);
                FillStageInfo();
            }
            else
            {
                LockStageButton(ref m_StageB);
            }
            if (SingletonPlayer.Instance.GetStatistic(AppInfoService.m_HDVersionPrefix + SingletonPlayer.Instance.m_SelectedCity + "_stage02_highscore",
                out tmp) == true)
            {
                UnlockStageButton(ref m_StageC);
                FillStageInfo();
            }
            else
            {
                LockStageButton(ref m_StageC);
            }
        }

        // Runs for every purchased item, not only the full-version one.
        if (m_purchaseBanner != null)
            m_purchaseBanner.animation.Play("Out");
    }

	/// <summary>
	/// Per frame: place city buttons once after the root animation, open a pending next-level city,
	/// show the newest unlocked city button if FadeIn asked for it, then map Escape.
	/// </summary>
	public void Update()
	{
        SetStageButtonsActiveIfNecessary();
		OpenNextLevelCityIfNecessary();
        if (m_ShowLastUnlockedCityButtonOnWorldPathAnimationEnd == true)
        {
            CheckIfLastUnlockedCityButtonCouldBeShown();
        }

        /// back to main menu if back button is clicked
        if (Input.GetKeyDown(KeyCode.Escape) &&
            m_MainMenu != null &&
            m_MainMenu.m_CurrentMenuState == MenuState.StageSelect &&
            m_BackToWorldMapCollisionPlane.gameObject.active == false)
        {
            ((MenuBase)this).PlayerInput("back");
        }
        // back to worldmap if back is clicked
        else if (Input.GetKeyDown(KeyCode.Escape) && 
                m_MainMenu != null && 
                m_MainMenu.m_CurrentMenuState == MenuState.StageSelect && 
                m_BackToWorldMapCollisionPlane.gameObject.active == true)
        {
            ((MenuBase)this).PlayerInput("worldmap");
        }
    }

    /// <summary>
    /// Activates the help-continue button tree, then plays "In"; RemoveHelpContinueButton only
    /// plays "Out" and leaves it active.
    /// </summary>
    public void ShowHelpContinueButton()
    {
        m_ButtonContinueHelpAnimation.gameObject.SetActiveRecursively(true);
        m_ButtonContinueHelpAnimation.Play("In");
    }

    public void RemoveHelpContinueButton()
    {
        m_ButtonContinueHelpAnimation.Play("Out");
    }

    #region UnlockWorldPath functionality
    /// <summary>
    /// Returns until the menu is in StageSelect and no path animation plays, then activates the
    /// newest unlocked city button, plays its "Unlocked" clip if present and clears the flag, so
    /// this happens once per FadeIn.
    /// </summary>
    private void CheckIfLastUnlockedCityButtonCouldBeShown()
    {
        // only show last unlocked city button if in stage select menu
        if (Runner.Instance.m_MainMenu.m_CurrentMenuState != MenuState.StageSelect)
        {
            return;
        }
        // only show button if no world path animation is playing
        for (int i = 0; i < m_WorldPathAnimationFromCity.Length; i++)
        {
            if (m_WorldPathAnimationFromCity[i].isPlaying == true)
            {
                return;
            }
        }
        // show citybutton object which is unlocked
        int lastUnlockedCityIndex = GetLastUnlockedCity();

        m_CityButtons[lastUnlockedCityIndex].SetActiveRecursively(true);
        Transform slot = m_CityButtons[lastUnlockedCityIndex].transform.Find("ButtonRotationAnchor/Slot");
        if (slot != null)
        {
            Animation ani = (Animation)slot.GetComponent(typeof(Animation));
            if (ani["Unlocked"] != null)
            {
                ani.Play("Unlocked");
            }
        }
        m_ShowLastUnlockedCityButtonOnWorldPathAnimationEnd = false;
    }
    #endregion

    #region stagebuttonsunlock after animation
    /// <summary>
    /// Used as a polling point like Update; clearing the flag makes the reset run once per
    /// "worldmap" command, after stage A's animation ends.
    /// </summary>
    private void OnGUI()
    {
        if (m_UnlockStageButtonsOnAnimationEnd == true &&
            m_StageAButtonAnim.isPlaying == false)
        {
            UnlockStageButtons(SingletonPlayer.Instance.m_SelectedCity);
            m_UnlockStageButtonsOnAnimationEnd = false;
        }
    }
    #endregion

    /// <summary>
    /// Finds the stage button's parts by fixed child paths under infoObject; a path that is not
    /// found leaves that field null. The two text lookups log an error when the TextMesh component
    /// is missing.
    /// </summary>
    private void CreateStageInfoStructs(ref StageInfo info, Transform infoObject)
    {
        info.m_ChallengeIcon = infoObject.Find("ButtonAnimations/Gui_WorldMap_ButtonMesh/LevelUnlocked/ChallengeIcon");
        info.m_UniveralChallengeIcon = infoObject.Find("ButtonAnimations/Gui_WorldMap_ButtonMesh/LevelUnlocked/IcoChallenge");
        
        info.m_CheckerIcon = infoObject.Find("ButtonAnimations/Gui_WorldMap_ButtonMesh/LevelUnlocked/CheckerAnchor/IcoChecker");
        info.m_CheckerCross = infoObject.Find("ButtonAnimations/Gui_WorldMap_ButtonMesh/LevelUnlocked/CheckerAnchor/IcoCross");
        
        info.m_LockedStatusIcon = infoObject.Find("ButtonAnimations/Gui_WorldMap_ButtonMesh/LevelLocked/IcoLocked");

        info.m_ScoreIcon = infoObject.Find("ButtonAnimations/Gui_WorldMap_ButtonMesh/LevelUnlocked/IcoScore");

        Transform highscoreText = infoObject.Find("ButtonAnimations/Gui_WorldMap_ButtonMesh/LevelUnlocked/TextHighscore");
        info.m_HighscoreText = (TextMesh)highscoreText.GetComponent(typeof(TextMesh));
        if (info.m_HighscoreText == null)
        {
            Debug.LogError("not found!");
        }
        Transform challengeText = infoObject.Find("ButtonAnimations/Gui_WorldMap_ButtonMesh/LevelUnlocked/TextChallenge");
        info.m_ChallengeText = (TextMesh)challengeText.GetComponent(typeof(TextMesh));
        if (info.m_ChallengeText == null)
        {
            Debug.LogError("not found!"); 
        }
    }

    /// <summary>
    /// Handles string commands from menu buttons and is ignored while any menu or world-path
    /// animation plays. Matching uses the lowercased parameter, while the warning for unknown input
    /// prints it unchanged.
    /// </summary>
    public override void PlayerInput(string param)
	{
        /// return if in an animation
		if(m_IsAnimating || m_WorldPathAnimating)
		{
			return;
		}
        string p = param.ToLower();

        switch (p)
        {
            /// continue help
            case "continue_help":
                Runner.Instance.NextIntroHelpScreen();
                break;
            /// back
            case "back":
                if (m_MainMenu != null)
                {
                    m_MainMenu.InitState(MenuState.GameModes);
                }
                break;
            /// stageselect buttons
            case "stage01":
                // A locked stage opens the purchase popup only while full content is unavailable;
                // otherwise the click does nothing.
                if (m_StageA.m_Unlocked == true)
                {
                    StartStage(p);
                }
                else if (AppInfoService.IsFullContentAvailable() == false)
                {
                    Runner.Instance.m_PurchasePopup.FadeIn();
                }
                break;
            case "stage02":
                if (m_StageB.m_Unlocked == true)
                {
                    StartStage(p);
                }
                else if (AppInfoService.IsFullContentAvailable() == false)
                {
                    Runner.Instance.m_PurchasePopup.FadeIn();
                }
                break;
            case "stage03":
                if (m_StageC.m_Unlocked == true)
                {
                    StartStage(p);
                }
                else if (AppInfoService.IsFullContentAvailable() == false)
                {
                    Runner.Instance.m_PurchasePopup.FadeIn();
                }
                break;
            // Reverses ManageStageButtons: the stage buttons leave with the clip for the side they
            // entered from, and the collision plane is hidden so Escape goes back to game modes.
            case "worldmap":
                SoundManager.Instance.SwitchToMenuMusic();
                /// play orientation depending stage buttons animations
                if (m_StageButtonOrientation == AnimOrientation.Lower)
				{
					m_StageAButtonAnim.Play("LowerOut");
					m_StageBButtonAnim.Play("LowerOut");
					m_StageCButtonAnim.Play("LowerOut");
				}
				else if (m_StageButtonOrientation == AnimOrientation.Upper)
				{
					m_StageAButtonAnim.Play("UpperOut");
					m_StageBButtonAnim.Play("UpperOut");
					m_StageCButtonAnim.Play("UpperOut");
				}
                m_BackToWorldMapCollisionPlane.gameObject.SetActiveRecursively(false);
                m_BackToGameModeSelectionButtonAnimation.Play("In");
                // The stage buttons keep their state until OnGUI resets them after the out
                // animation.
                m_UnlockStageButtonsOnAnimationEnd = true;
				/// play city name
				PlayCityNameAnimation(m_SelectedCityIndex, "Out");
				/// change city button state
				ShowCityButtonUnPressedState(m_SelectedCityIndex);
				m_SelectedCityIndex = -1;
                if(AppInfoService.HasPurchasedFullVersion == false)
                    m_purchaseBanner.animation.Play("In");
				break;
            case "purchasebanner":
                Runner.Instance.m_PurchasePopup.FadeIn();
                break;
            default:
                Debug.LogWarning("playerinput with param not found: " + param);
                break;
        }
	}

    /// <summary>
    /// Stores the stage name ("stage01" to "stage03"), unpresses the open city's button and closes
    /// the iris; the argument tells CloseIrisForMenu whether the "first_start" preference key
    /// exists.
    /// </summary>
    private void StartStage(string input)
    {
        SingletonPlayer.Instance.m_SelectedStage = input;
        ShowCityButtonUnPressedState(StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity));
        Runner.Instance.CloseIrisForMenu(PlayerPrefs.HasKey("first_start")); 
    }

	/// <summary>
	/// Handles city-button clicks. A CityButtonMessage supplies the lowercased city and the entry
	/// side, while a plain string is used as given, with Lower as its side. Only the eight listed
	/// city names show the stage buttons; anything else logs a warning and returns before any
	/// animation.
	/// </summary>
	public void PlayerInput(object msg)
	{
		/// dont do anything if already in animation
		if(m_IsAnimating)
		{
			return;
		}
		/// init stage button orientation with a default value
		m_StageButtonOrientation = AnimOrientation.Lower;
		string input;
		if (msg is CityButtonMessage)
		{
			input = ((CityButtonMessage)msg).m_CallbackParameter.ToLower();
			m_StageButtonOrientation = ((CityButtonMessage)msg).m_AnimOrientation;
		}
		else
		{
			input = (string)msg;
		}
		switch(input)
		{
			/// citybuttons will be clicked
			case "paris":
			case "moscow":
			case "sydney":
			case "tokyo":
            case "rio_de_janeiro":
            case "san_francisco":
            case "new_york":
            case "london":
				/// init last selected city
				m_SelectedCityIndex = StageConfig.Instance.GetStageIndex(input.ToLower());
                // Both the music and the pressed-button look are chosen by the city's stage index.
                SoundManager.Instance.SwitchToCityMusic(m_SelectedCityIndex);
				/// change city button state
				ShowCityButtonPressedState(m_SelectedCityIndex);
                if (AppInfoService.HasPurchasedFullVersion == false)
                    m_purchaseBanner.animation.Play("Out");
				break;
			default:
				Debug.LogWarning("playerinput with object msg is not found! input: " + input);
				return;
		}
		/// play animation
		PlayCityNameAnimation(m_SelectedCityIndex, "In");
		// Runs only after a recognized city set m_SelectedCityIndex; the default case returns
		// before this point.
		ManageStageButtons(input);
	}

    /// <summary>
    /// An out-of-range index logs a warning instead of being used; otherwise the button is
    /// activated before its UV switch.
    /// </summary>
    private void ShowCityButtonPressedState(int buttonIndex)
    {
        if (buttonIndex >= 0 &&
            buttonIndex < m_CityButtons.Length)
        {
            m_CityButtons[buttonIndex].SetActiveRecursively(true);
            CityButtonScript script = (CityButtonScript)m_CityButtons[buttonIndex].GetComponentInChildren(typeof(CityButtonScript));
            if (script != null)
            {
                script.ChangeUVCoordsToPressed();
            }
            else
            {
                Debug.LogWarning("didnt found citybuttonscript for button: " + buttonIndex);
            }
        }
        else
        {
            Debug.LogWarning("didnt found citybuttonscript for button: " + buttonIndex);
        }
    }

    /// <summary>
    /// Unlike the pressed variant, an out-of-range index such as -1 is ignored without a warning.
    /// </summary>
    private void ShowCityButtonUnPressedState(int buttonIndex)
    {
        if (buttonIndex >= 0 &&
            buttonIndex < m_CityButtons.Length)
        {
            CityButtonScript script = (CityButtonScript)m_CityButtons[buttonIndex].GetComponentInChildren(typeof(CityButtonScript));
            if (script != null)
            {
                script.ChangeUVCoordsToUnPressed();
            }
        }
    }

    /// <summary>
    /// Plays the clip on the city's "TextAnchor/ButtonText" child only if that object has an
    /// Animation with that clip.
    /// </summary>
    private void PlayCityNameAnimation(int buttonIndex, string animationName)
    {
        if (m_CityButtons[buttonIndex] != null)
        {
            Transform tmp = m_CityButtons[buttonIndex].transform.Find("TextAnchor/ButtonText");
            if (tmp != null)
            {
                Animation animation = (Animation)tmp.GetComponent(typeof(Animation));
                if (animation != null &&
                    animation[animationName] != null)
                {
                    animation.Play(animationName);
                }
            }
            else
            {
                Debug.LogError("citybutton index: " + buttonIndex + " has no ButtonText object!");
            }
        }
    }

    /// <summary>
    /// Order matters. Default unlocks come first, then the city is stored because FillStageInfo and
    /// the slogan read it from SingletonPlayer, then highscores are filled. The highscore locks
    /// come last so they win over UnlockStageButtons. Example with full content: a city with a
    /// stage01 highscore but none for stage02 ends with A and B open and C locked.
    /// </summary>
    private void ManageStageButtons(string input)
    {
        UnlockStageButtons(input);
        SingletonPlayer.Instance.m_SelectedCity = input;

        DeactivateCheckerCrossIfNecessary(input);

        FillStageInfo();

        // The slogan key is "slogan_" plus the city name, e.g. "slogan_tokyo".
        m_CitySlogan.text = CH_LocaHelper.Tr("slogan_" + SingletonPlayer.Instance.m_SelectedCity, "city slogan");

        ulong tmp;
        /// play lower animation
		if (m_StageButtonOrientation == AnimOrientation.Lower)
		{
            m_CitySlogan.transform.position = m_SloganAnchorFromLower.position;

            m_StageAButtonAnim.Play("LowerIn");
			m_StageBButtonAnim.Play("LowerIn");
			m_StageCButtonAnim.Play("LowerIn");
            if (SingletonPlayer.Instance.GetStatistic(AppInfoService.m_HDVersionPrefix + input + "_stage01_highscore", out tmp) == false)
            {
                LockStageButton(ref m_StageB);
            }
            if (SingletonPlayer.Instance.GetStatistic(AppInfoService.m_HDVersionPrefix + input + "_stage02_highscore", out tmp) == false)
            {
                LockStageButton(ref m_StageC);
            }
            // The plane's local y is 3 for buttons entering from below and -3 for buttons entering
            // from above.
            Vector3 tmpPos = m_BackToWorldMapCollisionPlane.transform.localPosition;
            tmpPos.y = 3;
            m_BackToWorldMapCollisionPlane.transform.localPosition = tmpPos;
        }
        // play upper animation
		else
		{
            m_CitySlogan.transform.position = m_SloganAnchorFromUpper.position;

            m_StageAButtonAnim.Play("UpperIn");
			m_StageBButtonAnim.Play("UpperIn");
			m_StageCButtonAnim.Play("UpperIn");
            if (SingletonPlayer.Instance.GetStatistic(AppInfoService.m_HDVersionPrefix + input + "_stage01_highscore", out tmp) == false)
            {
                LockStageButton(ref m_StageB);
            }
            if (SingletonPlayer.Instance.GetStatistic(AppInfoService.m_HDVersionPrefix + input + "_stage02_highscore", out tmp) == false)
            {
                LockStageButton(ref m_StageC);
            }
            Vector3 tmpPos = m_BackToWorldMapCollisionPlane.transform.localPosition;
            tmpPos.y = -3;
            m_BackToWorldMapCollisionPlane.transform.localPosition = tmpPos;
        }
        // Activated after positioning, so Escape now maps to "worldmap".
        m_BackToWorldMapCollisionPlane.gameObject.SetActiveRecursively(true);
        m_BackToGameModeSelectionButtonAnimation.Play("Out");
    }

    /// <summary>
    /// For cities with stage index 1 or more, opens stage A with challenge icon 0 and, without full
    /// content, hides the checker crosses of B and C.
    /// </summary>
    private void DeactivateCheckerCrossIfNecessary(string input)
    {
        if (StageConfig.Instance.GetStageIndex(input) >= 1)
        {
            UnlockStageButton(ref m_StageA);
            StageMenu.ActivateCorrectChallengeIcon(ref m_StageA.m_ChallengeIcon, 0);
            if (AppInfoService.IsFullContentAvailable() == false)
            {
                m_StageB.m_CheckerCross.gameObject.SetActiveRecursively(false);
                m_StageC.m_CheckerCross.gameObject.SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// Stage index 0 or any negative index gets the normal labels and all three stages open. Index
    /// 1 or more opens A. B and C stay open only with full content; otherwise all three labels show
    /// the unlock-full-game text, B and C are locked and their crosses hidden.
    /// </summary>
    private void UnlockStageButtons(string selectedCity)
    {
        if (StageConfig.Instance.GetStageIndex(selectedCity) >= 1)
        {
            UnlockStageButton(ref m_StageA);

            if (AppInfoService.IsFullContentAvailable() == true)
            {
                UnlockStageButton(ref m_StageB);
                UnlockStageButton(ref m_StageC);
            }
            else
            {
                m_StageAText.text = CH_LocaHelper.Tr("btn_unlockfullgame", "*unlock*");
                m_StageBText.text = CH_LocaHelper.Tr("btn_unlockfullgame", "*unlock*");
                m_StageCText.text = CH_LocaHelper.Tr("btn_unlockfullgame", "*unlock*");
                LockStageButton(ref m_StageB);
                LockStageButton(ref m_StageC);
                m_StageB.m_CheckerCross.gameObject.SetActiveRecursively(false);
                m_StageC.m_CheckerCross.gameObject.SetActiveRecursively(false);
            }
        }
        else
        {
            m_StageAText.text = CH_LocaHelper.Tr("btn_stage01", "stage a");
            m_StageBText.text = CH_LocaHelper.Tr("btn_stage02", "stage b");
            m_StageCText.text = CH_LocaHelper.Tr("btn_stage03", "stage c");
            UnlockStageButton(ref m_StageA);
            UnlockStageButton(ref m_StageB);
            UnlockStageButton(ref m_StageC);
        }
    }

    /// <summary>
    /// Shows only the lock icon and hides every score, challenge and checker part; ref keeps
    /// m_Unlocked on the caller's field.
    /// </summary>
    private void LockStageButton(ref StageInfo info)
    {
        info.m_UniveralChallengeIcon.gameObject.SetActiveRecursively(false);
        info.m_ChallengeIcon.gameObject.SetActiveRecursively(false);
        info.m_ChallengeText.gameObject.SetActiveRecursively(false);
        info.m_CheckerIcon.gameObject.SetActiveRecursively(false);
        info.m_CheckerCross.gameObject.SetActiveRecursively(false);
        info.m_HighscoreText.gameObject.SetActiveRecursively(false);
        info.m_ScoreIcon.gameObject.SetActiveRecursively(false);
        info.m_LockedStatusIcon.gameObject.SetActiveRecursively(true);

        info.m_Unlocked = false;
    }

    /// <summary>
    /// Shows the challenge and score parts and hides the lock, checker and cross; FillStageInfo
    /// then shows either the checker or the cross.
    /// </summary>
    private void UnlockStageButton(ref StageInfo info)
    {
        info.m_UniveralChallengeIcon.gameObject.SetActiveRecursively(true);
        info.m_ChallengeIcon.gameObject.SetActiveRecursively(true);
        info.m_ChallengeText.gameObject.SetActiveRecursively(true);
        info.m_CheckerIcon.gameObject.SetActiveRecursively(false);
        info.m_CheckerCross.gameObject.SetActiveRecursively(false);
        info.m_HighscoreText.gameObject.SetActiveRecursively(true);
        info.m_ScoreIcon.gameObject.SetActiveRecursively(true);
        info.m_LockedStatusIcon.gameObject.SetActiveRecursively(false);

        info.m_Unlocked = true;
    }

    /// <summary>
    /// check the statistics, if found, do some changes
    /// </summary>
    private void FillStageInfo()
    {
        // Reads the city from SingletonPlayer, so callers must store it there first.
        CheckAndFillStageInfo(m_StageA, SingletonPlayer.Instance.m_SelectedCity, "stage01");
        CheckAndFillStageInfo(m_StageB, SingletonPlayer.Instance.m_SelectedCity, "stage02");
        CheckAndFillStageInfo(m_StageC, SingletonPlayer.Instance.m_SelectedCity, "stage03");
    }

    /// <summary>
    /// info is a copy, but its Transform and TextMesh members refer to scene objects, so text and
    /// activation changes reach the buttons; m_Unlocked is its value at call time.
    /// </summary>
    private void CheckAndFillStageInfo(StageInfo info, string levelname, string stage)
    {
        ulong tmp;
        // Example key: the HD prefix followed by "london_stage03_highscore"; a missing statistic
        // shows the localized no-highscore text.
        if (SingletonPlayer.Instance.GetStatistic(AppInfoService.m_HDVersionPrefix + levelname + "_" + stage + "_highscore", out tmp))
        {
            info.m_HighscoreText.text = tmp.ToString();
        }
        else
        {
            info.m_HighscoreText.text = CH_LocaHelper.Tr("no_highscore", "@@@");
        }

        // Only the statistic's existence matters, not its value: the checker shows when it exists
        // and the cross otherwise, each playing "In" if it has that clip.
        bool stageHasChallenges = SingletonPlayer.Instance.GetStatistic("challenge_" + levelname + "_" + stage, out tmp);
        if (stageHasChallenges)
        {
            info.m_CheckerIcon.gameObject.SetActiveRecursively(true);
            Animation ani = (Animation)info.m_CheckerIcon.GetComponent(typeof(Animation));
            if (ani != null && ani["In"] != null)
            {
                ani.Play("In");
            }
        }
        else
        {
            info.m_CheckerCross.gameObject.SetActiveRecursively(true);
            Animation ani = (Animation)info.m_CheckerCross.GetComponent(typeof(Animation));
            if (ani != null && ani["In"] != null)
            {
                ani.Play("In");
            }
        }

        // Maps the stage name to 0, 1 or 2; any other name leaves -1. Example: "stage02" gives 1.
        int index = -1;
        if (stage.Equals("stage01"))
        {
            index = 0;
        }
        else if (stage.Equals("stage02"))
        {
            index = 1;
        }
        else if (stage.Equals("stage03"))
        {
            index = 2;
        }

        if (info.m_Unlocked)
        {
            StageMenu.ActivateCorrectChallengeIcon(ref info.m_ChallengeIcon, index);
            // The count is looked up by the city's stage index and this stage's index.
            info.m_ChallengeText.text = StageConfig.Instance.GetChallengeCount(StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity), index).ToString(); 
        }
    }

	/// <summary>
	/// Plays the entry animations and applies any city unlock earned in the last game before the
	/// paths are drawn, so the new city is included. It then flags the newest button to appear
	/// after its path animation. The banner slides in without the full version and is hidden
	/// otherwise.
	/// </summary>
	internal override void FadeIn(string parameter)
	{
		if(m_RootAnimation != null && m_RootAnimation["In"] != null)
		{
			m_RootAnimation.Play("In");
		}
		SetActive(true);
        if (m_BackToGameModeSelectionButtonAnimation != null &&
            m_BackToGameModeSelectionButtonAnimation["In"] != null)
        {
            m_BackToGameModeSelectionButtonAnimation.Play("In");
        }
        else
        {
            Debug.LogWarning("animation for backtomainmenubuttonanimation is not set!");
        }
        /// check if a new city could be unlocked
        if (SingletonPlayer.Instance.m_CityIndexWhichUnlocksNewCity >= 0)
		{
			UnlockCity(SingletonPlayer.Instance.m_CityIndexWhichUnlocksNewCity);
			// Reset to -1 so the unlock is applied once.
			SingletonPlayer.Instance.m_CityIndexWhichUnlocksNewCity = -1;
		}
		ShowUnlockWorldPath();
        m_ShowLastUnlockedCityButtonOnWorldPathAnimationEnd = true;
        if (AppInfoService.HasPurchasedFullVersion == false)
            m_purchaseBanner.animation.Play("In");
        else
            m_purchaseBanner.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Example: a last unlocked index of 3 plays "Placement" on paths 0 to 2 and activates city
	/// buttons 0 to 2; path 3 plays "In", and its button waits for
	/// CheckIfLastUnlockedCityButtonCouldBeShown.
	/// </summary>
	private void ShowUnlockWorldPath()
	{
		int lastUnlockedCityIndex = GetLastUnlockedCity();
		/// display appeared cities
		for (int i = 0; i < lastUnlockedCityIndex; i++)
		{
			if (m_WorldPathAnimationFromCity[i]["Placement"] == null)
			{
				Debug.LogError("anim not found!");
			}
			if (m_WorldPathAnimationFromCity[i].Play("Placement") == false)
			{
				Debug.LogError("anim not played!");
			}
			m_CityButtons[i].SetActiveRecursively(true);
			Transform buttonSlot = m_CityButtons[i].transform.Find("ButtonRotationAnchor/Slot");
			if (buttonSlot != null)
			{
				Animation animation = (Animation)buttonSlot.GetComponent(typeof(Animation));
				if (animation["Placement"] != null)
				{
					animation.Play("Placement");
				}
			}
			else
			{
				Debug.LogError("no citybutton script");
			}
		}
		/// display unlocked city
		if (lastUnlockedCityIndex < m_WorldPathAnimationFromCity.Length)
		{
			// Plays only when the index lies within the path array.
			m_WorldPathAnimationFromCity[lastUnlockedCityIndex].Play("In");
		}
	}

	/// <summary>
	/// Scans every city index and keeps the stage index of the last one, in loop order, whose
	/// "unlocked_" statistic exists; returns -1 when none does. Cities with an empty name are
	/// skipped.
	/// </summary>
	private int GetLastUnlockedCity()
	{
		int lastUnlockedCityIndex = -1;
		for(int i=0; i<m_CityButtons.Length; i++)
		{
			string cityInput = StageConfig.Instance.GetCityString(i);
            ulong tmp;
			if (cityInput.Equals(string.Empty) == false &&
                SingletonPlayer.Instance.GetStatistic("unlocked_" + cityInput, out tmp) == true)
			{
				lastUnlockedCityIndex = StageConfig.Instance.GetStageIndex(cityInput);
			}
        }
		return lastUnlockedCityIndex;
	}

	/// <summary>
	/// Exits the menu and hides every city button; clearing m_ActivateButtons lets
	/// SetStageButtonsActiveIfNecessary place them again after the next activation.
	/// </summary>
	internal override void FadeOut(string parameter)
	{
		if(m_RootAnimation != null && m_RootAnimation["Out"] != null)
		{
			m_RootAnimation.Play("Out");
		}
		SetActive(false);
		DeactivateButtons();
        if (m_BackToGameModeSelectionButtonAnimation != null &&
            m_BackToGameModeSelectionButtonAnimation["Out"] != null)
        {
            m_BackToGameModeSelectionButtonAnimation.Play("Out");
        }
        else
        {
            Debug.LogWarning("animation for backtomainmenubuttonanimation is not set!");
        }
        m_ActivateButtons = false;
        if(AppInfoService.HasPurchasedFullVersion == false)
            m_purchaseBanner.animation.Play("Out");
    }

	/// <summary>
	/// Opens the city named in m_NextLevelCity once the root and world-path animations are idle;
	/// empty and "endless" are skipped.
	/// </summary>
	private void OpenNextLevelCityIfNecessary()
	{
        if (m_RootAnimation != null)
        {
            if (SingletonPlayer.Instance.m_NextLevelCity != null &&
    		    m_RootAnimation.isPlaying == false &&
    		    SingletonPlayer.Instance.m_NextLevelCity.Equals(string.Empty) == false &&
                SingletonPlayer.Instance.m_NextLevelCity.Equals("endless") == false)
    		{
                if (m_WorldPathAnimating)
                {
                    return;
                }
    			int nextCityIndex = StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_NextLevelCity);
    			// After the third stage the following city is unlocked and opened. Example: a city
    			// at index 2 calls UnlockCity(2), which records the unlock for index 3, and then
    			// index 3 is opened.
    			if (SingletonPlayer.Instance.m_SelectedStage.Equals("stage03"))
    			{
    				UnlockCity(nextCityIndex++);
    				SingletonPlayer.Instance.m_NextLevelCity = string.Empty;
    				ShowCityStageWithIndex(nextCityIndex);
    				return;
    			}
    			if (nextCityIndex >= 0 &&
    				nextCityIndex < m_CityButtons.Length &&
    				m_CityButtons[nextCityIndex] != null)
    			{
    				ShowCityStageWithIndex(nextCityIndex);
    			}
    		}
        }
	}

	/// <summary>
	/// Opens a city by calling its CityButtonScript.OnMouseUp, as a click would, only while the
	/// menu is in StageSelect; m_NextLevelCity is cleared whenever the script is found, even if no
	/// click was sent.
	/// </summary>
	private void ShowCityStageWithIndex(int buttonIndex)
	{
		if (buttonIndex >= 0 &&
			buttonIndex < m_CityButtons.Length &&
			m_CityButtons[buttonIndex] != null)
		{
			Transform obj = m_CityButtons[buttonIndex].transform.Find("ButtonRotationAnchor/Slot");
			CityButtonScript script = (CityButtonScript)obj.GetComponent(typeof(CityButtonScript));
			if (script != null)
			{
                if (m_MainMenu != null && m_MainMenu.m_CurrentMenuState == MenuState.StageSelect)
                {
                    script.OnMouseUp();
                }
				SingletonPlayer.Instance.m_NextLevelCity = string.Empty;
			}
		}
	}

    /// <summary>
    /// Runs once per activation, after the root animation stops: each button below the newest
    /// unlocked index is activated and plays "Placement". m_ActivateButtons then blocks repeats
    /// until FadeOut clears it.
    /// </summary>
    private void SetStageButtonsActiveIfNecessary()
    {
        if (m_Active == true && 
            m_RootAnimation.isPlaying == false &&
            m_ActivateButtons == false)
        {
            for (int i = 0; i < m_CityButtons.Length; i++)
            {
                if (m_CityButtons[i] != null)
                {
                    int lastUnlockedCityIndex = GetLastUnlockedCity();
                    if (i < lastUnlockedCityIndex)
                    {
                        m_CityButtons[i].SetActiveRecursively(true);
                        Transform buttonSlot = m_CityButtons[i].transform.Find("ButtonRotationAnchor/Slot");
                        if (buttonSlot != null)
                        {
                            Animation animation = (Animation)buttonSlot.GetComponent(typeof(Animation));
                            if (animation["Placement"] != null)
                            {
                                animation.Play("Placement");
                            }
                        }
                    }
                }
            }
            m_ActivateButtons = true;
        }
    }

    /// <summary>
    /// False at start and after FadeOut; true once SetStageButtonsActiveIfNecessary has placed the
    /// buttons.
    /// </summary>
    private bool m_ActivateButtons = false;

    /// <summary>
    /// Unlocks the city after the given index. Example: 2 tracks "unlocked_" plus the city string
    /// of index 3, then saves. An index past the last button, or a null button, does nothing.
    /// </summary>
    private void UnlockCity(int cityIndexWhichUnlocksNewCity)
    {
        int cityIndex = cityIndexWhichUnlocksNewCity + 1;
        if (cityIndex >= 0 &&
            cityIndex < m_CityButtons.Length &&
            m_CityButtons[cityIndex] != null)
        {
            SingletonPlayer.Instance.Track("unlocked_" + StageConfig.Instance.GetCityString(cityIndex), 1, true);

            SingletonPlayer.Instance.SaveStatistics();
        }
    }

	/// <summary>
	/// Deactivates every non-null city button; FadeOut calls it.
	/// </summary>
	public void DeactivateButtons()
	{
		for(int i=0; i<m_CityButtons.Length; i++)
        {
			if (m_CityButtons[i] != null)
			{
				m_CityButtons[i].SetActiveRecursively(false);
			}
        }
	}
}
