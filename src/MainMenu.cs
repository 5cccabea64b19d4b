/*
 * Runs the title menu: it holds the current MenuState, turns touches (or editor mouse clicks) into
 * button enter, leave and click calls, and maps the string commands sent to PlayerInput to menu
 * changes, help screens, the achievement dashboard and web pages. Every menu change goes through
 * InitState, which first calls CleanupState with the old state so that menu fades out, then fades
 * in the new one, and only then stores it as current. Start registers this menu with Runner and
 * finds the loading screen. Update needs that loading screen before it can apply a menu state
 * requested through SingletonPlayer.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Text;

public class MainMenu: MenuBase
{
	/// <summary>
	/// One entry per button currently under a finger, pairing the button's transform with the touch
	/// that first hit it, so a later lift of that finger can be matched by fingerId.
	/// </summary>
	public struct TouchInput
	{
		internal Transform m_TouchedObject;
		internal Touch  m_Touch;	
	}
	
	/// <summary>
	/// Editor-only latch: set on a mouse-down over a button and cleared on mouse-up, so one click
	/// adds at most one entry.
	/// </summary>
	private bool m_Pressed = false;
	internal GameModesMenu m_GameModesScript;
	internal StageSelectMenu m_StageSelectScript;
	internal StageMenu m_StageMenuScript;
	private LoadingScreen m_LoadingScreenScript;
	internal SettingsMenu m_SettingsMenuScript;
	internal EndScreenMenu m_EndScreenMenuScript;
	internal StatisticScript m_StatisticsScript;
	
	/// <summary>
	/// Distance along x that the loading screen root is moved when the splash state is left.
	/// </summary>
	internal static float TRANSLATIONDISTANCE = 1000.0f;
	internal MenuState m_CurrentMenuState {get; private set;}
	
	public Transform m_Background;
	public Animation m_LogoAnimation;
	public Transform m_Scenery;
	
	// All stuff that should fade
	public Transform m_ButtonPlay;
	public Transform m_ButtonLeft;
	public Transform m_ButtonRightAchievements;
	public Transform m_ButtonRightHighscores;
	public Transform m_ButtonRightExit;
	public Transform m_Title;	
		
	public Animation m_ButtonPlayAnimation;
	public Animation m_PoleLeftAnimation;
	public Animation m_PoleRightAnimation;
	
	public Animation m_ButtonContinueHelpAnimation;
	
	public Animation m_FacebookAnimation;
	public Animation m_TwitterAnimation;
	public Animation m_OpenFeintAnimation;
	
	[SerializeField] private Transform m_openFeintButton;
	[SerializeField] private Transform m_facebookButton;
	[SerializeField] private Transform m_twitterButton;
	[SerializeField] private Transform m_moreGameButton;
	[SerializeField] private Transform m_highscoreButton;
	[SerializeField] private Transform m_leaderboardsButton;
	
	[SerializeField] private Transform m_purchaseBanner;
	
	[SerializeField] private Transform m_quitDescriptionText;
	
	/// <summary>
	/// Buttons currently pressed or hovered. Entries are added only for objects that carry a
	/// ButtonScript, so lookups on them always find one.
	/// </summary>
	private List<TouchInput> m_HittedTouches = new List<TouchInput>(5);
	
	/// <summary>
	/// PlayerInput ignores commands while any of these clips is playing, so a tap during a
	/// transition cannot start a second one.
	/// </summary>
	private bool m_IsAnimating
	{
		get
		{
			return m_RootAnimation.isPlaying ||
				m_ButtonPlayAnimation.isPlaying ||
				m_PoleLeftAnimation.isPlaying ||
				m_PoleRightAnimation.isPlaying ||
				m_ButtonContinueHelpAnimation.isPlaying;
		}
	}
	
	/// <summary>
	/// Number of help screens already requested. It is 0 before help is opened and goes one past
	/// the screen count after the last one, so the Escape check in Update only fires while help is
	/// showing.
	/// </summary>
	private int m_HelpScreenCounter = 0;
	
	public void Start()
	{
		if (Runner.Instance == null)
		{
			Debug.LogError("instance null!");
		}
		else if (Runner.Instance.m_MainCamera == null)
		{
			Debug.LogError("instance camera null!");
		}
				
		// Free players see the purchase banner slide in. After a purchase,
		// PurchaseSystemBase_ItemPurchased slides it out.
		if(!AppInfoService.HasPurchasedFullVersion)
		{
			m_purchaseBanner.animation.Play("In");
		}		
		
		CheckForPlatformAndMovePluginButtonsOutIfNecessary();
		
		Runner.Instance.m_MainMenu = this;
		
		Runner.Instance.m_MainCamera.gameObject.SetActiveRecursively(true);
		
		Runner.Instance.AdjustCamToDevice(m_SecondaryCam);
		
		GameObject secondaryCamHelper = GameObject.FindWithTag("MainCamera");
		if (secondaryCamHelper != null)
		{
			m_SecondaryCam = (Camera)secondaryCamHelper.GetComponent(typeof(Camera));
			m_SecondaryCam.gameObject.SetActiveRecursively(false);
		}
		
		GameObject loadingScreen = GameObject.FindWithTag("LoadingScreen");
		if (loadingScreen != null)
		{
			m_LoadingScreenScript = (LoadingScreen)loadingScreen.GetComponent(typeof(LoadingScreen));
			m_LoadingScreenScript.m_MainMenu = this;
		}
		else
		{
			Debug.LogError("could not find loading Screen");
		}
		
		
		m_CurrentMenuState = MenuState.SplashScreen;
		
		try
		{
			// Re-authentication errors are only logged, so the rest of Start still registers its
			// event handlers.
			var achievement = AchievementPluginMgr.GetAchievementWrapper();
			if (achievement != null)
			{
				achievement._ReAuthenticate();
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.ToString());
		}
		

		// Removing each handler before adding it keeps a repeated Start from subscribing twice.
		// OnDestroy removes the same three handlers.
		Gree.Unity.CallbackFetcherOpenFeint.OnUserLoggedOutOfOF -= OpenFeint_OnUserLoggedOut;
		Gree.Unity.CallbackFetcherOpenFeint.OnUserLoggedOutOfOF += OpenFeint_OnUserLoggedOut;
		
		Gree.Unity.CallbackFetcherOpenFeint.OnUserLoggedInToOF -= OpenFeint_OnUserLoggedIn;
		Gree.Unity.CallbackFetcherOpenFeint.OnUserLoggedInToOF += OpenFeint_OnUserLoggedIn;
		
		PurchaseSystemBase.ItemPurchased -= PurchaseSystemBase_ItemPurchased;
		PurchaseSystemBase.ItemPurchased += PurchaseSystemBase_ItemPurchased;
	}
	
	private void OnDestroy()
	{
		Gree.Unity.CallbackFetcherOpenFeint.OnUserLoggedOutOfOF -= OpenFeint_OnUserLoggedOut;
		Gree.Unity.CallbackFetcherOpenFeint.OnUserLoggedInToOF -= OpenFeint_OnUserLoggedIn;
		PurchaseSystemBase.ItemPurchased -= PurchaseSystemBase_ItemPurchased;
	}
	
	private void PurchaseSystemBase_ItemPurchased (PurchaseArgs obj)
	{
		if (m_purchaseBanner != null)
		{
			m_purchaseBanner.animation.Play("Out");
		}
	}

	/// <summary>
	/// Always parks the quit text and exit button at y = 9999, far outside the camera view,
	/// whatever the platform.
	/// </summary>
	private void CheckForPlatformAndMovePluginButtonsOutIfNecessary()
	{
		var vec = new Vector3 (0, 9999f, 0);
		
		m_quitDescriptionText.position = vec;
		m_ButtonRightExit.transform.position = vec;
	}
	
	private void OpenFeint_OnUserLoggedIn (string userId)
	{
		if (!OpenFeint.hasUserApprovedFeint)
		{
			return;
		}
		
		Debug.Log("OF approved: " + OpenFeint.hasUserApprovedFeint + " online in: " + OpenFeint.isOnline);
	}
	
	private void OpenFeint_OnUserLoggedOut (string userId)
	{
		
	}
	
	public void Update()
	{
		// A menu state requested from elsewhere waits until the loading screen reports completion.
		// It is applied once and then reset to Unknown.
		if (SingletonPlayer.Instance.m_MenuStateToLoad != MenuState.Unknown)
		{
			if (m_LoadingScreenScript != null && m_LoadingScreenScript.m_MenuLoadingCompleted)
			{
				Runner.Instance.OpenIrisForMenu();
				InitState(SingletonPlayer.Instance.m_MenuStateToLoad);
				SingletonPlayer.Instance.m_MenuStateToLoad = MenuState.Unknown;
			}
		}
		
		// Devices read touches here. In the editor, OnGUI handles the mouse instead.
		if (!Application.isEditor)
		{
			UpdateIOsInput();
		}
		
		if (m_HelpScreenCounter > 0 && m_HelpScreenCounter <= Runner.Instance._helpScreens.Count)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				PlayerInput("continue_help");
			}
		}
	}
	
	/// <summary>
	/// Leaves the splash screen and shows the main menu. It sets m_CurrentMenuState directly
	/// instead of going through InitState, so MainMenu.FadeIn is not called here. Instead, the logo
	/// and the three button animations are started by hand.
	/// </summary>
	internal void InitGame() 
	{
		Debug.Log("Deactivate SpalshScreen");
		
		Runner.Instance.m_SplashScreen.SetActiveRecursively(false);
		
		// RGB 36, 171, 255 scaled to Unity's 0 to 1 color range.
		Runner.Instance.m_MainCamera.backgroundColor = new Color(36.0f / 255.0f, 171.0f / 255.0f, 255.0f / 255.0f);
		
		if (m_LogoAnimation != null && m_LogoAnimation["Take 001"] != null)
		{
			m_LogoAnimation.Play("Take 001");
		}
		else
		{
			Debug.LogError("no animation found");
		}
		
		Time.timeScale = 1; //Damit Buttondruck immer funktioniert
		
		m_ButtonPlayAnimation.Play("In");
		m_PoleLeftAnimation.Play("In");
		m_PoleRightAnimation.Play("In");
		
		if (m_CurrentMenuState != MenuState.SplashScreen)
		{
			Debug.LogError("init game and not coming from splash screen!!! check if this was intended!!");
		}
		
		// Passing SplashScreen as the old state makes CleanupState move the loading screen root
		// TRANSLATIONDISTANCE units along x.
		CleanupState (MenuState.SplashScreen, MenuState.SplashScreen);
		
		m_CurrentMenuState = MenuState.MainMenu;
	}
	
	/// <summary>
	/// For each touch: raycast 100 units from the main camera. A button hit for the first time gets
	/// enter (or a click if the touch ends there) and is recorded. A button already recorded gets a
	/// click when the touch ends on it. A touch that ends over no button falls back to the button
	/// its finger first pressed. Afterwards, recorded buttons that no touch hit this frame get a
	/// leave and are dropped.
	/// </summary>
	private void UpdateIOsInput ()
	{
		if (Input.touchCount > 0)
		{
			var newHittedObjects = new List<Transform>();
			
			foreach (Touch t in Input.touches)
			{
				RaycastHit hit = new RaycastHit();
				// Starts true and is cleared only for an Ended touch, so the fallback below runs
				// just for ended touches that no hit button consumed.
				bool bTouchEndHandled = true;
				
				if (t.phase == TouchPhase.Ended)
				{
					bTouchEndHandled = false;
				}
				
				// We only update if the user has pressed and the cursor is really over the GUI
				if (Physics.Raycast(Runner.Instance.m_MainCamera.ScreenPointToRay(t.position), out hit, 100.0f))
				{
					newHittedObjects.Add(hit.transform);
					
					var wasHittedBefore = FindIfObjectHadBeenTouchedBefore(hit);
					
					if (!wasHittedBefore)
					{
						HandleInputOnNewObject(ref bTouchEndHandled, ref hit, t);
					}
					else
					{
						HandleInputOnOldObject(ref bTouchEndHandled, ref hit, t);
					}
				}
				
				if (t.phase == TouchPhase.Ended && !bTouchEndHandled)
				{
					
					HandleInputEndOnUnhittedObjects(ref bTouchEndHandled, t);
				}
			} 
			
			// Walks backwards because HandleInputOnUnhittedObjects may remove the entry at i.
			for (int i = m_HittedTouches.Count - 1; i >= 0 ; i--)
			{
				HandleInputOnUnhittedObjects(newHittedObjects, i);
			}
		}
		else if (m_HittedTouches.Count > 0)
		{
			// With no fingers down, every remaining entry gets a leave and the list is emptied.
			HandleInputCleanup();
		}
	}
	
	private void HandleInputCleanup()
	{
		foreach (TouchInput t in m_HittedTouches)
		{
			var scr = (ButtonScript) t.m_TouchedObject.GetComponent(typeof(ButtonScript));
			if (scr != null)
			{
				scr.OnMouseLeave();
			}
		}
		
		m_HittedTouches.Clear();
	}
	
	/// <summary>
	/// Leaves and forgets entry i if none of this frame's raycasts hit its transform. Entries still
	/// hit are kept.
	/// </summary>
	private void HandleInputOnUnhittedObjects(List<Transform> newHittedObjects, int i)
	{
		if (!newHittedObjects.Contains(m_HittedTouches[i].m_TouchedObject))
		{
			var sc = (ButtonScript) m_HittedTouches[i].m_TouchedObject.GetComponent(typeof(ButtonScript));
			if (sc != null)
			{
				sc.OnMouseLeave();
				m_HittedTouches.Remove(m_HittedTouches[i]);
			}
		}
	}
	
	/// <summary>
	/// Sends a click to every recorded button pressed by this finger, even though the finger was
	/// lifted elsewhere. Entries from other fingers only produce a warning.
	/// </summary>
	private void HandleInputEndOnUnhittedObjects(ref bool bTouchEndHandled, Touch t)
	{
		foreach (TouchInput tmpTouch in m_HittedTouches)
		{
			if (tmpTouch.m_Touch.fingerId == t.fingerId)
			{
				ButtonScript sc2 = (ButtonScript)tmpTouch.m_TouchedObject.GetComponent(typeof(ButtonScript));
				if (sc2 != null)
				{
					sc2.OnMouseUp();
					bTouchEndHandled = true;
				}
			}
			else
			{
				Debug.LogWarning("1 touch phase ended unhandled");
			}
		}
	}
	
	/// <summary>
	/// Static because it only reacts to the ending touch. The entry stays recorded until a later
	/// frame's cleanup or leave pass.
	/// </summary>
	private static void HandleInputOnOldObject(ref bool bTouchEndHandled, ref RaycastHit hit, Touch t)
	{
		if (t.phase == TouchPhase.Ended)
		{
			ButtonScript sc = (ButtonScript) hit.transform.GetComponent(typeof(ButtonScript));
			if (sc != null)
			{
				sc.OnMouseUp();
				bTouchEndHandled = true;
			}
		}
	}
	
	/// <summary>
	/// Objects without a ButtonScript are neither notified nor recorded.
	/// </summary>
	private void HandleInputOnNewObject(ref bool bTouchEndHandled, ref RaycastHit hit, Touch t)
	{
		// Is the button script attached to the object?
		ButtonScript sc = (ButtonScript) hit.transform.GetComponent(typeof(ButtonScript));
		if (sc != null)
		{
			if (t.phase == TouchPhase.Ended)
			{
				sc.OnMouseUp(); // Throws Click Event
				bTouchEndHandled = true;
			}
			else
			{
				sc.OnMouseEnter(); // Throws hover Event
			}
			
			TouchInput tmp;
			tmp.m_TouchedObject = hit.transform;
			tmp.m_Touch = t;
			m_HittedTouches.Add(tmp);
		}
	}
	
	/// <summary>
	/// Compares transforms only, so a button held by one finger counts as touched before for any
	/// other finger too.
	/// </summary>
	private bool FindIfObjectHadBeenTouchedBefore(RaycastHit hit)
	{
		foreach (TouchInput t in m_HittedTouches)
		{
			if (t.m_TouchedObject == hit.transform)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Editor mouse path. It only adds and removes entries in m_HittedTouches and sends no button
	/// events itself.
	/// </summary>
	public void OnGUI()
	{
		if (Application.isEditor)
		{
			Event e = Event.current;
			if (e != null && e.type == EventType.mouseDown)
			{
				RaycastHit hit = new RaycastHit();				
				Ray ray = Runner.Instance.m_MainCamera.ScreenPointToRay(Input.mousePosition);				
				// We only update if the user has pressed and the cursor is really over the GUI
				Physics.Raycast(ray, out hit, 100.0f);
				if (hit.collider != null && !m_Pressed)
				{
					// Is the button script attached to the object?
					ButtonScript sc = (ButtonScript) hit.transform.GetComponent(typeof(ButtonScript));
					if (sc != null)
					{
						m_Pressed = true;
						
						TouchInput tmp;
						tmp.m_TouchedObject = hit.transform;
						// A default Touch stands in here because the mouse has no finger data.
						tmp.m_Touch = new Touch();						
						m_HittedTouches.Add (tmp);
					}
				}
			}
			else if (e != null && e.type == EventType.mouseUp)
			{
				if (m_HittedTouches.Count > 0)
				{
					// Mouse-up always drops the oldest entry. The latch allows only one mouse
					// entry at a time.
					ButtonScript sc2 = (ButtonScript) m_HittedTouches[0].m_TouchedObject.GetComponent(typeof(ButtonScript));
					if (sc2 != null)
					{
						m_HittedTouches.RemoveAt(0);
					}
				}
				m_Pressed = false;
			}
		}
	}
	
	public override void PlayerInput (string param) 
	{
		if (m_IsAnimating)
		{
			return;
		}
		
		// Commands are compared in lower case, so "Play" and "play" both match.
		switch (param.ToLower())
		{
			case "quit":
				Debug.Log("Quit application");
				Application.Quit();
				break;
			// The highscores, achievements and dashboard commands do the same thing: pick the
			// achievement plugin for the free or full edition, re-authenticate, resend
			// achievements and score, then open the dashboard.
			case "highscores":
				if (AppInfoService.IsFreeVersion)
				{
					AchievementPluginMgr.SelectAchievementPlugin(AvailableAchievementPlugins.OpenFeintNonHD);
				}
				else
				{
					AchievementPluginMgr.SelectAchievementPlugin(AvailableAchievementPlugins.OpenFeintHD);
				}
				
				AchievementPluginMgr.GetAchievementWrapper()._ReAuthenticate();
				AchievementPluginMgr.GetAchievementWrapper()._ResendAchievements();
				AchievementPluginMgr.GetAchievementWrapper()._ResendScore();
				AchievementPluginMgr.GetAchievementWrapper().ShowDashboard();
				break;
			case "achievements":
				if (AppInfoService.IsFreeVersion)
				{
					AchievementPluginMgr.SelectAchievementPlugin(AvailableAchievementPlugins.OpenFeintNonHD);
				}
				else
				{
					AchievementPluginMgr.SelectAchievementPlugin(AvailableAchievementPlugins.OpenFeintHD);
				}
				
				AchievementPluginMgr.GetAchievementWrapper()._ReAuthenticate();
				AchievementPluginMgr.GetAchievementWrapper()._ResendAchievements();
				AchievementPluginMgr.GetAchievementWrapper()._ResendScore();
				AchievementPluginMgr.GetAchievementWrapper().ShowDashboard();
				break;
			case "facebook":
				Application.OpenURL("http://social.promo.example/facebook");
				break;
			case "facebookcode":
				
				// An empty stored code leaves the command doing nothing.
				string url = PlayerPrefs.GetString("promotion_code", string.Empty);
				if (url == string.Empty)
					break; // the code is stored when paris stage 3 is completed
				// Inserting at 8 before inserting at 4 keeps the first position valid. For
				// example, "ABCDEFGHIJKL" becomes "ABCDEFGH-IJKL" and then "ABCD-EFGH-IJKL".
				string sec = url.Insert(8, "-");
				string thir = sec.Insert(4, "-");
			
				var fullUrl = thir;
				Application.OpenURL("http://code.promo.example?code="+ fullUrl);
				break;
			case "twitter":
				Application.OpenURL("http://social.promo.example/twitter");
				break;
			case "openfeint":
				
				if(AppInfoService.IsFreeVersion)
				{
					AchievementPluginMgr.SelectAchievementPlugin(AvailableAchievementPlugins.OpenFeintNonHD);
				}
				else
				{
					AchievementPluginMgr.SelectAchievementPlugin(AvailableAchievementPlugins.OpenFeintHD);
				}
				
				AchievementPluginMgr.GetAchievementWrapper()._ReAuthenticate();
				AchievementPluginMgr.GetAchievementWrapper()._ResendAchievements();
				AchievementPluginMgr.GetAchievementWrapper()._ResendScore();
				AchievementPluginMgr.GetAchievementWrapper().ShowDashboard();
				break;
			case "play":
				InitState(MenuState.GameModes);
				break;
			case "settings":
				InitState(MenuState.Settings);
				break;
			
			#region GK-HELP
			case "show_helpscreens":
				ShowHelpScreens();
				break;
			case "continue_help":
				ShowNextHelpScreen();
				break;
			#endregion
			
			case "statistics":
				m_StatisticsScript.FadeIn();
				break;
				
			case "more_games":
				// Offline, the no-internet popup slides in instead of the more-games page.
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					DIContainer.GetChartBoostWrapper().ShowMoreGame();
				}
				else
				{
					Runner.Instance.m_NoInternetPopup.PlayInAnim();
				}
				break;
				
			case "purchasebanner":
				Runner.Instance.m_PurchasePopup.FadeIn();
				break;
			default:
				break;
		} // end switch
	}
	
	/// <summary>
	/// Uses the value before the increment. With three screens, ShowHelpScreens leaves the counter
	/// at 1. The next two calls show screens 1 and 2, and the call after that (index 3) hides help
	/// and leaves the counter at 4, which also stops Escape from reaching here.
	/// </summary>
	public void ShowNextHelpScreen()
	{
		int index = m_HelpScreenCounter++;
		
		if(index >= Runner.Instance._helpScreens.Count)
		{
			HideHelpScreens();
		}
		else
		{
			Runner.Instance.ShowNextHelpScreen(index,false);
		}
	}
	
	private void HideHelpScreens()
	{
		m_ButtonContinueHelpAnimation.Play("Out");
		Runner.Instance.m_HelpScreenAnim.Play("OutRight");
	}
	
	/// <summary>
	/// Restarts help from the first screen. Afterwards the counter is 1 because screen 0 has
	/// already been requested.
	/// </summary>
	private void ShowHelpScreens()
	{
		Runner.Instance.m_HelpScreenAnim.Play("InRight");
		m_ButtonContinueHelpAnimation.Play("In");
		m_HelpScreenCounter = 0;
		Runner.Instance.ShowNextHelpScreen(m_HelpScreenCounter++,false);
	}
	
	internal void ShowAchievements()
	{
		SocialAchievementBase.ShowAchievements();
	}
	
	/// <summary>
	/// Always opens the all-time scope of the given board.
	/// </summary>
	internal void ShowLoaderBoard(int boardId)
	{
		SocialAchievementBase.ShowLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope.AllTime, boardId);
	}
	
	/// <summary>
	/// Initstate for Main Menu and menus, with the menus have a mainmenu as parent
	/// </summary>
	/// <param name="menuState"> which state to init </param>
	internal void InitState(MenuState menuState)
	{
		// CleanupState receives the state still stored as current, and that field is overwritten
		// only at the end. So the FadeIn calls below can still see which menu is being left.
		CleanupState (menuState, m_CurrentMenuState);
		
		switch (menuState)
		{
			case MenuState.Unknown:
				Debug.LogError("initstate: unknown state!");
				break;
			
			case MenuState.SplashScreen:
				if (m_LoadingScreenScript != null && m_LoadingScreenScript.m_Root != null)
				{
					m_LoadingScreenScript.FadeIn(string.Empty);
				}
				break;
			
			case MenuState.MainMenu:
				FadeIn(string.Empty);
				break;
			
			case MenuState.Settings:
				if (m_SettingsMenuScript != null && m_SettingsMenuScript.m_Root != null)
				{
					m_SettingsMenuScript.FadeIn(string.Empty);
				}
				break;
			
			case MenuState.Achievements:
				break;
				
			case MenuState.Highscores:
				break;
			
			case MenuState.GameModes:
				// Game modes fade in only when coming from the main menu. A stage menu heading to
				// stage select brings game modes in from CleanupState instead.
				if (m_GameModesScript != null && m_CurrentMenuState == MenuState.MainMenu)
				{
					m_GameModesScript.FadeIn(string.Empty);
				}
				break;
			
			case MenuState.StageSelect:
				if (m_StageSelectScript != null)
				{
					m_StageSelectScript.FadeIn(string.Empty);
				}
				break;
			
			case MenuState.Game:
				break;
				
			case MenuState.StageCompleted:
				ClearMainMenuForStageMenu();
				if (m_StageMenuScript != null)
				{
					m_StageMenuScript.FadeIn("StageCompleted");
				}
				break;
			
			case MenuState.GameOver:
				ClearMainMenuForStageMenu();
				if (m_StageMenuScript != null)
				{
					m_StageMenuScript.FadeIn("GameOver");
				}
				break;
			
			default:
				break;
		}
		
		m_CurrentMenuState = menuState;
	}
	
	/// <summary>
	/// Cleanups the state.
	/// </summary>
	/// State of the old menu
	private void CleanupState (MenuState newMenuState, MenuState oldMenuState)
	{
		
		switch (oldMenuState)
		{
			case MenuState.Unknown:
				break;
			case MenuState.SplashScreen:
				if (m_LoadingScreenScript == null)
				{
					Debug.LogError("loading script is null");
					return;
				}
				
				if (m_LoadingScreenScript.m_Root == null)
				{
					Debug.LogError("root is not set");
				}
				
				m_LoadingScreenScript.m_Root.transform.Translate(TRANSLATIONDISTANCE, 0, 0);
				break;
			
			case MenuState.MainMenu:
				string anim = string.Empty;
				// The main menu slides out towards the side of the next menu. Any other
				// destination passes an empty name, so FadeOut plays only a root clip that its
				// lookup actually finds.
				if (newMenuState == MenuState.GameModes)
				{
					anim = "OutLeft";
				}
				else if (newMenuState == MenuState.Settings)
				{
					anim = "OutRight";
				}
				
				FadeOut(anim);
				break;
			
			case MenuState.Settings:
				if (m_SettingsMenuScript != null && m_SettingsMenuScript.m_Root != null)
				{
					m_SettingsMenuScript.FadeOut (string.Empty);
				}
				break;
				
			case MenuState.Achievements:
				break;
				
			case MenuState.Highscores:
				break;
			
			case MenuState.GameModes:
				// Leaving game modes for stage select keeps game modes in place. Only a return to
				// the main menu fades it out.
				if (m_GameModesScript != null && newMenuState == MenuState.MainMenu)
				{
					m_GameModesScript.FadeOut(string.Empty);
				}
				break;

			case MenuState.StageSelect:
				if (m_StageSelectScript != null)
				{
					m_StageSelectScript.FadeOut (string.Empty);
				}
				break;
			
			case MenuState.Game:
				break;
			
			case MenuState.StageCompleted:
			case MenuState.GameOver:
				// Stage results hide the main menu's own objects, so they are switched back on
				// before any fade. Going on to stage select also fades game modes in and slides
				// the root out to the left.
				ActivateMainMenuAfterStageMenu();
				if (m_StageMenuScript != null)
				{
					m_StageMenuScript.FadeOut("");
				}
				
				if (newMenuState == MenuState.StageSelect)
				{
					m_GameModesScript.FadeIn(string.Empty);
					m_RootAnimation.Play("OutLeft");
				}
				break;
			
			default:
				break;
		}
	}
	
	/// <summary>
	/// Picks the root slide direction from m_CurrentMenuState, which still holds the menu being
	/// left: InLeft coming back from game modes, InRight from settings. Only the InLeft clip's
	/// existence is checked before either is played.
	/// </summary>
	internal override void FadeIn(string parameter)
	{
		if (m_LogoAnimation != null && m_LogoAnimation["Take 001"] != null)
		{
			m_LogoAnimation.Play("Take 001");
		}
		
		if (m_RootAnimation != null && m_RootAnimation["InLeft"] != null)
		{
			if (m_CurrentMenuState == MenuState.GameModes)
			{
				m_RootAnimation.Play("InLeft");
			}
			else if (m_CurrentMenuState == MenuState.Settings)
			{
				m_RootAnimation.Play("InRight");
			}
		}
		
		m_ButtonPlayAnimation.Play("In");
		m_PoleLeftAnimation.Play("In");
		m_PoleRightAnimation.Play("In");
		
		m_FacebookAnimation.Play("In");
		m_TwitterAnimation.Play("In");
		m_OpenFeintAnimation.Play("In");
		
		// Full-version players get the banner switched off instead of animated.
		if(!AppInfoService.HasPurchasedFullVersion)
		{
			m_purchaseBanner.animation.Play("In");
		}
		else
		{
			m_purchaseBanner.gameObject.SetActiveRecursively(false);
		}
	}
	
	internal override void FadeOut (string parameter)
	{
		// parameter with value ##OutLeft or ##OutRight
		if (m_RootAnimation != null && m_RootAnimation[parameter] != null)
		{
			m_RootAnimation.Play(parameter);
		}
		
		m_ButtonPlayAnimation.Play("Out");
		m_PoleLeftAnimation.Play("Out");
		m_PoleRightAnimation.Play("Out");
		
		m_FacebookAnimation.Play("Out");
		m_TwitterAnimation.Play("Out");
		m_OpenFeintAnimation.Play("Out");
		
		if(!AppInfoService.HasPurchasedFullVersion)
			{
				m_purchaseBanner.animation.Play("Out");
			}
	}
	
	/// <summary>
	/// Hides the same five objects that ActivateMainMenuAfterStageMenu turns back on, so the two
	/// calls must stay paired.
	/// </summary>
	private void ClearMainMenuForStageMenu()
	{
		m_ButtonLeft.gameObject.SetActiveRecursively(false);
		m_ButtonPlay.gameObject.SetActiveRecursively(false);
		m_ButtonRightAchievements.gameObject.SetActiveRecursively(false);
		m_Scenery.gameObject.SetActiveRecursively(false);
		m_Title.gameObject.SetActiveRecursively(false);
	}
	
	private void ActivateMainMenuAfterStageMenu()
	{
		m_ButtonLeft.gameObject.SetActiveRecursively(true);
		m_ButtonPlay.gameObject.SetActiveRecursively(true);
		m_ButtonRightAchievements.gameObject.SetActiveRecursively(true);
		m_Scenery.gameObject.SetActiveRecursively(true);
		m_Title.gameObject.SetActiveRecursively(true);
	}
}
