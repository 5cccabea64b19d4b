/*
 * Victory screen that registers itself with the main menu on Start and then hides. FadeIn
 * activates it and plays the In clips. Continue or Escape calls FadeOut, which plays the Out clips
 * and sets a flag. Update hides the object only once none of the watched animations are playing.
 */
using UnityEngine;

public class EndScreenMenu : MenuBase 
{
	private MainMenu m_MainMenu;
	public Animation m_ZillaAnim; 
	private bool m_DeactivateAfterAnim = false;

	/// <summary>
	/// True while this menu's root, the stage-select root or the Zilla animation plays; input is
	/// ignored and hiding waits during that time.
	/// </summary>
	internal bool m_IsAnimating {
		get {
			return ( m_RootAnimation != null && m_RootAnimation.isPlaying ) ||
				( m_MainMenu != null && m_MainMenu.m_StageSelectScript.m_RootAnimation.isPlaying ) ||
				( m_ZillaAnim != null && m_ZillaAnim.isPlaying );
		}
	}


	public void Start() {
		GameObject mainmenu = GameObject.FindWithTag( "MainMenu" );
		
		if( mainmenu != null ) {
			m_MainMenu = (MainMenu)mainmenu.GetComponent( typeof( MainMenu ) );
			m_MainMenu.m_EndScreenMenuScript = this;
			
			if( m_SecondaryCam != null ) 
				m_SecondaryCam.gameObject.active = false;
		}
	
		// Starts hidden until FadeIn turns it back on.
		gameObject.SetActiveRecursively( false );
	}
	
	// Update is called once per frame
	public void Update() {
		// Waits for every animation to finish, because hiding earlier would cut the Out clips
		// short.
		if( m_DeactivateAfterAnim && !m_IsAnimating ) {
			m_DeactivateAfterAnim = false;
			gameObject.SetActiveRecursively( false );
		}
		
		if( Input.GetKeyDown( KeyCode.Escape ) )
			PlayerInput( "game_won_continue" );
		
	}
	
	
	
	
	public override void PlayerInput( string param ) {
		if( m_IsAnimating ) 
			return;
	
		switch( param.ToLower() ) {			
			case "game_won_continue" :
				
	
				// Reaches FadeOut through the main menu's reference, so nothing happens if Start
				// found no main menu.
				if( m_MainMenu && m_MainMenu.m_EndScreenMenuScript != null )
					m_MainMenu.m_EndScreenMenuScript.FadeOut( string.Empty );		
				
				break;			
				
			default:
				break;
		}	
	}

	
	
	
	internal override void FadeIn( string parameter ) { 
		gameObject.SetActiveRecursively( true );
		if( m_RootAnimation != null && m_RootAnimation["InRight"] != null ) 
			m_RootAnimation.Play( "InRight" );
		
		if( m_ZillaAnim != null && m_ZillaAnim["In"] != null ) 
			m_ZillaAnim.Play( "In" );
	} 
	
	internal override void FadeOut( string parameter ) { 
	
		
		
		if( m_RootAnimation != null && m_RootAnimation["OutRight"] != null ) 
			m_RootAnimation.Play( "OutRight" );	
		
		if( m_ZillaAnim != null && m_ZillaAnim["Out"] != null ) 
			m_ZillaAnim.Play( "Out" );		
		
		// Update picks up this flag and deactivates the screen after the Out clips end.
		m_DeactivateAfterAnim = true;
	}
}
