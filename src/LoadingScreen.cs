using UnityEngine;

/// <summary>
/// Splash/loading screen of the menu scene (tag "LoadingScreen"). The scene comes in whole, so the
/// menu counts as loaded once MainMenu.Start has registered itself here and one more frame has run
/// (all menus have then registered). Without a menu state to load (first start, language change)
/// it then starts the main menu.
/// </summary>
public class LoadingScreen : MenuBase
{
	internal MainMenu m_MainMenu;
	internal bool m_MenuLoadingCompleted = false;

	private bool m_FramePassed = false;
	private Vector3 m_RootStartPosition;

	public void Start()
	{
		m_RootStartPosition = m_Root.position;
	}

	public void Update()
	{
		if (m_MenuLoadingCompleted || m_MainMenu == null)
		{
			return;
		}
		if (!m_FramePassed)
		{
			m_FramePassed = true;
			return;
		}

		m_MenuLoadingCompleted = true;
		Debug.Log("menu loaded");
		if (SingletonPlayer.Instance.m_MenuStateToLoad == MenuState.Unknown)
		{
			m_MainMenu.InitGame();
		}
	}

	public override void PlayerInput(string param)
	{
		Debug.LogWarning("loading screen has no input: " + param);
	}

	/// <summary>
	/// Shows the splash again (leaving the splash state moves m_Root aside).
	/// </summary>
	internal override void FadeIn(string parameter)
	{
		m_Root.position = m_RootStartPosition;
		SetActive(true);
	}
}
