/*
 * Runner is a Unity component that boots the game and then stays alive across scene loads. Start
 * seeds PlayerPrefs, starts the ad, analytics and social plugins, fits the main camera, and loads
 * the loading scene. After that, the iris methods play loading animations and set a static flag,
 * which Update polls each frame to load the StartUp scene once no loading animation is playing. On
 * the first run, Update shows a sequence of help screens instead, and the StartUp load is deferred
 * until NextIntroHelpScreen reaches its end. The same object also fades a shared taint colour
 * across material sets, unlocks achievements recorded in PlayerPrefs keys, and fills the
 * endless-mode cross-over screen; two small components at the end adjust scale and expose scene
 * transforms.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
    
/// <summary>
/// Main Class. Garbage collected by being singleton. Handles startup and resolutionsettings.
/// Spawns loading animation. Holds global data. Run is implemented as supersigleton. 
/// Handles the transition between menu and ingame.
/// </summary>
public class Runner : MonoBehaviour
{
	enum FittingResolution
	{
		Unknown,
		Res_4_3,
		Res_16_10
	}
		
	/// <summary>
	/// Loading iris animation with "In" and "Out" clips; m_IsLoading treats it as the main sign
	/// that a transition is running.
	/// </summary>
	public Animation m_LoadingAnimation;
    public Camera m_MainCamera;
    public TextMesh m_LoadingText;
    /// <summary>
    /// Represents IngameCam to access its animations in case the loading animation 
    /// is currently playing.
    /// </summary>
    GameObject m_IngameCam = null;
	
	/// <summary>
	/// Set in Start, so Instance returns null before this object's Start has run.
	/// </summary>
	private static Runner instance = null;
	internal static Runner Instance
	{
		get {	return (instance != null) ? instance :  null; }
	}
	
	/// <summary>
	/// Negative by default, so the delay branch in Update is skipped until NextIntroHelpScreen arms
	/// it with 1 second.
	/// </summary>
	private float loadTimer = -1.0f;
    #region Startup
    void Start()
    {
        // Plugin setup and the endless-progress wipe run before the singleton is published, so
        // every launch starts with no saved endless run.
        InitScreenResolutionForStandAlone();
		
        /* handle plugin init */
        InitPlugins();
        DeleteEndlessProgress();
        // Seeds both stage strings only when missing; the defaults contain no '1' characters, so
        // the perfect-stage counts in UnlockAchievements start at zero.
        if(!PlayerPrefs.HasKey("perfect_stages"))
        {
            PlayerPrefs.SetString("perfect_stages","000000000000000000000000");
        }
        if(!PlayerPrefs.HasKey("roar_free_stages"))
        {
            PlayerPrefs.SetString("roar_free_stages", "000000000000000000000000");
        }

		// Snaps the screen to whichever landscape side the device reports; Update repeats the same
		// check every frame.
		if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft 
			&& 
			Screen.orientation != ScreenOrientation.LandscapeLeft)
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		else if(Input.deviceOrientation == DeviceOrientation.LandscapeRight
				&&
				Screen.orientation != ScreenOrientation.LandscapeRight)
		{
			Screen.orientation = ScreenOrientation.LandscapeRight;
		}
		
		instance = this;
        m_SplashScreen.active = true;
		
        // Keeps this object and its cameras, animations and help screens alive when LoadLevel
        // below replaces the scene.
        DontDestroyOnLoad(this.gameObject);
        AdjustCamToDevice(m_MainCamera);
        SingletonPlayer.Instance.LoadStatistics();
        SingletonPlayer.Instance.Track("unlocked_paris", 1, true);
        // Captures the first help screen's position before any animation moves it;
        // SetHelpScreensBackToPosition later puts every help screen back here.
        helpScreenStartPosition = _helpScreens[0].transform.position;
        
		// Loads the loading scene last, after all global state above is ready.
		Application.LoadLevel("LoadingScreen");
	}
	
    void InitScreenResolutionForStandAlone()
    {
    }

    private FittingResolution GetCurrentResolution()
    {
        // Checks 16:10 first, then 4:3, and reports Unknown when the screen matches neither under
        // the four-decimal rounding below.
        if (FitsResolutionIntoAspectRatio(Screen.currentResolution.width, Screen.currentResolution.height, 1.6f))
        {
            return FittingResolution.Res_16_10;
        }
        else if (FitsResolutionIntoAspectRatio(Screen.currentResolution.width, Screen.currentResolution.height, 1.333333f))
        {
            return FittingResolution.Res_4_3; ;
        }

        Debug.Log("no fitting resolution for: " + Screen.currentResolution);
        return FittingResolution.Unknown;
    }

    internal static bool FitsResolutionIntoAspectRatio(int screenWidth, int screenHeight, float wantedAspectRation)
    {
        // Compares aspect ratios rounded to four decimals, e.g. 1024x768 gives 1.3333, which
        // matches 1.333333 rounded to 1.3333, and 1280x800 gives exactly 1.6.
        float aspect = (float)screenWidth / (float)screenHeight;
        return (Math.Round(aspect, 4) == Math.Round(wantedAspectRation, 4));
    }

    private void InitPlugins()
    {
        // Each plugin is reached through DIContainer, so the same calls work with whatever wrapper
        // the container supplies.
        TapJoyConfigImpl tapJoyConfig = new TapJoyConfigImpl();
        DIContainer.GetTapjoyWrapper().Init(tapJoyConfig.AppId, tapJoyConfig.AppSecret);

        SocialPluginMgr.SelectSocialPlugin(AvailableSocialPlugins.Facebook);
        SocialPluginMgr.SelectSocialPlugin(AvailableSocialPlugins.Twitter);
        Debug.Log("Social plugins selected.");

        PurchaseSystemMgr.Init();
        Debug.Log("PurchaseSystemMgr Initialized");

        // Starts the analytics session that OnApplicationQuit ends.
        DIContainer.GetAnalyticsSystemWrapper().StartSession(FlurryConfig.GetFlurryApiKey(Version.BundleIdentifier));
        StartFlurryAppCircle();
        Debug.Log("Flurry initialized");

        // Subscribes the rating prompt's counter to the stage menu's significant-event
        // notification.
        StageMenu.SignificantEvent += AppiraterWrapperBase.IncrementSignificantEventShowRateLater;

        StartChartBoost();
        Debug.Log("ChartBoost initialized");
    }

    private void StartChartBoost()
    {
        DIContainer.GetChartBoostWrapper().StartChartBoost(new ChartBoostConfigImpl());
        // An interstitial is requested right after the start call, so one may appear during
        // launch.
        DIContainer.GetChartBoostWrapper().ShowInterstitial();
    }

	private void StartFlurryAppCircle()
	{
		IFlurryAppCircleConfig flurryAppCircleConfig = new FlurryAppCircleConfigAndroidImpl();
	    DIContainer.GetFlurryAppCircleWrapper().Init(flurryAppCircleConfig);
	}
	#endregion
	
    /// <summary>
    /// Play the loading animation, reset loading text, 
    /// call for closing the iris in and for loading startup scene.
    /// </summary>
    void Update()
    {
        // Loading screen -> StartUp
        if(m_bLoadStartUpScene && !m_IsLoading)
        {
            // less jerking between loading screen and menu on slow devices
            if (loadTimer > 0.0f)
            {
                // Counts down the delay armed by NextIntroHelpScreen; at 60 frames per second a
                // value of 1 lasts about 60 frames before StartUp loads and the flag clears.
                loadTimer -= Time.deltaTime;
                // The timer ends slightly below zero, so later transitions skip this branch unless
                // the timer is armed again.
                if (loadTimer < 0.0f)
                {
                    Application.LoadLevel("StartUp");
                    m_bLoadStartUpScene = false;
                }
                return;
            }
            // The first_start key exists after the first launch, so later launches go straight to
            // StartUp after showing the next help screen in rotation.
            if (PlayerPrefs.HasKey("first_start"))
            {
                m_bLoadStartUpScene = false;
                // Drops the cached iris object so m_IsLoading looks it up again in the next scene.
                m_IngameCam = null;
                FadeHelpScreenIn();
                Application.LoadLevel("StartUp");
                return;
            }
            else
            {
                // First launch: marks the key so this branch runs once, then shows help screen 0
                // with a continue button and sets the counter to 1 so that NextIntroHelpScreen
                // carries on from screen 1.
                PlayerPrefs.SetInt("first_start", 1);
                m_LoadingText.active = false;
                m_bLoadStartUpScene = false;
                StageSelectMenu stageSelect = (StageSelectMenu)GameObject.Find("StageSelect").GetComponent(typeof(StageSelectMenu));
                stageSelect.ShowHelpContinueButton();
                ShowNextHelpScreen(screenCounter, true);
                screenCounter++;
            }
        }

		if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft 
			&& 
			Screen.orientation != ScreenOrientation.LandscapeLeft)
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		else if(Input.deviceOrientation == DeviceOrientation.LandscapeRight
				&&
				Screen.orientation != ScreenOrientation.LandscapeRight)
		{
			Screen.orientation = ScreenOrientation.LandscapeRight;
		}
        
        if (m_bFadeColor)
        {
            FadeColors();
        }

        // The Escape key advances the intro help only while a first-run sequence is active
        // (counter from 1 up to the number of help screens).
        if (screenCounter > 0 && screenCounter <= Instance._helpScreens.Count)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                NextIntroHelpScreen();
        }
    }

    #region LoadLevelFunctionality

    /// <summary>
    /// Ingame  -> StartUp
    /// </summary>
    internal void CloseIrisForIngameAndRestartGame()
    {
        // Hides the menu camera before the in-game iris closes; Update then loads StartUp once the
        // iris animation stops.
        m_MainCamera.gameObject.SetActiveRecursively(false);   // Announce to have a reference to MainCam
        m_bLoadStartUpScene = true;
        GameObject obj = GameObject.FindGameObjectWithTag("IngameIrisBlend");
        // If no object carries the IngameIrisBlend tag, the flag stays set anyway and StartUp
        // loads on the next frame in which nothing reports as loading.
        if (obj != null)
        {           
            Animation ani = (Animation)obj.GetComponent(typeof(Animation));
            m_LoadingText.gameObject.SetActiveRecursively(false);  // disable, gets activated by loading animation
            if (ani != null && ani["In"] != null)
            {
                ani.Play("In");
            }
            
            m_LoadingAnimation.gameObject.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// Position in the first-run help sequence; zero means no sequence is running.
    /// </summary>
    int screenCounter = 0;

    internal void NextIntroHelpScreen()
    {
        // Shows screens 1 to 5 on successive calls; ShowNextHelpScreen ignores indices beyond the
        // list, so a shorter list still takes the same number of calls.
        if (screenCounter < 6) // KeyCode.Escape in Update()
        {
            ShowNextHelpScreen(screenCounter, true);
            screenCounter++;
        }
        else
        {
            m_LoadingText.gameObject.SetActiveRecursively(true);
            // The call after screen 5 ends the sequence: it resets the counter, removes the
            // continue button and arms a one-second delay before Update loads StartUp.
            screenCounter = 0;
            StageSelectMenu stageSelect = (StageSelectMenu)GameObject.Find("StageSelect").GetComponent(typeof(StageSelectMenu));
            stageSelect.RemoveHelpContinueButton();
            loadTimer = 1;
            m_bLoadStartUpScene = true;            
            
        }
    }

    /// <summary>
    /// X -> StartUp
    /// </summary>
    internal void CloseIrisForMenu(bool showLoading = true)
    {
        // Update loads StartUp only after this "In" animation finishes, because m_IsLoading
        // reports true while it plays.
        m_bLoadStartUpScene = true;
        if (showLoading)
        {
            m_LoadingText.gameObject.SetActiveRecursively(true);
        }
        // The "loading" key is looked up with "loading..." passed as the second argument.
        m_LoadingText.text = CH_LocaHelper.Tr("loading", "loading...");
        m_LoadingAnimation.gameObject.SetActiveRecursively(true);
        if (m_LoadingAnimation["In"] != null)
        {
            m_LoadingAnimation.Play("In");
        }
    }

    /// <summary>
    /// Loading -> Ingame
    /// </summary>
    internal void OpenIrisForMenu()
    {
        // Resets the taint to white, which also cancels any running colour fade, before the iris
        // opens.
        SetTaintColor(Color.white);
        m_LoadingText.gameObject.SetActiveRecursively(false);
        m_LoadingAnimation.gameObject.SetActiveRecursively(true);

        if (m_LoadingAnimation["Out"] != null)
        {
            m_LoadingAnimation.Play("Out");
        }
    }

    /// <summary>
    /// Retry or continue FlightStage -> open Iris Loading animation ingame style
    /// </summary>
    internal void CloseIrisForIngame()
    {
        // Same as CloseIrisForIngameAndRestartGame but without setting the StartUp flag, so the
        // current flow continues after the iris closes.
        m_MainCamera.gameObject.SetActiveRecursively(false);
        GameObject obj = GameObject.FindGameObjectWithTag("IngameIrisBlend");
        if (obj != null)
        {

            Animation ani = (Animation)obj.GetComponent(typeof(Animation));
            m_LoadingText.gameObject.SetActiveRecursively(false);  // disable, gets activated by loading animation
            if (ani != null && ani["In"] != null)
            {
                ani.Play("In");
            }

            m_LoadingAnimation.gameObject.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// Close Loading Iris for ingame
    /// </summary>
    internal void OpenIrisForIngame()
    {
        // Opens the in-game iris and hides all help screens; nothing happens when the tagged
        // object is missing.
        m_MainCamera.gameObject.SetActiveRecursively(false);
        GameObject obj = GameObject.FindGameObjectWithTag("IngameIrisBlend");
        if (obj != null)
        {

            Animation ani = (Animation)obj.GetComponent(typeof(Animation));
            m_LoadingText.gameObject.SetActiveRecursively(false);  // disable, gets activated by loading animation
            if (ani != null && ani["Out"] != null)
            {
                ani.Play("Out");
            }
            FadeHelpScreenOut();
            m_LoadingAnimation.gameObject.SetActiveRecursively(false);
        }
    }

    /* adjust cam to the device */
    internal void AdjustCamToDevice(Camera cam)
    {
        // 4:3 and 16:10 screens both get orthographic size 6 with a 4:3 aspect; every other screen
        // gets 16/3 with a 3:2 aspect.
        float orthographicSize = 5.3333335f;
		float aspect = 1.333333f;

        // The ratio checks are made against m_MainCamera, whichever camera is passed as cam.
        if (AppInfoService.IsCurrentAspectRatio(4f, 3f, m_MainCamera))
        {
            Debug.Log("Use 4/3 Layout");
            orthographicSize = 6.0f;
			aspect = 1.333333f;
        }

        else if (AppInfoService.IsCurrentAspectRatio(16f, 10f, m_MainCamera))
        {
            Debug.Log("Use 16/10 Layout");
            orthographicSize = 6.0f;
			aspect = 1.333333f;
        }
        else
        {
            Debug.Log("Use 3/2 Layout");
            orthographicSize = 16.0f / 3.0f;
			aspect = 3.0f / 2.0f;
        }

		cam.orthographicSize = orthographicSize;
		cam.aspect = aspect;
		cam.ResetAspect();
    }

    #endregion

    /* determines if the devices screenratio is x:y */
    public static bool HasAspectRatio(int x, int y)
    {
        // float.Epsilon is the smallest positive float, so this holds only when both divisions
        // give the same float, e.g. 1024x768 against 4:3.
        return ((float)Screen.width / (float)Screen.height) < (float)x / (float)y + float.Epsilon &&
         ((float)Screen.width / (float)Screen.height) > (float)x / (float)y - float.Epsilon;
    }

    
    #region TaintColorFadingThingi
    /// <summary>
    /// The colour taint writes these shared Material objects directly, so every object rendered
    /// with them changes colour together.
    /// </summary>
    public Material[] forgroundMaterial;
	public Material[] backgroundMaterial;
	public Material[] universalMaterial;

    internal MainMenu m_MainMenu;
    public Material GetBackgroundMaterial(Material mat)
    {
        // Any name containing "rops" is returned unchanged.
        if (mat.name.Contains("rops"))
        {
            return mat;
        }

        // forgroundMaterial and backgroundMaterial are parallel arrays: a match at index i returns
        // backgroundMaterial[i], which must exist.
        for (int i = 0; i < forgroundMaterial.Length; ++i)
        {
            if (forgroundMaterial[i].name == mat.name)
            {
                return backgroundMaterial[i];
            }
        }

        // An unmatched material is returned unchanged; only names without "Assets02_Fg_" are
        // logged as errors.
        if (!mat.name.Contains("Assets02_Fg_"))
            Debug.LogError("Material not found for name " + mat.name);
        return mat;
    }

    void FadeColors()
    {
        // When time reaches the fade length, the fade snaps to the target and a non-fading
        // SetTaintColor clears m_bFadeColor; a length of 0 snaps on the first frame.
        fadeColorTime += Time.deltaTime;
        if (fadeColorTime >= fadeColorWholeTime)
        {
            m_bFadeColor = false;
            actualColor = targetColor;
            SetTaintColor(actualColor);
        }
        else
        {
            // Each frame moves the colour by a fraction of the remaining distance equal to
            // elapsed/total; with a 1 s fade and 0.5 s frames, the first step lands halfway and
            // the second snaps to the target.
            actualColor = actualColor + (targetColor - actualColor) * (fadeColorTime/fadeColorWholeTime);
            SetTaintColor(actualColor, true);
        }
    }

    public void SetTaintColor(Color c, bool fade = false)
    {
        // A fade step passes fade=true to keep targetColor and the running fade; any direct call
        // cancels the fade and makes c the new target.
        actualColor = c;
        if (fade == false)
        {
            targetColor = c;
            m_bFadeColor = false;
        }
        
        // The background tint scales red, green and blue by fixed factors and keeps alpha, e.g.
        // white becomes about (0.553, 0.639, 0.686).
        Color backgroundTaint = c;
        backgroundTaint.r *= 0.5529412f;
        backgroundTaint.g *= 0.6392157f;
        backgroundTaint.b *= 0.6862745f;

        foreach (Material mat in forgroundMaterial)
        {
            mat.color = c;
        }

        foreach (Material mat in backgroundMaterial)
        {
            // Props_BackgroundLayer is the one background material that takes the untinted colour.
            if (mat.name == "Props_BackgroundLayer")
                mat.color = c;
            else
                mat.color = backgroundTaint;

        }

        foreach (Material mat in universalMaterial)
        {
            mat.color = c;
        }
    }

    /// <summary>
    /// Current and goal taint colours; FadeColors moves actualColor toward targetColor.
    /// </summary>
    Color actualColor = Color.white;
    Color targetColor = Color.white;

    public void FadeTaintColor(Color fadeColor, float t)
    {
        // Asking to fade to the colour already shown starts nothing, so m_bFadeColor stays as it
        // was.
        if (fadeColor == actualColor)
            return;
        targetColor = fadeColor;
        m_bFadeColor = true;
        fadeColorTime = 0;
        fadeColorWholeTime = t;
    }

    #endregion
    #region Close help screens / change via touch event
    internal void FadeHelpScreenIn()
    {
        // Shows the screen at the rotating index, then advances it and wraps it, e.g. with 3
        // screens successive calls show 0, 1, 2, 0.
        ShowNextHelpScreen(m_HelpScreenIndex++, true);
        if (m_HelpScreenIndex >= _helpScreens.Count)
        {
            m_HelpScreenIndex = 0;
        }
    }

    internal void ShowNextHelpScreen(int screenIndex, bool playPlacementAnim)
    {
        // Out-of-range indices do nothing at all, including no animation.
        if(screenIndex >= 0 && screenIndex < _helpScreens.Count)
        {
            if(screenIndex == 0)
            {
                // Screen 0 holds the control buttons, so their labels are refreshed before it
                // appears.
                SetKeyBindingLoca();
            }

            // Hides all screens first so that only the requested one is active.
            foreach (GameObject obj in _helpScreens)
            {
                obj.SetActiveRecursively(false);
            }
            _helpScreens[screenIndex].gameObject.SetActiveRecursively(true);
            if(playPlacementAnim)
            {
                m_HelpScreenAnim.Play("Placement");
            }
        }
    }

    private void SetKeyBindingLoca()
    {
        string leftButton = "a";
        string rightButton = "d";
        // Labels come from localisation keys ending in the numeric value of the active control
        // type, e.g. left_control_0.
        leftButton = CH_LocaHelper.Tr("left_control_" + (int)(SettingsMenu.ActiveControlType));
        rightButton = CH_LocaHelper.Tr("right_control_" + (int)(SettingsMenu.ActiveControlType));
        // Set Button Text
        m_JumpButtonText.text = leftButton;
        m_RoarButtonText.text = rightButton;
    }

    internal void FadeHelpScreenOut()
    {
        foreach (GameObject helpScreen in _helpScreens)
        {
            helpScreen.gameObject.SetActiveRecursively(false);
        }
    }

    internal void FadeInHelpScreen(int screenIndex)
    {
        foreach (GameObject obj in _helpScreens)
        {
            obj.SetActiveRecursively(false);
        }
        // The "InRight" animation plays even when the index is out of range and no screen is
        // shown.
        m_HelpScreenAnim.Play("InRight");
		
        if(screenIndex >= 0 && screenIndex < _helpScreens.Count)
        {
            _helpScreens[screenIndex].gameObject.SetActiveRecursively(true);
        }
    }

    internal void FadeOutHelpScreen()
    {
        m_HelpScreenAnim.Play("OutRight");
    }
    internal void SetHelpScreensBackToPosition()
    {
        foreach (GameObject helpScreenX in _helpScreens)
        {
            // Every help screen goes back to the single position saved from screen 0 in Start.
            helpScreenX.transform.position = helpScreenStartPosition;
        }
    }

    #endregion
    
    public void OnApplicationPause()
    {
        if (SoundManager.Instance != null)
        {
            // Runs only when a SoundManager exists.
            SoundManager.Instance.Resume();
        }
    }

    public void OnApplicationQuit()
    {
        if (DIContainer.GetAnalyticsSystemWrapper() != null)
        {
            // Ends the analytics session started in InitPlugins, provided the container still
            // returns a wrapper.
            DIContainer.GetAnalyticsSystemWrapper().EndSession();
        }
    }

    #region Getter
    /// <summary>
    /// Alias for the inspector list m_HelpScreens; all help screen logic goes through it.
    /// </summary>
    internal System.Collections.Generic.List<GameObject> _helpScreens
    {
        get
        {
            return m_HelpScreens;
        }
    }
    public List<GameObject> m_HelpScreens;
	
    public List<GameObject> m_HelpScreensStandalone;
    /// <summary>
    /// Rotating index used only by FadeHelpScreenIn; separate from screenCounter.
    /// </summary>
    int m_HelpScreenIndex = 0;
    /// <summary>
    /// True while either the main loading animation or the Animation on the IngameIrisBlend object
    /// is playing; a missing m_LoadingAnimation always gives false.
    /// </summary>
    internal bool m_IsLoading
    {
		get
		{
			if(m_LoadingAnimation != null)
			{
				if(!m_LoadingAnimation.isPlaying)
				{
					if(m_IngameCam == null)
					{
						// The tagged object is searched only while the cache is empty; Update
						// clears the cache on the path into StartUp.
						m_IngameCam = GameObject.FindGameObjectWithTag("IngameIrisBlend");
					}
					if(m_IngameCam != null)
					{
						Animation anim =(Animation)m_IngameCam.GetComponent(typeof(Animation));
						if(anim != null)
							return anim.isPlaying;
					}
				}
	            return m_LoadingAnimation.isPlaying;
			}
			else
			 return false;
        }
    }
    #endregion
    
    #region Misc
    public Animation m_HelpScreenAnim;
    Vector3 helpScreenStartPosition;
    public GameObject m_SplashScreen;

    public PurchasePopup m_PurchasePopup;

    internal NoInternetPopup m_NoInternetPopup;

    internal void ResetLocaForHelpscreens()
    {
        foreach (GameObject helpScreen in _helpScreens)
        {
            // Each screen is activated briefly because GetComponentsInChildren without an
            // include-inactive argument skips inactive children; all screens end up inactive.
            helpScreen.SetActiveRecursively(true);
			
            Component[] textComponentsInChild = helpScreen.GetComponentsInChildren(typeof(LocalizedTextMeshScript));
            foreach (Component comp in textComponentsInChild)
            {
                LocalizedTextMeshScript localizedText = (LocalizedTextMeshScript)comp;
                localizedText.ReloadLoca();
            }
            helpScreen.SetActiveRecursively(false);
        }
    }

    #endregion

    #region unlocking_achievments

    internal void UnlockAchievements(MenuState menuState, StageMenu currentStageMenu)
    {
        // Reused as the output slot for every statistic read in the story-mode checks.
        ulong counter = 0;

        if (currentStageMenu == null)
        {
            Debug.LogWarning("Can't show Achievement Popup");
            return;
        }

        // Endless achievements (11 to 18) are checked only on the "normal" stage; every other city
        // checks 0 to 10.
        if (SingletonPlayer.Instance.m_SelectedCity == "endless")
        {
            if (SingletonPlayer.Instance.m_SelectedStage != "normal")
            {
                return;
            }
            // Each check runs only while its Achievements_N key is missing, and UnlockAchievement
            // writes that key, so every achievement unlocks at most once.
            if (!PlayerPrefs.HasKey("Achievements_11"))
            {
                // reach distance eleven in endless
                if (PlayerPrefs.GetInt("endlessrun_most_visited_city") >= 8)
                {
                    UnlockAchievement(11, currentStageMenu);
                }
            }
            else
            {
                Debug.Log("Achievment 11 already completed");
            }

            if (!PlayerPrefs.HasKey("Achievements_12"))
            {
                // visit all cities
                string[] stringSplit = PlayerPrefs.GetString("endless_alltime_visited_cities", "0_0_0_0_0_0_0_0").Split('_');
                int[] cityCounter = new int[8];
                bool visitedAll = true;
                // Every city count must be at least 5; the default string fails at the first part,
                // while "5_6_5_9_5_5_7_5" would unlock.
                for (int i = 0; i < 8; i++)
                {
                    cityCounter[i] = Convert.ToInt32(stringSplit[i]);
                    if (cityCounter[i] < 5)
                    {
                        visitedAll = false;
                        break;
                    }
                }
                if (visitedAll)
                {
                    UnlockAchievement(12, currentStageMenu);
                }
            }
            else
            {
                Debug.Log("Achievment 12 already completed");
            }

            if (!PlayerPrefs.HasKey("Achievements_13"))
            {
                // combo 50.000 in endless
                int combo = PlayerPrefs.GetInt("max_combo_endless");
                // The endless combo thresholds are strict (greater than), unlike the
                // greater-or-equal checks of achievements 6 and 7.
                if (combo > 50000)
                {
                    UnlockAchievement(13, currentStageMenu);
                }
            }
            else
            {
                Debug.Log("Achievment 13 already completed");
            }

            if (!PlayerPrefs.HasKey("Achievements_14"))
            {
                // combo 60.000 in endless
                int combo = PlayerPrefs.GetInt("max_combo_endless");
                if (combo > 60000)
                {
                    UnlockAchievement(14, currentStageMenu);
                }
            }
            else
            {
                Debug.Log("Achievment 14 already completed");
            }

            if (!PlayerPrefs.HasKey("Achievements_15"))
            {
                // reach 2 mio in endless
                if (currentStageMenu.AchievedScore(2000000UL))
                {
                    UnlockAchievement(15, currentStageMenu);
                }
            }
            else
            {
                Debug.Log("Achievment 15 already completed");
            }

            if (!PlayerPrefs.HasKey("Achievements_16"))
            {
                // reach 3 mio in endless
                if (currentStageMenu.AchievedScore(3000000UL))
                {
                    UnlockAchievement(16, currentStageMenu);
                }
            }
            else
            {
                Debug.Log("Achievment 16 already completed");
            }

            if (!PlayerPrefs.HasKey("Achievements_17"))
            {
                // play endless for 8 min
                ulong temp = 0;
                // Achievements 17 and 18 read the same statistic, so a single call can unlock
                // both.
                SingletonPlayer.Instance.GetStatistic("timeplayed", out temp);
                if (temp >= 480UL)
                {
                    UnlockAchievement(17, currentStageMenu);
                }
            }
            else
            {
                Debug.Log("Achievment 17 already completed");
            }

            if (!PlayerPrefs.HasKey("Achievements_18"))
            {
                // play endless for 15 min
                ulong temp = 0;
                SingletonPlayer.Instance.GetStatistic("timeplayed", out temp);
                if (temp >= 900UL)
                {
                    UnlockAchievement(18, currentStageMenu);
                }
            }
            else
            {
                Debug.Log("Achievment 18 already completed");
            }
        }
        else
        {
            if (!PlayerPrefs.HasKey("Achievements_0"))
            {
                // achievement 0 // beat the london boss
                if ((SingletonPlayer.Instance.m_SelectedCity == "london") && 
			        (SingletonPlayer.Instance.m_SelectedStage == "stage03") &&
			        (menuState == MenuState.StageCompleted))
	            {
                    UnlockAchievement(0, currentStageMenu);
	            }
            }
            else
            {
                Debug.Log("Achievment 0 already completed");
            }

            if (!PlayerPrefs.HasKey("Achievements_1"))
            {
                // achievement 1 // beat all challenges on all cities
                if (CheckAllChallengesComplete())
                {
                    UnlockAchievement(1, currentStageMenu);
                }
            }
            else
	        {
                Debug.Log("Achievment 1 already completed");
	        }

            if (!PlayerPrefs.HasKey("Achievements_2"))
            {
                // achievement 2 // collect 25 present bags
                SingletonPlayer.Instance.GetStatistic("loose_tail_piece", out counter);
                if (counter >= 25)
                {
                    UnlockAchievement(2, currentStageMenu);
                }
            }

            if (!PlayerPrefs.HasKey("Achievements_3"))
            {
                // achievement 3 // collect 150 present bags
                SingletonPlayer.Instance.GetStatistic("loose_tail_piece", out counter);
                if (counter >= 150)
                {
                    UnlockAchievement(3, currentStageMenu);
                }
            }

            if (!PlayerPrefs.HasKey("Achievements_4"))
            {
                // achievement 4 // destroy 1.000 props
                SingletonPlayer.Instance.GetStatistic("destroy_prop", out counter);
                if(counter >= 1000)
                {
                    UnlockAchievement(4, currentStageMenu);
                }
            }

            if (!PlayerPrefs.HasKey("Achievements_5"))
            {
                // achievement 5 // destroy 20.000 props
                SingletonPlayer.Instance.GetStatistic("destroy_prop", out counter);
                if (counter >= 20000)
                {
                    UnlockAchievement(5, currentStageMenu);
                }
            }

            if (!PlayerPrefs.HasKey("Achievements_6"))
            {
                // achievement 6 // a combo count of 15.000
                int combo = PlayerPrefs.GetInt("max_combo");
                if (combo >= 15000)
                {
                    UnlockAchievement(6, currentStageMenu);
                }
            }

            if (!PlayerPrefs.HasKey("Achievements_7"))
            {
                // achievement 7 // a combo count of 50.000
                int combo = PlayerPrefs.GetInt("max_combo");
                if (combo >= 50000)
                {
                    UnlockAchievement(7, currentStageMenu);
                }
            }

            if (!PlayerPrefs.HasKey("Achievements_8"))
            {
                // achievement 8 // stay 12 minutes in the air
                int airtime = PlayerPrefs.GetInt("max_air_time");
                if (airtime >= 12)
                {
                    UnlockAchievement(8, currentStageMenu);
                }
            }

            if (!PlayerPrefs.HasKey("Achievements_9"))
            {
                // achievement 9 // get 10 perfect levels
                string perfectCities = PlayerPrefs.GetString("perfect_stages");				
                // Counts '1' characters in the perfect_stages string; 10 unlocks achievement 9 and
                // 24 unlocks achievement 10.
                if (CountCharInString(perfectCities, '1') >= 10)
                {
                    UnlockAchievement(9, currentStageMenu);
                }
            }            

            if (!PlayerPrefs.HasKey("Achievements_10"))
            {
                // achievement 10 // get all 24 perfect levels
                string perfectCities = PlayerPrefs.GetString("perfect_stages");
                if (CountCharInString(perfectCities, '1') >= 24)
                {
                    UnlockAchievement(10, currentStageMenu);
                }
            }

        }
    }

    private static void UnlockAchievement(int index, StageMenu currentStageMenu)
    {
        // Shows the popup, reports the achievement as 100 percent complete, then writes
        // Achievements_N, which blocks later checks.
        currentStageMenu.ShowAchievmentPopup(index);
        SocialAchievementBase.ReportAchievement(index, 100f);
        PlayerPrefs.SetInt("Achievements_" + index, 1);	        
    }

    private static int CountCharInString(string str, char c)
    {
        int result = 0;
        foreach (char charToCount in str)
        {
            if (charToCount == c)
                result++;
        }
        return result;
    }

    private static bool CheckAllChallengesComplete()
    {
        // Eight cities with stages 01 to 03 each, so 24 statistic keys are checked, such as
        // challenge_paris_stage01.
        var allCities = new string[]{"paris", "moscow", "tokyo", "sydney", "rio_de_janeiro", "san_francisco", "new_york", "london"};
        ulong challengeCount = 0;        
        
        foreach (var city in allCities)
        {
            for (int i = 1; i < 4; i++)
			{
                // Success depends only on each GetStatistic call returning true; the value written
                // to challengeCount is never compared.
                if (!SingletonPlayer.Instance.GetStatistic("challenge_" + city + "_stage" + i.ToString("00"),
                                                          out challengeCount))
                {
                    Debug.Log("check all challange false due to " + city + " stage" + i.ToString());
                    return false;
                }
            }
        }
        Debug.Log("all challenge done");
        return true;
    }
    #endregion

    #region Endless Ending

    public void ShowCrossOverScreen()
    {
        // Shows the end-of-endless screen, tells the ZillaControl object to reset its sound
        // manager, and swaps the scene's "Main Camera" for this object's camera.
        crossOverScreen.SetActiveRecursively(true);
        // set to sleep
        ZillaController zillaCont = (ZillaController)GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController));
        zillaCont.ResetSoundManager();

        // open iris if there is a animation for it
        GameObject obj = GameObject.Find("Main Camera");
        obj.SetActiveRecursively(false);   // Announce to have a reference to MainCam
        m_MainCamera.gameObject.SetActiveRecursively(true);

        m_LoadingAnimation.gameObject.SetActiveRecursively(true);
        if (m_LoadingAnimation["Out"] != null)
        {
            m_LoadingAnimation.Play("Out");
        }		        

        // set all values
        distanceValueText.text = (PlayerPrefs.GetInt("end_distance") / 1000f).ToString("0.0");
        scoreValueText.text = PlayerPrefs.GetInt("end_score").ToString();

        distanceText.text = CH_LocaHelper.Tr("stat_common_run_distance");
        scoreText.text = CH_LocaHelper.Tr("stat_score");

        // Each localised line has its [value] placeholder replaced by the localised city name; the
        // first replacement also removes the preceding space and inserts ": ".
        nextCity.text = CH_LocaHelper.Tr("endless_stats_last_level").Replace(" [value]",
            ": " + CH_LocaHelper.Tr("btn_" + StageConfig.Instance.GetCityString(PlayerPrefs.GetInt("end_last_city"))));
        
        lastCity.text = CH_LocaHelper.Tr("endless_stats_next_level").Replace("[value]", CH_LocaHelper.Tr("btn_" +
            StageConfig.Instance.GetCityString(PlayerPrefs.GetInt("end_next_city"))));        
    }

    public void DeleteEndlessProgress()
    {
        // Clears the endless-run keys; Start calls this, so every launch discards a saved endless
        // run.
        PlayerPrefs.DeleteKey("end_speed");
        PlayerPrefs.DeleteKey("end_multiplier");
        PlayerPrefs.DeleteKey("end_substage_count");
        PlayerPrefs.DeleteKey("end_score");
        PlayerPrefs.DeleteKey("end_time");
        PlayerPrefs.DeleteKey("end_distance");
        PlayerPrefs.DeleteKey("end_max_combo");
        PlayerPrefs.DeleteKey("end_last_city");
        PlayerPrefs.DeleteKey("end_next_city");
        PlayerPrefs.DeleteKey("end_current_visited_city");
        PlayerPrefs.DeleteKey("challenge_already_done");
        PlayerPrefs.DeleteKey("challenge_already_displayed");
        PlayerPrefs.DeleteKey("end_start_speed_chapter");
        PlayerPrefs.DeleteKey("end_end_speed_chapter");		
    }       

    /// <summary>
    /// Displays Loading animation with In-picture (e.g. if loading next level and ZIRA dies)
    /// </summary>
    public void InGameIrisIn()
    {
        // Plays the in-game iris "In" clip without touching cameras or the StartUp flag.
        GameObject obj = GameObject.FindGameObjectWithTag("IngameIrisBlend");
        if (obj != null)
        {
            Animation ani = (Animation)obj.GetComponent(typeof(Animation));
            m_LoadingText.gameObject.SetActiveRecursively(false);  // disable, gets activated by loading animation
            if (ani != null && ani["In"] != null)
            {
                ani.Play("In");
            }
        }
    }

    public void HideCrossOverScreen()
    {
        crossOverScreen.SetActiveRecursively(false);
    }

    public GameObject crossOverScreen;
    public TextMesh distanceValueText;
    public TextMesh scoreValueText;    
    public TextMesh distanceText;
    public TextMesh scoreText;
    public TextMesh lastCity;
    public TextMesh nextCity;

    #endregion

    #region

    /// <summary>
    /// Fade state read by Update and FadeColors; FadeTaintColor starts a fade and SetTaintColor
    /// without fading stops it.
    /// </summary>
    bool m_bFadeColor = false;
    float fadeColorTime = 0;
    float fadeColorWholeTime = 0;

    #endregion

    public TextMesh m_JumpButtonText;
    public TextMesh m_RoarButtonText;

	public static bool CheatEnabled = false;

	/// <summary>
	/// Static flag set by the close-iris methods and NextIntroHelpScreen, and cleared by Update
	/// when it loads StartUp.
	/// </summary>
	static bool m_bLoadStartUpScene = false;
	
	private FittingResolution m_fittingResolution;
}

/// <summary>
/// Widens the object once in Awake by half the screen aspect minus 0.5, e.g. at 16:9 an x scale of
/// 1 becomes about 1.389; later resizes are not followed.
/// </summary>
public class ScaleToAspectRatio : MonoBehaviour
{
    void Awake()
    {
        float tmp = (float)Screen.width / (float)Screen.height;
        transform.localScale = new Vector3(transform.localScale.x + ((tmp * 0.5f) - 0.5f), transform.localScale.y, transform.localScale.z);
    }
}

/// <summary>
/// Holds inspector-assigned end, scaling and non-scaling transforms and returns them unchanged
/// through its getters.
/// </summary>
public class SceneScript : MonoBehaviour
{
    public Transform endPoint;
	
    public Transform nonScalingObject;
	
    public Transform scalingObject;
	
    public Transform GetEndObject()
    {
        return endPoint;
    }
	
    public Transform GetScalingObject()
    {
        return scalingObject;
    }

    public Transform GetNonScalingObject()
    {
        return nonScalingObject;
    }
}
