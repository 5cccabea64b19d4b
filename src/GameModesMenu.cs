/*
 * Mode picker whose panels are sequenced by a GameModeStates machine ticked in Update. FadeIn or
 * FadeInWithDifficulty starts the root animation. Update waits for that clip to end and then plays
 * the In clip of the mode panel or the difficulty panel. Choosing endless moves from the mode
 * panel to the difficulty panel, and back reverses this. The endless lock symbol and label follow
 * purchase status at Start, on FadeIn and on the purchase event. A difficulty choice stores the
 * endless city and stage on the player singleton and closes the iris.
 */
using UnityEngine;
using System;

public class GameModesMenu : MenuBase
{
    /// <summary>
    /// Stays Undefined until FadeIn or FadeInWithDifficulty sets a starting state.
    /// </summary>
    private GameModeStates state = GameModeStates.Undefined;
    private MainMenu m_MainMenu;
    private bool m_LoadEndless = false;
    public Animation gameModeAnimation;
    public Animation endlessDifficultyAnimation;

    /// <summary>
    /// Unlike the end screen's check, this does not null-check m_RootAnimation; PlayerInput ignores
    /// all input while it is true.
    /// </summary>
    bool m_IsAnimating {
        get {
            return m_RootAnimation.isPlaying ||
                ( m_MainMenu != null &&  m_MainMenu.m_StageSelectScript.m_RootAnimation.isPlaying );
        }
    }

    [SerializeField]
    private Transform m_backButton;
    [SerializeField]
    private GameObject m_endlessModeLockSymbol;

    [SerializeField]
    private TextMesh m_endlessModeLockText;

    // Use this for initialization
    public void Start()
    {
        // Removing the handler before adding it keeps a repeated Start from subscribing twice.
        PurchaseSystemBase.ItemPurchased -= PurchaseSystemBase_ItemPurchased;
        PurchaseSystemBase.ItemPurchased += PurchaseSystemBase_ItemPurchased;

        GameObject mainmenu = GameObject.FindWithTag("MainMenu");

        if (mainmenu != null)
        {
            m_MainMenu = (MainMenu)mainmenu.GetComponent(typeof(MainMenu));

            Debug.Log("SetGameMode");
            m_MainMenu.m_GameModesScript = this;

            if (m_MainMenu.m_GameModesScript == null)
            {
                Debug.Log("GameMode is null");
            }

            // The secondary camera is switched off only when the main menu was found.
            m_SecondaryCam.gameObject.active = false;
        }

        // Without the full version the lock is shown with the unlock label; otherwise the endless
        // mode label is shown.
        if (!AppInfoService.HasPurchasedFullVersion)
        {
            m_endlessModeLockSymbol.active = true;
            m_endlessModeLockText.text = CH_LocaHelper.Tr("btn_unlockfullgame", "*unlock*");
        }
        else
        {
            m_endlessModeLockSymbol.active = false;
            m_endlessModeLockText.text = CH_LocaHelper.Tr("btn_feedingfrenzy", "*feeding frenzy*");
        }

        MoveButtonsOutIfNecessary();
    }

    private void MoveButtonsOutIfNecessary()
    {
        // Always places the back button at y 9999.9, out of view, whatever the state.
        m_backButton.position = new Vector3(0, 9999.9f, 0);
    }

    public void PurchaseSystemBase_ItemPurchased(PurchaseArgs obj)
    {
        // Only the full-version unlock item changes the button; other purchases are ignored.
        if (obj.m_PurchasedItem.Equals(PurchaseSystemMgr.GetPurchaseSystem().GetConfig().GetFullVersionContentUnlockItemId()))
        {
            // Checks both references before updating the lock display.
            if (m_endlessModeLockSymbol != null && m_endlessModeLockText != null)
            {
                m_endlessModeLockSymbol.active = false;
                m_endlessModeLockText.text = CH_LocaHelper.Tr("btn_feedingfrenzy", "*feeding frenzy*");
            }
        }
    }

    // Update is called once per frame
    public void Update()
    {
        switch (state)
        {
            // The mode panel comes in only after the root slide has finished.
            case GameModeStates.MainIn:
                if(!m_RootAnimation.isPlaying)
                {
                    gameModeAnimation.Play("In");
                    state = GameModeStates.GameModeIn;
                }
                break;          
            // Entered from FadeInWithDifficulty, which goes straight to the difficulty panel.
            case GameModeStates.MainInWithDifficulty:
                if (!m_RootAnimation.isPlaying)
                {
                    endlessDifficultyAnimation.Play("In");
                    state = GameModeStates.DifficultyIn;
                }
                break;
            // After the mode panel leaves, the difficulty panel comes in.
            case GameModeStates.GameModeOut:
                if (!gameModeAnimation.isPlaying)
                {
                    endlessDifficultyAnimation.Play("In");
                    state = GameModeStates.DifficultyIn;
                }
                break;
            // After the difficulty panel leaves, the mode panel returns.
            case GameModeStates.DifficultyOut:
                if (!endlessDifficultyAnimation.isPlaying)
                {
                    gameModeAnimation.Play("In");
                    state = GameModeStates.GameModeIn;
                }
                break;
            default:
                break;
        }

        if (Input.GetKeyDown(KeyCode.Escape) && m_MainMenu != null)
        {
            // Escape on this menu with no popup or statistics open acts as back. With statistics
            // open it also sends back. On the main menu it quits the application.
            if (m_MainMenu.m_CurrentMenuState == MenuState.GameModes && !Runner.Instance.m_PurchasePopup.IsOpen && !m_MainMenu.m_StatisticsScript.IsActive())
            {
                PlayerInput("back");
            }
            else if (m_MainMenu.m_StatisticsScript.IsActive())
            {
                PlayerInput("back");
            }
            else if (m_MainMenu.m_CurrentMenuState == MenuState.MainMenu && !Runner.Instance.m_PurchasePopup.IsOpen && !m_MainMenu.m_StatisticsScript.IsActive())
            {
                Debug.Log("quit");
                Application.Quit();
            }
        }
    }

    public override void PlayerInput(string param)
    {
        if (m_IsAnimating)
            return;

        switch (param.ToLower())
        {
            case "back":
                switch (state)
                {
                    // Back from the mode panel plays Out and returns to the main menu; state stays
                    // GameModeIn until the next FadeIn.
                    case GameModeStates.GameModeIn:
                        gameModeAnimation.Play("Out");

                        if (m_MainMenu != null)
                            m_MainMenu.InitState(MenuState.MainMenu);

                        break;
                    // Back from the difficulty panel enters DifficultyOut, and Update then brings
                    // the mode panel back.
                    case GameModeStates.DifficultyIn:
                        endlessDifficultyAnimation.Play("Out");
                        state = GameModeStates.DifficultyOut;
                        break;
                }
                break;
            case "worldrampage": // story mode
                
                if (m_MainMenu != null)
                    m_MainMenu.InitState(MenuState.StageSelect);
                break;
            case "feedingfrenzy":
                // Moves on to the difficulty panel only when full content is available; otherwise
                // it opens the purchase popup.
                if (AppInfoService.IsFullContentAvailable())
                {
                    gameModeAnimation.Play("Out");
                    state = GameModeStates.GameModeOut;
                }
                else
                {
                    Runner.Instance.m_PurchasePopup.FadeIn();
                }
                break;
            // The difficulty name becomes the stage name passed to StartEndless.
            case "easy":
                StartEndless("easy");
                break;
            case "normal":
                StartEndless("normal");
                break;
            case "comingsoon":
                break;
            case "purchasebanner":
                Runner.Instance.m_PurchasePopup.FadeIn();
                break;    
            default:
                break;
        }
    }

    private void StartEndless(string stage)
    {

        // Does nothing when no main menu was found.
        if (m_MainMenu != null)
        {
            // Endless runs use the fixed city "endless" with "easy" or "normal" as the stage.
            SingletonPlayer.Instance.m_SelectedCity = "endless";
            SingletonPlayer.Instance.m_SelectedStage = stage;

            // Passes whether the "first_start" key exists in PlayerPrefs.
            Runner.Instance.CloseIrisForMenu(PlayerPrefs.HasKey("first_start"));
        }
    }

    /// <summary>
    /// Plays the placement clips and skips the mode panel, so Update shows the difficulty panel
    /// directly; m_MainMenu must already be set.
    /// </summary>
    public void FadeInWithDifficulty()
    {
        m_RootAnimation.Play("Placement0");
        m_MainMenu.m_RootAnimation.Play("Placement+16");
        state = GameModeStates.MainInWithDifficulty;
    }

    internal override void FadeIn(string parameter)
    {
        if (m_RootAnimation != null && m_RootAnimation["InRight"] != null)
            m_RootAnimation.Play("InRight");

        // Resetting to MainIn makes Update bring the mode panel in once the root slide ends.
        state = GameModeStates.MainIn;
        // Refreshes the lock display on each showing, because purchase status may have changed
        // since Start.
        if (!AppInfoService.HasPurchasedFullVersion)
        {
            m_endlessModeLockSymbol.active = true;
            m_endlessModeLockText.text = CH_LocaHelper.Tr("btn_unlockfullgame", "*unlock*");
        }
        else
        {
            m_endlessModeLockSymbol.active = false;
            m_endlessModeLockText.text = CH_LocaHelper.Tr("btn_feedingfrenzy", "*feeding frenzy*");
        }
    }

    internal override void FadeOut(string parameter)
    {

        if (m_RootAnimation != null && m_RootAnimation["OutRight"] != null)
            m_RootAnimation.Play("OutRight");
    }
}

/// <summary>
/// MainIn states wait for the root animation, In states mean a panel is shown, and Out states mean
/// a panel is leaving.
/// </summary>
public enum GameModeStates
{
    Undefined,
    MainIn,
    GameModeIn,
    GameModeOut,
    MainInWithDifficulty,
    DifficultyIn,
    DifficultyOut
}
