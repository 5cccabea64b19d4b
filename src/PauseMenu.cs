/*
 * The in-game pause overlay. FadeIn sets the pause flag and plays three pole In clips, FadeOut
 * plays their Out clips, and PlayerInput resumes, restarts or quits the stage through the game
 * controller and shared singletons.
 */
using UnityEngine;
using System;

public class PauseMenu: MenuBase
{
	public Animation m_PoleLeftAnim;
	public Animation m_PoleRightAnim;
	public Animation m_PoleCenterAnim;
	
	public ZillaController m_ZillaController;
	
	private bool m_PauseGame = false;
	private bool m_bMenuLoading = false;

	/// <summary>
	/// True while the root clip or any pole clip is still playing.
	/// </summary>
	internal bool m_IsAnimating
	{
		get
		{
			if (m_RootAnimation.isPlaying || m_PoleLeftAnim.isPlaying || m_PoleRightAnim.isPlaying || m_PoleCenterAnim.isPlaying)
			{
				return true;
			}
			return false;
		}
	}
		
	private void Start()
	{
		
	}
	
	private void Update()
	{
		// The scene switch waits for Runner to finish loading. Clearing both flags first makes the
		// load request happen only once.
		if (m_bMenuLoading && !Runner.Instance.m_IsLoading)
		{
			m_bMenuLoading = false;
			m_PauseGame = false;
			Application.LoadLevel("LoadingScreen");
		}
	}
	
    internal override void FadeIn (string parameter)
	{
		m_PauseGame = true;
		
		m_PoleLeftAnim["In"].time = m_PoleLeftAnim["In"].length;
		m_PoleRightAnim["In"].time = m_PoleRightAnim["In"].length;
		m_PoleCenterAnim["In"].time = m_PoleCenterAnim["In"].length;
		
		m_PoleLeftAnim.Play ("In");
		m_PoleRightAnim.Play ("In");
		m_PoleCenterAnim.Play ("In");
	}
	
	internal override void FadeOut (string parameter)
	{
		m_PoleLeftAnim.Play ("Out");
		m_PoleRightAnim.Play ("Out");
		m_PoleCenterAnim.Play ("Out");
	}
	
	public override void PlayerInput (string param)
	{
		switch (param.ToLower())
		{
			case "quit":
				// Found by object name, unlike the serialized controller used by the other
				// commands. Sound and statistics are reset and the time scale is set back to 1
				// before the stage is quit.
				var zillaControl = (ZillaController)GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController));
				zillaControl.ResetSoundManager();
				SoundManager.Instance.SwitchToMenuMusic();
				SingletonPlayer.Instance.ResetVolatileStatistics();
				Time.timeScale = 1;
				zillaControl.QuitStage();
				FadeOut(string.Empty);
				break;
			case "continue":
				m_ZillaController.UnpauseGame();
				FadeOut(string.Empty);
				m_PauseGame = true;
				break;
			case "restart":
				
				m_ZillaController.DeleteStatsForNextRun();
				m_ZillaController.ResetSoundManager();
				SingletonPlayer.Instance.ResetVolatileStatistics();
				// Stats and sound are reset before the iris closes for the restart.
				Runner.Instance.CloseIrisForIngameAndRestartGame();
				
				FadeOut(string.Empty);
				Time.timeScale = 1;
				break;
			default:
				// Unrecognized commands are logged and change nothing.
				Debug.LogWarning("dindt recongnize param: " + param);
				return;
		}
	}
}
