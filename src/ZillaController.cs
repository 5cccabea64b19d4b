/*
 * Drives the player character for a running level: it moves it right at a speed that grows over
 * time, and handles jumping, double jumping and roaring from on-screen buttons. It also runs timed
 * power-ups, the loss of tail pieces, falling and respawning, the swim segments at a level's start
 * and end, the scored tail animation at the level's end, the game-over time-scale ramp and
 * pausing. OnEnable reads the stage or carried-over endless settings and places the character in
 * the swim state with its buttons hidden. StartGame then unpauses, and Update works each frame
 * through fixed branches in order: menu loading, pause, game over, death timer, then normal play.
 * At the end of a run, LevelEndedSwitchToStageMenu records statistics and highscores and sets a
 * static flag that makes later Updates wait for the loader before the loading screen is opened.
 * While paused on a device, touches are ray-cast against buttons and turned into enter, up and
 * leave calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// ============================================================================
// ============================================================================
public class ZillaController : MonoBehaviour
{
	// ------------------------------------------------------------------------
	// ------------------------------------------------------------------------
	public bool			animateAlpha = false;
	/// <summary>
	/// Time.time taken in OnEnable; the stats code adds the whole seconds elapsed since then to
	/// gameTimePlayed.
	/// </summary>
	private float 		startTime;
    float jumpActDuration;
	/// <summary>
	/// In endless mode gameTimePlayed and distance start from the values saved in PlayerPrefs, so
	/// they add up across chapters.
	/// </summary>
	int gameTimePlayed;
	int distance;
	public float		roatActTime;
	// ------------------------------------------------------------------------
	// ------------------------------------------------------------------------
	public				GUIText	 speedDebugText;

	// ------------------------------------------------------------------------
	// ------------------------------------------------------------------------
	private float		playerDiedTimer;
	/// <summary>
	/// Set by LoseLife when no tail is left; Update then counts playerDiedTimer down and calls
	/// PlayerDied(true) once it reaches zero.
	/// </summary>
	private	bool		playerDied = false;
	public	ZillaInputController	 jumpButton;
	public	ZillaInputController roarButton;
	public	ZillaInputController pauseButton;

	//ParalaxBackground
	public ParalaxLayer paralaxClouds;
	public ParalaxLayer paralayCity;
	
	// ------------------------------------------------------------------------
	// ------------------------------------------------------------------------
	private Vector3 newLevelTriggerPos;
	private Vector3 replacePierTriggerPosition;

	private Vector3 leaveSwimTriggerPosition;
	
	// ------------------------------------------------------------------------
	// ------------------------------------------------------------------------
	private GameObject	roarObject;
	
	// ------------------------------------------------------------------------
	private float		groundFlagTime;

	/// <summary>
	/// Starts true, so Update handles only pause input until StartGame clears it.
	/// </summary>
	private bool paused = true;

	public Animation		gameOverTextAnimation;
	
	// ------------------------------------------------------------------------
	List<Vector3> RespawnPoints = new List<Vector3>();

	/// <summary>
	/// Amount added to Time.timeScale per scaled second while the game-over effect runs: negative
	/// while slowing down, positive while recovering.
	/// </summary>
	private float zeitlupenfaktor=-1;

	private MenuState nextState;
	private Transform					thisTransform;
	private CharacterController character;
	/// <summary>
	/// Only y is used: jump or gravity speed, added to the horizontal movement each frame and
	/// zeroed whenever the character ends a Move grounded.
	/// </summary>
	private Vector3 velocity;
    private bool jumpActive;
    /// <summary>
    /// Grounded state used for jump logic; unlike character.isGrounded it stays true briefly after
    /// leaving the ground and is cleared at once by Jump.
    /// </summary>
    private bool groundFlag;
    private bool canJump = true;
    private bool canDoubleJump = true;
    private bool roarFree = true;
    /// <summary>
    /// tryToRespawn covers the whole fall-and-return sequence; respawned becomes true once MoveUp
    /// has placed the character and RespawnUp is playing.
    /// </summary>
    private bool tryToRespawn;
    private bool respawned;
	/// <summary>
	/// swimStateEnabled makes Update only move the character horizontally; enterSwimState and
	/// leaveSwimState choose which swim animation Update waits on.
	/// </summary>
	private bool swimStateEnabled = true;
	private bool enterSwimState;
	private bool leaveSwimState;
	private bool startPointSet;
	/// <summary>
	/// Camera offset passed to SmoothFollow2D: x follows speed directly and y is smoothed towards a
	/// target by SmoothDamp using offVelocity.
	/// </summary>
	private Vector2 currentOff = Vector2.zero;
	private Vector2 offVelocity = Vector2.zero;

	/// <summary>
	/// Toggled from the cheat GUI; while set, LoseLife keeps the tail count but still grants the
	/// damage invulnerability.
	/// </summary>
	private bool invulCheat;
	private bool flyEnabled;
	private bool invulvEnabled;
	private bool chilliEnabled;
	/// <summary>
	/// Tracks the SizeUp/SizeDown state so PlayPowerUpAnim plays each size change once, and selects
	/// the godzillaRoarClips when roaring.
	/// </summary>
	private bool sizeUp;
	/// <summary>
	/// World y below which a frame counts as a fall into a gap; SetLowerDeathEnd also passes it to
	/// the follow camera.
	/// </summary>
	public float lowerDeathEnd = -12f;
	/// <summary>
	/// Guards the water-out effect so it fires once per leave-swim animation.
	/// </summary>
	private bool emitted = false;
	private float swimHeight = 0;
	public ParticleEmitter crashEmitter;
	private Animation powerUpAnim;
	
	// ------------------------------------------------------------------------
	private float		flyTime;
	// ------------------------------------------------------------------------
	private float		invulvTime;
	// ------------------------------------------------------------------------
	private float		chilliTime;
	/// <summary>
	/// Seconds spent off the ground in the current jump; maxAirTime keeps the largest value for the
	/// run and is saved in SaveLevelHighscore.
	/// </summary>
	private float		airTime;
	private float		maxAirTime;
	public	Animation	tailAnim;
	// ------------------------------------------------------------------------

	public AudioClip[] grumbleClips;
	public AudioClip[] roarClips;
	public AudioClip[] jumpClips;
	public AudioClip[] chilliRoarClips;
	public AudioClip[] godzillaRoarClips;
	public AudioClip gameOverClip;
	public AudioClip waterSplash;
	
	public Transform mainRoot;
	public Transform mainCamera;
	public Transform soundManager;
	
	public Animation crashBubble;
	
	/// <summary>
	/// Set once a power-up's end blink has started, so the blink is not restarted on every later
	/// frame; each power-up setter clears it.
	/// </summary>
	bool powerUpFadeOutEnabled = false;
	
	GameObject startPoint;
	/// <summary>
	/// Remaining tail pieces, 0 to 3; it also tells LateUpdate how many tails to update and indexes
	/// the tail that is lost next.
	/// </summary>
	int life;
    ZillaAnimator zillaAnimator;
    Animation anim;

    public GameObject lastLifeObject;

    /// <summary>
    /// Debounce for the pause button: set on pausing and unpausing, cleared only once the button is
    /// released, so one held press toggles only once.
    /// </summary>
    bool pauseStillPressed = false;

    private AnimateColor animateColorScript = null;

    /// <summary>
    /// Tail pieces 1 to 3; LoseLife and the level-end sequence use them from index 2 down to 0.
    /// </summary>
    TailScript[]	tails;

    // ------------------------------------------------------------------------
    public ScoreGUIScript scoreScript;

    SmoothFollow2D followCamScript;
    public ChallangeScript challengeScript;

    // ------------------------------------------------------------------------
    Vector3	movement;
    public float jumpMinSpeed = 12;
    public float jumpMaxSpeed = 20;
    public float jumpPushDuration = 0.5f;
    public float gravity = 10;
    public float pushPower = 10;
    /// <summary>
    /// Last upward speed computed by Jump.
    /// </summary>
    float jumpPower;
    public float movementSpeed = 10;
    public float speedIncreaseTime = 10;
    public float speedIncreaseFactor = 1;
    /// <summary>
    /// Seconds gathered towards the next speed step; Update takes speedIncreaseTime away per step
    /// and keeps the remainder.
    /// </summary>
    public float actSpeedIncreaseTime = 1;

    /// <summary>
    /// Counts down every normal-play frame; a roar can start only at or below zero, and the roar
    /// object stays shown until it drops to roarDuration.
    /// </summary>
    public float roarCooldown = 0.5f;
    public float roarDuration = 0.25f;
    public float roarSize = 1;
    Ray ray;
    RaycastHit hit;

    public GameObject chilliRoarObject;

	LandmarkScript landmarkScript;

	/// <summary>
	/// Static, so the pending move to the loading screen survives while this object is reused or
	/// replaced; Update does nothing else while it is set.
	/// </summary>
	static bool m_bStageMenuLoading = false;


	GameObject wings;

	
	public PauseMenu m_PauseMenu;
	private bool m_PauseMenuActive = false;
	/// <summary>
	/// Score granted for the next remaining tail in the non-endless level end; reset to 1000 and
	/// raised by 1000 per tail, giving 1000, 2000 and 3000.
	/// </summary>
	private ulong tailBonus = 1000;

    private Transform zillaSize;
    private Transform zillaObj;

    public ParticleEmitter chilliFX;
    public ParticleEmitter wingFX;
    public ParticleEmitter waterInFX;
    public ParticleEmitter waterOutFX;

    /// <summary>
    /// True while the game-over time-scale ramp runs; Update then skips all normal play.
    /// </summary>
    bool zeitlupeneffekt;
    string bundleVersionString = null;
    public float chapterStartHeight;

    /// <summary>
    /// The level-end sequence is a state machine in Update: m_bLevelEndAnimation switches it on,
    /// levelEndPhase is the current step and levelendAnimationTimer the first delay.
    /// </summary>
    private bool m_bLevelEndAnimation;
    private float levelendAnimationTimer;
    private LevelEndPhase levelEndPhase;
    public AudioClip tailGrow;
    public AudioClip[] multiplierSFX;
    public Animation inGameIris;

    bool showCrossOverScreen;
    public TextMesh m_JumpButtonText;
    public TextMesh m_RoarButtonText;
    /// <summary>
    /// Index into multiplierSFX, raised once for each tail scored in the level-end sequence.
    /// </summary>
    int multiIndex;
    private bool m_Pressed;
    public Camera m_Cam;
    public Color startColor = Color.white;
    public Color endColor = Color.white;
    public float blinkTime = 0.2f;
    public float blinkDuration = 1f;
    private bool UseParameterSettings = true;
    /// <summary>
    /// Static tail counter kept in step with life for achievement tracking; reset to 3 at start and
    /// when tails regrow.
    /// </summary>
    internal static int m_lifeCounterForAchievement = 0;
    

	public void Awake()
	{
		// OnGUI here uses only GUI.Button with fixed rects, so the GUILayout pass is turned off.
		useGUILayout = false;
	}
		
	
    /// <summary>
    /// Moves the sound manager back under MainRoot after OnEnable parented it to the camera rig.
    /// </summary>
    public void ResetSoundManager()
    {
        soundManager.parent = mainRoot;
    }

	public void OnEnable()
	{
		// Cleared at the start of every run; SaveLevelHighscore writes it again only if no roar
		// was used.
		if (PlayerPrefs.HasKey("roarFree"))
		{
			PlayerPrefs.DeleteKey("roarFree");
		}

		if (Runner.Instance == null)
		{
			Debug.LogError("runner instance is null");
		}

		Runner.Instance.HideCrossOverScreen();		
        // Caches the components and child transforms that the rest of the class uses without null
        // checks.
        zillaAnimator = (ZillaAnimator)gameObject.GetComponentInChildren(typeof(ZillaAnimator));
		thisTransform = gameObject.transform;
        zillaSize = thisTransform.Find("ZillaSize");
        Transform ZillaObj = zillaSize.Find("Zilla");
        zillaObj = ZillaObj;
		anim = (Animation)ZillaObj.GetComponent(typeof(Animation));
		character = (CharacterController)gameObject.GetComponent(typeof(CharacterController));
        roarObject = ZillaObj.Find("Roar").gameObject;
		// The roar object starts hidden; Update shows it for the visible part of each roar.
		roarObject.SetActiveRecursively(false);
        animateColorScript = (AnimateColor)gameObject.GetComponent(typeof(AnimateColor));
        animateColorScript.StopAndReset();
		
		// The spawn point may not exist yet; Update looks for it again while in the swim state.
		startPoint = GameObject.Find("SpawnPoint");
		if(startPoint != null)
			thisTransform.position = startPoint.transform.position;

		
		wings = GameObject.Find("WingAnchor");
		wings.SetActiveRecursively(false);
		powerUpAnim = (Animation) zillaSize.GetComponent(typeof(Animation));
		
		// A value of 1 in "handed" swaps the screen positions of the jump and roar buttons.
		if (PlayerPrefs.GetInt("handed") == 1) // left
		{
			Vector3 temp = jumpButton.GetPosition();
			jumpButton.SetPosition(roarButton.GetPosition());
			roarButton.SetPosition(temp);
		}

		landmarkScript = (LandmarkScript) gameObject.GetComponent(typeof(LandmarkScript));
		landmarkScript.Init();

		// Cached here, and fetched again by AdjustCameraFoV each time it runs.
		followCamScript = (SmoothFollow2D) Camera.main.transform.GetComponent(typeof(SmoothFollow2D));

		startTime = Time.time;
		canJump = true;

        mainRoot = GameObject.Find("MainRoot").transform;
		mainCamera = GameObject.Find("ZillaControl").transform;
        soundManager = GameObject.Find("SoundManager").transform;
        // Parenting the sound manager to the camera rig at local zero makes it follow the view.
        soundManager.parent = mainCamera;
        soundManager.localPosition = Vector3.zero;

        // These jump and gravity values replace whatever the inspector held, so the fields'
        // initial values have no effect once enabled.
        jumpMinSpeed = 5;
        jumpMaxSpeed = 17;
        jumpPushDuration = 0.2f;
        gravity = 50;
        pushPower = 12f;

		// An endless chapter continues the previous one: multiplier, score, time, distance and max
		// combo are restored from the values WriteStatsForNextRun saved.
		if (SingletonPlayer.Instance.m_SelectedCity == "endless")
		{
            scoreScript.SetMultiplier((ulong)PlayerPrefs.GetInt("end_multiplier", 1));
            scoreScript.SetScore((ulong)PlayerPrefs.GetInt("end_score", 0));
            gameTimePlayed = PlayerPrefs.GetInt("end_time", 0);
            distance = PlayerPrefs.GetInt("end_distance", 0);
            scoreScript.SetMaxCombo((ulong)PlayerPrefs.GetInt("end_max_combo", 0));
            StartUpGameScript skript = (StartUpGameScript)GameObject.Find("StartUp").GetComponent(typeof(StartUpGameScript));
            
            // The "normal" endless variant gains speed every 1.5 s, or every 3 s for substage
            // counts 6 to 10; the other variant gains every 6 s and keeps its buttons always
            // visible.
            if (SingletonPlayer.Instance.m_SelectedStage == "normal")
            {
                movementSpeed = PlayerPrefs.GetFloat("end_speed", 6f);
                speedIncreaseTime = 1.5f;
                speedIncreaseFactor = 0.1f;

                if (skript.GetSubStageCount() >= 6 && skript.GetSubStageCount() <= 10)
                {
                    speedIncreaseTime = 3f;
                }                
            }
            else
            {

                jumpButton.SetAlwaysVisible(true);
                roarButton.SetAlwaysVisible(true);

                movementSpeed = PlayerPrefs.GetFloat("end_speed", 5f);
                speedIncreaseTime = 6f;
                speedIncreaseFactor = 0.1f;
            }

            // Each chapter starts between the last chapter's start and end speeds: with start 10
            // and end 20 it begins at 20 - 10 * 0.5 = 15, or 20 - 10 * 0.65 = 13.5 for "easy" from
            // substage 7 on.
            if (PlayerPrefs.HasKey("end_start_speed_chapter") && PlayerPrefs.HasKey("end_end_speed_chapter"))
            {
                float startSpeedChapter = PlayerPrefs.GetFloat("end_start_speed_chapter");
                float endSpeedChapter = PlayerPrefs.GetFloat("end_end_speed_chapter");

                if (SingletonPlayer.Instance.m_SelectedStage == "easy" && skript.GetSubStageCount() >= 7)
                {
                    movementSpeed = endSpeedChapter - ((endSpeedChapter - startSpeedChapter) * 0.65f);
                }
                else
                {

                    movementSpeed = endSpeedChapter - ((endSpeedChapter - startSpeedChapter) * 0.5f);
                }
            }
            else
            {
                Debug.LogError("PlayerPrefs not found");
            }

            // Saves this chapter's starting speed so the next chapter can interpolate from it.
            PlayerPrefs.SetFloat("end_start_speed_chapter", movementSpeed);
		}
		else
		{
			int cityIndex = StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity);
            // The stage name's characters at positions 5 and 6 give a one-based number, so
            // "stage02" becomes 2 and then index 1.
            int stageIndex = Convert.ToInt32(SingletonPlayer.Instance.m_SelectedStage.Substring(5, 2));
		    stageIndex = stageIndex - 1;

		    // The first stage of the first city keeps both buttons always visible.
		    if (cityIndex == 0 && stageIndex == 0) {
		        jumpButton.SetAlwaysVisible(true);
		        roarButton.SetAlwaysVisible(true);
		    }
			movementSpeed = StageConfig.Instance.GetSpeed(cityIndex, stageIndex);
			speedIncreaseTime = StageConfig.Instance.GetSpeedIncreaseTime(cityIndex, stageIndex);
			speedIncreaseFactor = StageConfig.Instance.GetSpeedIncreaseValue(cityIndex, stageIndex);

            landmarkScript.SwitchToLandmark(cityIndex);
		}

        // Roar timing set here; each roar press in Update sets the cooldown and duration again.
        roarDuration = 0.3f;
        roarCooldown = 0.6f;
        roarSize = 1.0f;
        roarObject.transform.localScale = new Vector3(roarSize, roarSize, 1);

		// Fixed at three tails, matching the starting life count.
		tails = new TailScript[3];
		tails[0] = (TailScript) GameObject.Find("Tail1").GetComponent(typeof(TailScript));
		tails[1] = (TailScript) GameObject.Find("Tail2").GetComponent(typeof(TailScript));
		tails[2] = (TailScript) GameObject.Find("Tail3").GetComponent(typeof(TailScript));

		life = 3;
        m_lifeCounterForAchievement = 3;

		// Every run starts swimming at swimHeight with the swim visuals and the tail swim loop;
		// LeaveSwimState later moves it onto land.
		swimStateEnabled = true;
		enterSwimState = true;		
		tailAnim.Stop();
		tailAnim.clip = tailAnim["Swim"].clip;
		tailAnim.Rewind();
		tailAnim.Play();
		Vector3 tmpPos = thisTransform.position;
		tmpPos.y = swimHeight;
		thisTransform.position = tmpPos;
		SetSwimStateTextures(true);

		// Buttons stay hidden until the leave-swim animation finishes in Update.
		jumpButton.Hide();
		roarButton.Hide();
		pauseButton.Hide();

		// Trigger x values far to the right keep the position checks from firing until the level
		// sets real positions.
		newLevelTriggerPos = new Vector3(99999, 0, 0);
		replacePierTriggerPosition = new Vector3(99999,0,0);
		leaveSwimTriggerPosition = new Vector3(99999,0,0);

		AdjustCameraFoV();
	}

	
	// ------------------------------------------------------------------------
	public void LateUpdate()
	{
		// Set the tails
		for (int i = 0; i < life; ++i)
		{
			// Only the tails still attached are updated; lost ones stop at index life.
			tails[i].MyUpdate();
		}
	}
	
	// ------------------------------------------------------------------------
	public Vector3 GetVelocity()
	{
		return velocity;
	}

    public void OnEndGame()
    {
        enabled = false;
    }

    public void SetLeaveSwimTriggerPosition(Vector3 pos)
	{
		leaveSwimTriggerPosition = pos;
	}
	public void SetReplacePierTriggerPosition(Vector3 pos)
	{
		replacePierTriggerPosition = pos;
	}

	public void AdjustOffset(Vector2 target)
	{
		// During a respawn both the current offset and the target are zeroed, so the camera has no
		// vertical lead.
		if (tryToRespawn || respawned)
		{
			target = Vector2.zero;
			currentOff = Vector2.zero;
		}

		// The x lead depends only on speed: at speed 8 it is -3, at speed 16 it is -6.
		currentOff.x = -movementSpeed * 0.375f;
		// The vertical offset eases towards the target over about 0.3 s instead of jumping to it.
		currentOff.y = Mathf.SmoothDamp(currentOff.y, target.y, ref offVelocity.y, 0.3f);

		followCamScript.SetMovementOffset(currentOff);
	}

	public void DeleteStatsForNextRun()
	{
        Runner.Instance.DeleteEndlessProgress();
	}
	
	/// <summary>
	/// Saves speed, multiplier, substage count, score, time, distance and max combo so OnEnable can
	/// continue the next endless chapter from them.
	/// </summary>
	void WriteStatsForNextRun()
	{
        StartUpGameScript skript = (StartUpGameScript)GameObject.Find("StartUp").GetComponent(typeof(StartUpGameScript));

		PlayerPrefs.SetFloat("end_end_speed_chapter", movementSpeed);
		PlayerPrefs.SetFloat("end_speed", movementSpeed);
		PlayerPrefs.SetInt("end_multiplier", scoreScript.GetMultiplier());
        PlayerPrefs.SetInt("end_substage_count", skript.GetSubStageCount());
        PlayerPrefs.SetInt("end_score", (int)scoreScript.GetScore());
		// Only whole seconds are added, since the elapsed float time is cast to int.
		gameTimePlayed += (int) (Time.time - startTime);
		PlayerPrefs.SetInt("end_time", gameTimePlayed);        		
		// The cast applies to x before the multiply: at x = 10.7 this adds 10 * 3 = 30.
		distance += (int) transform.position.x * 3;
		PlayerPrefs.SetInt("end_distance", distance);
        PlayerPrefs.SetInt("end_max_combo", (int)scoreScript.GetMaxCombo());
	}
	
	/// <summary>
	/// Branches are checked in order each frame: loading, pause, game-over ramp, death timer, then
	/// normal play, where position rules, power-ups, level-end steps and movement run.
	/// </summary>
	private void Update()
	{
		// Waits until the Runner reports no load in progress before leaving for the stage menu.
		if (m_bStageMenuLoading && Runner.Instance.m_IsLoading == false)
		{
			LoadStageMenuAfterGame();
		}

		if(m_bStageMenuLoading)
		{
			return;
		}


		// While paused only the touch buttons, pause debounce and Escape are handled; Escape
		// forwards "quit" to the pause menu.
		if (paused)
		{
			// Touch ray-casting runs only outside the editor and only in this paused branch.
			if(!Application.isEditor)
			{
				UpdateIOsInput();
			}

            if (!pauseButton.pressed)
            {
                pauseStillPressed = false;
            }

		    if (Input.GetKeyDown(KeyCode.Escape))
		    {
                if (m_PauseMenu != null)
                {
                    m_PauseMenu.PlayerInput("quit");
                }
		    }
			return;
		}

		// Escape pauses only while the pause button is visible, so it does nothing during swim
		// segments or the level-end sequence.
		if (Input.GetKeyDown(KeyCode.Escape) && pauseButton != null && !pauseButton.m_Hidden)
		{
			EnablePause();
		}

		// start the leave crossing the border animation here
		if(thisTransform.position.x >= leaveSwimTriggerPosition.x)
		{		
			// Pushing the trigger 99999 further makes LeaveSwimState fire once per trigger
			// position.
			leaveSwimTriggerPosition = leaveSwimTriggerPosition + new Vector3(99999,0,0);
			LeaveSwimState();
		}


			
		// Set in the level-end sequence; once the iris animation ends, progress is saved and the
		// StartUp scene loaded for the next endless chapter.
		if(showCrossOverScreen && !inGameIris.isPlaying)
		{
			WriteStatsForNextRun();
			Runner.Instance.ShowCrossOverScreen();
            Application.LoadLevel("StartUp");
			showCrossOverScreen = false;
		}



		// The game-over ramp has two phases: it lowers the time scale to a floor of 0.1 while
		// GameOverStart plays, then raises it towards 1 while GameOverEnd plays, and then switches
		// to the menu.
		if (zeitlupeneffekt)
        {
			if (zeitlupenfaktor < 0 && !anim.isPlaying)
			{
				zeitlupenfaktor = 5;
				anim.clip = anim["GameOverEnd"].clip;
				anim.Play();
			}
			
			if (zeitlupenfaktor > 0 && !anim.isPlaying)
			{
				Time.timeScale = 1.0f;
                zeitlupeneffekt = false;
                LevelEndedSwitchToStageMenu(nextState);
			}
			
			// With zeitlupenfaktor -2.5 the scale drops by 2.5 for each scaled second; since
			// deltaTime shrinks with the scale, the drop slows as it nears the floor.
			Time.timeScale += zeitlupenfaktor * Time.deltaTime;
			if (zeitlupenfaktor < 0 && Time.timeScale < 0.1f)
			{
				Time.timeScale = 0.1f;
			} else if (zeitlupenfaktor > 0  && Time.timeScale > 1) 
			{
				Time.timeScale = 1;	
			}
			
        } else if (playerDied)
        {
            // The 0.1 s delay lets the game-over text and bubble start first; the timer is then
            // set very high so PlayerDied runs only once.
            playerDiedTimer -= Time.deltaTime;
            if (playerDiedTimer <= 0)
            {
                playerDiedTimer = 99999;
                PlayerDied(true);
            }
        } else {
			// Falling below lowerDeathEnd costs a tail once per fall, because GetTryToRespawn
			// stays true until the respawn ends.
			if (thisTransform.position.y < lowerDeathEnd && !GetTryToRespawn()) {
				SingletonPlayer.Instance.Track("lose_life_gap",1,true);
				LoseLife();
				SetTryToRespawn();
			}

            // The character is held at a height of 48 or below.
            if (thisTransform.position.y > 48)
            {
                Vector3 vel = thisTransform.position;
				vel.y = 48;
				thisTransform.position = vel;
            }
			
			// Update pool objects, give the player's position
			if(chilliEnabled)
			{
				// The pool gets the player position, a body extent, whether the roar is shown and
				// a roar extent; invulv doubles the body extent, and chilli and invulv widen the
				// roar extent.
				ObjectPool.Instance.Update(thisTransform.position, new Vector3(0.6f, 1f, 1f), chilliRoarObject.active, new Vector3(4.5f, 4.5f, 2f));

			}
			else if (invulvEnabled)
			{
				ObjectPool.Instance.Update(thisTransform.position, new Vector3(1.2f, 2f, 1f), roarObject.active, new Vector3(4f, 4f, 2f));
			}
			else
			{
				ObjectPool.Instance.Update(thisTransform.position, new Vector3(0.6f, 1f, 1f), roarObject.active, new Vector3(2f, 2f, 2f));
			}


            // A press counts only after the button has been released since the last pause or
            // unpause.
            if (pauseButton.pressed && !pauseStillPressed)
            {
				EnablePause();
            }
            else if (!pauseButton.pressed)
            {
                pauseStillPressed = false;
            }


            // Keeps the character on the z = 0 plane, since collisions can push it off.
            if (thisTransform.position.z != 0)
            {
                Vector3 vel = thisTransform.position;
                vel.z = 0;
                thisTransform.position = vel;
            }

			// The loop catches up when a frame spans several steps: with a 1.5 s step, a factor of
			// 0.1 and 3.2 s gathered, speed rises by 0.2 and 0.2 s carries over.
			actSpeedIncreaseTime += Time.deltaTime;
			if (actSpeedIncreaseTime >= speedIncreaseTime)
			{
				do {
					actSpeedIncreaseTime -= speedIncreaseTime;
					movementSpeed += speedIncreaseFactor;
				} while (actSpeedIncreaseTime >= speedIncreaseTime);

                // Endless speed stops rising at 28 for "normal" and 20 otherwise, by zeroing the
                // factor and making the step 9999 s.
                if (SingletonPlayer.Instance.m_SelectedCity == "endless")
                {
                    if (SingletonPlayer.Instance.m_SelectedStage == "normal")
                    {
                        if (movementSpeed >= 28f)
                        {
                            speedIncreaseFactor = 0f;
                            speedIncreaseTime = 9999f;
                        }
                    }
                    else
                    {
                        if (movementSpeed >= 20f)
                        {
                            speedIncreaseFactor = 0f;
                            speedIncreaseTime = 9999f;
                        }
                    }
                }

				// The camera zoom and lead change only when speed changes.
				AdjustCameraFoV();
			}

            // Each power-up counts down; at 1.5 s left the end blink starts once, and at zero its
            // effects are undone.
            if (invulvEnabled)
            {
                invulvTime -= Time.deltaTime;
                if (invulvTime <= 1.5 && !powerUpFadeOutEnabled)
                {
                    StartPopUpEndBlink();
                }
                if (invulvTime <= 0)
                {
                    PlayPowerUpAnim("SizeDown");
                    zillaAnimator.SwitchHeadAnim(0);
                    invulvEnabled = false;
                    animateColorScript.StopAndReset();
                }
            }
			
            if (flyEnabled)
            {
                flyTime -= Time.deltaTime;
                if (flyTime <= 1.5 && !powerUpFadeOutEnabled)
                {
                    StartPopUpEndBlink();
                }
                if (flyTime <= 0)
                {
                    wingFX.emit = false;
                    flyEnabled = false;
                    wings.SetActiveRecursively(false);
                    animateColorScript.StopAndReset();
                }
            }
			
            if (chilliEnabled)
            {
                chilliTime -= Time.deltaTime;
                if (chilliTime <= 1.5 && !powerUpFadeOutEnabled)
                {
                    StartPopUpEndBlink();
                }
                if (chilliTime <= 0)
                {
                    chilliEnabled = false;
                    chilliFX.emit = false;
                    animateColorScript.StopAndReset();
                }
            }


            #region Level End Animations

            // Level-end steps run one after another on later frames, each waiting for the previous
            // tail animation before scoring the next tail.
            if (m_bLevelEndAnimation)
            {
                switch (levelEndPhase)
                {
                    // After a 1 s delay the per-run counters reset and the last-life marker is
                    // hidden.
                    case LevelEndPhase.Waiting:
                        levelendAnimationTimer -= Time.deltaTime;
                        if (levelendAnimationTimer <= 0)
                        {
                            multiIndex = 0;
                            tailBonus = 1000;
                            lastLifeObject.active = false;
                            levelEndPhase = (LevelEndPhase)((int)levelEndPhase + 1);
                        }
                        break;
                    // A missing tail skips its step; otherwise a non-endless stage adds tailBonus
                    // and endless adds one multiplier step, with a sound and the ScoreMultiplier
                    // animation.
                    case LevelEndPhase.Tail1:
                        if (!tails[2].thisGameObject.active)
                        {
                            levelEndPhase = (LevelEndPhase)((int)levelEndPhase + 1);
                        }
                        else if (!tails[2].animPlaying)
                        {
                            if (SingletonPlayer.Instance.m_SelectedCity != "endless")
                            {
                                scoreScript.AddScoreOnce(tailBonus);
						    	tailBonus += 1000;
                            }
                            else
                            {
                                scoreScript.IncrementMultiplier();
                            }
                            levelEndPhase = (LevelEndPhase)((int)levelEndPhase + 1);
                            SoundManager.Instance.PlaySFX(multiplierSFX[multiIndex], 0.5f);
                            multiIndex++;
                            tails[2].StartAnimation("ScoreMultiplier");
                            
                        }
                        break;
                    // Waits until both this tail and the one before have stopped animating, so the
                    // scoring effects play one at a time.
                    case LevelEndPhase.Tail2:
                        if (!tails[1].thisGameObject.active)
                        {
                            levelEndPhase = (LevelEndPhase)((int)levelEndPhase + 1);
                        }
                        else if (!tails[1].animPlaying && !tails[2].animPlaying)
                        {
                            if (SingletonPlayer.Instance.m_SelectedCity != "endless")
                            {
						    	scoreScript.AddScoreOnce(tailBonus);
						    	tailBonus += 1000;
                            }
                            else
                            {
                                scoreScript.IncrementMultiplier();
                            }

                            
                            SoundManager.Instance.PlaySFX(multiplierSFX[multiIndex], 0.5f);
							multiIndex++;
                            tails[1].StartAnimation("ScoreMultiplier");
							levelEndPhase = (LevelEndPhase)((int)levelEndPhase + 1);
                        }
                        break;
                    case LevelEndPhase.Tail3:
                        if (!tails[0].thisGameObject.active)
                        {
                            levelEndPhase = (LevelEndPhase)((int)levelEndPhase + 1);
                        }
                        else if (!tails[0].animPlaying && !tails[1].animPlaying)
                        {
                            if (SingletonPlayer.Instance.m_SelectedCity != "endless")
                            {
                                scoreScript.AddScoreOnce(tailBonus);
                                tailBonus += 1000;
                            }
                            else
                            {
                                scoreScript.IncrementMultiplier();
                            }
                            tails[0].StartAnimation("ScoreMultiplier");
                            SoundManager.Instance.PlaySFX(multiplierSFX[multiIndex], 0.5f);
                            multiIndex++;
                            levelEndPhase = (LevelEndPhase)((int)levelEndPhase + 1);
                            
                        }
                        break;
                    // A normal stage ends here and goes to the StageCompleted menu; endless goes
                    // on to regrow the tails before the next chapter.
                    case LevelEndPhase.ResolveDone:
                        if (!tails[0].animPlaying)
                        {
                            if (SingletonPlayer.Instance.m_SelectedCity != "endless")
                            {
                                m_bLevelEndAnimation = false;
                                LevelEndedSwitchToStageMenu(MenuState.StageCompleted);
                            }
                            else
                            {
                                levelEndPhase = (LevelEndPhase)((int) levelEndPhase + 1);
                            }
                        }

                        break;
                    // Restores all three tails and life, playing the Add animation on each.
                    case LevelEndPhase.RespawnTail3:
                        if (!tails[0].animPlaying)
                        {
                            life = 3;
                            m_lifeCounterForAchievement = 3;
                            for (int i = 0; i < 3; ++i)
                            {
                                tails[i].SetClip("Add");
                                tails[i].thisGameObject.SetActiveRecursively(true);
                                tails[i].StartAnimation("Add");
                            }
                            levelEndPhase = (LevelEndPhase)((int)levelEndPhase + 1);
                            SoundManager.Instance.PlaySFX(tailGrow, 0.5f);
                        }
                        break;
                    // Once the regrow animation ends, the sequence stops, the iris closes and the
                    // chapter change is flagged for Update.
                    case LevelEndPhase.RespawnTail2:
                        if (!tails[0].animPlaying)
                        {
                            m_bLevelEndAnimation = false;
                            Runner.Instance.InGameIrisIn();
                            showCrossOverScreen = true;
                        }
                        break;
                    // Re-adds the third tail and stops the sequence.
                    case LevelEndPhase.RespawnTail1:
                        if (!tails[1].animPlaying)
                        {
                            tails[2].SetClip("Add");
                            tails[2].thisGameObject.SetActiveRecursively(true);
                            tails[2].StartAnimation("Add");
                            levelEndPhase = (LevelEndPhase)((int) levelEndPhase + 1);
                            SoundManager.Instance.PlaySFX(tailGrow, 0.5f);
                            m_bLevelEndAnimation = false;
                        }
                        break;
                    default:
                        break;
                }
            }

            #endregion Level End Animations

			// In the swim state the character moves only horizontally at movementSpeed, with no
			// gravity, jumping or roaring.
			if (swimStateEnabled)
			{
				AdjustOffset(Vector2.zero);
				// If the spawn point still doesn't exist, the frame returns early and the
				// character doesn't move until it appears.
				if (!startPointSet && startPoint == null)
				{
					startPoint = GameObject.Find("SpawnPoint");
					if (startPoint == null)
					{
						// no teleportation, still waiting for start point to be set
						return;
					}

					thisTransform.position = startPoint.transform.position;
					startPointSet = true;
				}

				if(enterSwimState)
				{
					if(!anim.isPlaying)
					{
						enterSwimState = false;
					}
				} else if (leaveSwimState)
				{					
					// At 1.35 s into StageStart the splash plays once and the land visuals replace
					// the swim ones.
					if(anim["StageStart"].time >= 1.35f && !emitted)
					{
						emitted = true;
						waterOutFX.Emit();

        				SoundManager.Instance.PlaySFX(waterSplash, 0.5f);

						SetSwimStateTextures(false);
					}

					// When StageStart ends, control passes to the player; the animator is switched
					// to 1 and back to 0 for both head and body.
					if(!anim.isPlaying)
				   {
						 swimStateEnabled = false;
						 anim.Stop();
						 anim.Rewind();
						 jumpButton.Unhide();
						 roarButton.Unhide();
                         pauseButton.Unhide();
						 leaveSwimState = false;

						zillaAnimator.SwitchHeadAnim(1);
						zillaAnimator.SwitchAnim(1);
						
						zillaAnimator.SwitchHeadAnim(0);
						zillaAnimator.SwitchAnim(0);
					}
				}

				movement = Vector3.zero;
				movement.x = movementSpeed;
	
				movement *= Time.deltaTime;

				character.Move(movement);

			}
			else
			{				
				movement = Vector3.zero;
				movement.x = movementSpeed;

				// While respawning the character keeps moving right without gravity and returns
				// early, skipping jump and roar handling.
				if (tryToRespawn)
				{
					movement *= Time.deltaTime;
					character.Move(movement);
					AdjustOffset(Vector2.zero);
					// RespawnUp has finished, so play resumes with the crash bubble.
					if (respawned && !anim.isPlaying)
					{
						PlayCrashBubble();          
						respawned = false;
						tryToRespawn = false;
						
					}
					else if (!respawned && !anim.isPlaying)
					{
						
						// RespawnDown has finished, so MoveUp tries each frame to find ground
						// ahead and start RespawnUp.
						MoveUp();	
					}

                    return;
				}

                // JumpEnd plays only on the frame that lands after groundFlag was clear; short
                // losses of contact under 0.1 s keep groundFlag set.
                if (character.isGrounded)
                {
                    if (!groundFlag)
                    {
                        anim.Play("JumpEnd");
                    }
                    groundFlag = true;
                    groundFlagTime = 0;
                }
                else if (groundFlag)
                {
                    groundFlagTime += Time.deltaTime;
                    if (groundFlagTime > 0.1f)
                    {
                        groundFlag = false;
                    }
                }
Debug.Log("Handle Movement");
                // On the ground both jumps are restored and the air time is recorded and reset.
                if (groundFlag)
				{
					if(airTime > maxAirTime)
					maxAirTime = airTime;

					// Air time is cast to whole seconds, so short hops add 0.
					SingletonPlayer.Instance.Track("airtime_whole",(ulong)airTime,true);
					airTime = 0;

					AdjustOffset(Vector2.zero);

					if (zillaAnimator.GetActiveAnim() != 0)
					{
						zillaAnimator.SwitchAnim(0);
					}
					
					canDoubleJump = true;
					canJump = true;
					jumpActive = false;
					jumpActDuration = 0;

Debug.Log("check jump");

					if (jumpButton.pressed)
					{
Debug.Log("jump pressed");
						SingletonPlayer.Instance.Track("jump_count",1,true);
                        SoundManager.Instance.PlaySFX(jumpClips[0], 0.5f);
                        jumpActive = true;
						canJump = false;
						Jump();
                        zillaAnimator.SwitchAnim(1);
					}
					else
					{
						// Gravity keeps pressing down while grounded so the controller stays in
						// contact with the ground.
						velocity.y -= gravity * Time.deltaTime;
					}
				}
				else
				{
					airTime += Time.deltaTime;

					// After 0.2 s in the air the camera leads downward by 4 when falling and
					// returns to 0 when rising.
					if (airTime > 0.2f)
					{
						Vector2 offset = character.velocity;
						if (offset.y < 0)
						{
							offset.y = -4;
						}
						else
						{
							offset.y = 0;
						}
						AdjustOffset(offset);
					}


					if (velocity.y > 0)
					{
						zillaAnimator.SwitchAnim(1);
					}
					else
					{
						zillaAnimator.SwitchAnim(2);
					}
					

					// check doublejump
					if (canDoubleJump && !jumpActive)
					{
						// A second jump needs the first to have been released; with fly on,
						// canDoubleJump stays true, so jumps in the air are unlimited.
						if (jumpButton.pressed)
						{
							SingletonPlayer.Instance.Track("doublejump_count",1,true);

                            SoundManager.Instance.PlaySFX(jumpClips[1], 0.5f);
							jumpActDuration = 0;
							jumpActive = true;

							if(!flyEnabled)
								canDoubleJump = false;

							Jump();
						}
					}
			
					// Holding the button keeps calling Jump until jumpPushDuration has passed, so
					// longer presses give a higher jump.
					if (jumpActive)
					{
						if (jumpButton.pressed)
						{
							jumpActDuration += Time.deltaTime;
							
							if (jumpActDuration < jumpPushDuration)
							{
								Jump();
							}
						} else
						{
							jumpActive = false;
						}
					}

					
					if (!jumpActive)
					{
						jumpActDuration = 0;
					}

					// Gravity acts once the button is released or the push time is used up.
					if (!jumpActive || jumpActDuration >= jumpPushDuration)
					{
						velocity.y -= gravity * Time.deltaTime;
					}
				}

				// Vertical velocity is added to the horizontal speed before both are scaled by the
				// frame time.
				movement += velocity;
				movement *= Time.deltaTime;

				character.Move(movement);

				// Zeroing on contact keeps gravity from building up while grounded.
				if (character.isGrounded)
				{
					velocity = Vector3.zero;
				}

				// roar
				roarCooldown -= Time.deltaTime;
			
				// A roar needs the cooldown to have run out; it picks a random clip from the
				// chilli, godzilla or normal set in that order of priority and shows the matching
				// roar object.
				if (roarButton.pressed && roarCooldown <= 0)
				{

					SingletonPlayer.Instance.Track("roar_count",1,true);

					roarFree = false;
					zillaAnimator.SwitchHeadAnim(1);
					// With cooldown 0.65 and duration 0.35, the roar stays visible for 0.3 s and
					// the next roar can start 0.65 s after the last.
					roarCooldown = 0.65f;
					roarDuration = 0.35f;
					if (chilliEnabled)
					{
						int index = UnityEngine.Random.Range(0, chilliRoarClips.Length);
						SoundManager.Instance.PlaySFX(chilliRoarClips[index], 1.0f);
					}
					else if (sizeUp)
                    {
                        SoundManager.Instance.PlaySFX(godzillaRoarClips[UnityEngine.Random.Range(0, godzillaRoarClips.Length)], 1.0f);
                    }
                    else
                    {
                        SoundManager.Instance.PlaySFX(roarClips[UnityEngine.Random.Range(0, roarClips.Length)], 1.0f);
                    }


					if(chilliEnabled)
					{
						chilliRoarObject.SetActiveRecursively(true);
                        Animation chilliAnimation = (Animation)chilliRoarObject.GetComponentInChildren(typeof(Animation));
                        chilliAnimation.Play();

					}
					else
					{
						roarObject.SetActiveRecursively(true);
                        Animation anim = (Animation)roarObject.GetComponent(typeof(Animation));
                        anim.Play();
					}
				}
				else if (roarCooldown <= roarDuration)
				{
                    // Hides whichever roar object is shown once the cooldown has dropped to the
                    // roar duration.
                    if (roarObject.active)
                    {
                        zillaAnimator.SwitchHeadAnim(0);
                        roarObject.SetActiveRecursively(false);

                    }else if(chilliRoarObject.active)
                    {
						zillaAnimator.SwitchHeadAnim(0);


						chilliRoarObject.SetActiveRecursively(false);

					}

				}
			}
		}
	}

	/// <summary>
	/// Stopping the time scale freezes scaled movement and timers; the debounce flag stops the same
	/// press from unpausing.
	/// </summary>
	private void EnablePause()
	{
		paused = true;
		Time.timeScale = 0;
		pauseStillPressed = true;
		PauseGame();
		pauseButton.Hide();
	}
	
	/// <summary>
	/// With cheats enabled, "win" ends the stage as completed, and the other button toggles
	/// invulCheat.
	/// </summary>
	public void OnGUI()
	 {   
         if(Runner.CheatEnabled && GUI.Button(new Rect(340,10,120,30), "win"))
         {
             PlayerDied(false);
         	
         }
		 if (invulCheat)
		 {
             if(Runner.CheatEnabled && GUI.Button(new Rect(200,10,120,30), "Disable Cheat"))
				 invulCheat = !invulCheat;
		 }
		 else if (Runner.CheatEnabled && GUI.Button(new Rect(200,10,120,30), "Enable Cheat"))
			 invulCheat = !invulCheat;
    }

    /// <summary>
    /// Uses the inspector's blink colours and timing, replacing any attributes set earlier.
    /// </summary>
    public void StartPopUpEndBlink()
    {
        powerUpFadeOutEnabled = true;
        animateColorScript.SetAttributes(startColor, endColor, blinkTime, blinkDuration, animateAlpha);
        animateColorScript.Play();
    }

    public void SetAnimateColorAttributes(Color from, Color to, float time, float duration, bool animateAlpha)
    {
        animateColorScript.SetAttributes(from, to, time, duration, animateAlpha);
    }

	public void SetSwimHeight(float height)
	{
		swimHeight = height;
	}
	
	public void PlayCrashBubble()
	{
        crashBubble.Play("Popup");
	}
	
	public float GetCurrentSpeed()
	{
		return movementSpeed;
	}

    /// <summary>
    /// Zoom grows with speed: the orthographic size is base + (speed - 8) / 4, clamped to between
    /// the base and 1.5 times the base, and the camera transform is scaled by the same ratio.
    /// </summary>
    private void AdjustCameraFoV()
    {
		float orthoSize = 16.0f / 3;
		if(AppInfoService.IsCurrentAspectRatio(4,3))
		{
			// The base is 16 / 3 by default and 6 for 4:3 screens, as 12 / 2 is integer division.
			orthoSize = 12/2;
		}

        if (bundleVersionString == null)
        {
            bundleVersionString = Version.BundleIdentifier;
        }

        // At speed 12 with base 16 / 3 the size is 1 + 5.33 = 6.33, under the 8.0 cap.
        float newSize = ((movementSpeed - 8) / 4) + orthoSize;
        if (newSize < orthoSize)
        {
            newSize = orthoSize;
        }

        if (newSize > (orthoSize * 1.5f))
        {
            newSize = orthoSize * 1.5f;
        }

        if (Camera.main == null)
        {
            return;
        }

        Camera.main.orthographicSize = newSize;

        float scale = newSize / orthoSize;
        Camera.main.gameObject.transform.localScale = new Vector3(scale, scale, 1);
        followCamScript = (SmoothFollow2D)Camera.main.transform.GetComponent(typeof(SmoothFollow2D));
        // The follow camera's vertical limits depend on the new size: with size 6.33 and
        // chapterStartHeight 0 the max y is 43.67.
        followCamScript.SetMinY(chapterStartHeight, newSize);
        followCamScript.SetMaxY(50f - newSize + chapterStartHeight );

		Vector2 offset = followCamScript.offset;
		offset.x = movementSpeed - 8;
		if (offset.x < 0)
		{
			offset.x = 0;
		}
		// Lead is (max(speed - 8, 0) / 4 + 5) + 0.3 * speed + 3: at speed 12 this is 6 + 3.6 + 3 =
		// 12.6.
		offset.x = (offset.x / 4 + 5.0f) + (movementSpeed * 0.3f) + 3f;

		float lerpFactor = (movementSpeed - 8.0f) / 16.0f;
		if (lerpFactor > 1.0f)
		{
			lerpFactor = 1.0f;
		}
		else if (lerpFactor < 0.0f)
		{
			lerpFactor = 0.0f;
		}

		// Adds up to 3 more between speeds 8 and 24: at speed 12 it adds 0.25 * 3 = 0.75.
		offset.x += lerpFactor * 3.0f;

		// Below speed 8 this takes away half the shortfall: at speed 6 the lead is 9.8 - 1 = 8.8.
		lerpFactor = (movementSpeed - 8.0f) / 2.0f;
		if (lerpFactor > 0.0f)
		{
			lerpFactor = 0.0f;
		}
		
		offset.x += lerpFactor;

		followCamScript.offset = offset;
    }

	/// <summary>
	/// Called every frame of a held press; the upward speed rises with how long the button has been
	/// held.
	/// </summary>
	public void Jump()
	{
		// Clearing groundFlag and pushing the grace timer past 0.1 s makes the character leave the
		// grounded state at once.
		groundFlagTime += 10;
		groundFlag = false;
		
		// With the OnEnable values 5, 17 and 0.2, a fresh press gives 5 and after 0.1 s of holding
		// it gives 5 + 0.5 * 12 = 11.
		jumpPower = jumpMinSpeed + (jumpActDuration / jumpPushDuration) * (jumpMaxSpeed - jumpMinSpeed);

		velocity.y = jumpPower;

	}

    /// <summary>
    /// With tails left, one is removed and 2 s of invulv with a half-transparent blink follow; with
    /// none left, game over starts.
    /// </summary>
    public void LoseLife()
    {
        zillaAnimator.SwitchHeadAnim(2);
        if (life > 0)
        {
            // check if god mode is activated
            if (!invulCheat)
            {
                // After the decrement life indexes the lost tail: going from 3 to 2 animates
                // tails[2].
                --life;
                --m_lifeCounterForAchievement;
                lastLifeObject.active = true;

                if (life == 0)
                {
                    lastLifeObject.animation.clip = lastLifeObject.animation["Idle"].clip;
                    lastLifeObject.animation.wrapMode = WrapMode.Loop;
                    lastLifeObject.animation.Play();
                }
                else
                {
                    lastLifeObject.animation.clip = lastLifeObject.animation["Damage"].clip;
                    lastLifeObject.animation.wrapMode = WrapMode.Once;
                    lastLifeObject.animation.Play();
                }

                tails[life].StartAnimation();
                SoundManager.Instance.PlaySFX(grumbleClips[UnityEngine.Random.Range(0, grumbleClips.Length)], 1.0f);
                SingletonPlayer.Instance.Track("loose_tail_piece",1,true);
            }
                // Damage invulnerability is granted even under invulCheat; the blink set here
                // plays when SetInvulv starts it.
                animateColorScript.SetAttributes(new Color(1f, 1f, 1f, 0.5f), Color.white, 0.25f, 2.0f, true);
                SetInvulv(true, 2.0f);
        }
        else
        {

			// Game over: the parallax layers stop, the localized text and bubble show, and the
			// death timer starts for Update.
			paralaxClouds.Stop();

			paralayCity.Stop();

			var tm = gameOverTextAnimation.GetComponent<TextMesh>();
			tm.text = CH_LocaHelper.Tr("result_game_over");

			gameOverTextAnimation.Play("In");
			
            SoundManager.Instance.PlaySFX(grumbleClips[UnityEngine.Random.Range(0, grumbleClips.Length)], 1.0f);
            crashBubble.Play("Popup");
            playerDied = true;
            playerDiedTimer = 0.1f;
        }
    }


	/// <summary>
	/// Starts the fall-out animation; Update handles the rest of the respawn once it ends.
	/// </summary>
	public void SetTryToRespawn()
	{
		anim.clip = anim["RespawnDown"].clip;
		anim.Play();
		
		tryToRespawn = true;
	}

    public void ChapterDone()
    {
        if (SingletonPlayer.Instance.m_SelectedCity == "endless")
        {
            StartUpGameScript skript = (StartUpGameScript)GameObject.Find("StartUp").GetComponent(typeof(StartUpGameScript));
            skript.ReloadEndlessMode();
        }
    }

    /// <summary>
    /// Matching the emitter's x velocity to the run speed keeps crash particles moving along with
    /// the character.
    /// </summary>
    public void PlayCrashFX()
    {
        Vector3 worldVel = crashEmitter.worldVelocity;
        worldVel.x = movementSpeed;
        crashEmitter.worldVelocity = worldVel;
        
        crashEmitter.Emit();
    }
	
	public bool GetTryToRespawn()
	{
		return tryToRespawn;
	}

	/// <summary>
	/// Plays the return animation; Update clears the respawn flags when it ends.
	/// </summary>
	public void Respawn()
	{
		anim.clip = anim["RespawnUp"].clip;
		anim.Play();
		
		respawned = true;
	}

	/// <summary>
	/// Points are sorted by x before being appended.
	/// </summary>
	public void AddRespawnPoints(Vector3[] points)
	{
		SortVector3Array(ref points);
		if (points != null && points.Length > 0)
		{
			for (int i =0; i < points.Length; i++)
			{
				RespawnPoints.Add(points[i]);
			}
		}
	}

	/// <summary>
	/// Exchange sort in ascending x, about n squared comparisons; the movement field holds the
	/// value being swapped.
	/// </summary>
	public void SortVector3Array(ref Vector3[] points)
	{
		for (int i=0;i<(points.Length - 1);i++)
		{
			for(int j= (i+1); j<points.Length;j++)
			{
				if(points[j].x < points[i].x)
				{
					movement=points[j];
					points[j]= points[i];
					points[i] = movement;
				}              
			}
		}
	}

	/// <summary>
	/// Casts straight down from y = 1000 at the x the character will reach after RespawnUp, only
	/// against layer 8 and skipping objects named "Cube"; it returns false in every case.
	/// </summary>
	public bool MoveUp()
	{
		RaycastHit hit = new RaycastHit();
		// The look-ahead is speed times the clip length: at speed 10 and a 0.5 s clip the ray is 5
		// units ahead.
		Ray ray = new Ray(new Vector3(thisTransform.position.x + movementSpeed * anim["RespawnUp"].length, 1000f, thisTransform.position.z), new Vector3(0, -1f, 0));
		int layerMask = (1 << 8);
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask) && hit.transform.gameObject.name != "Cube")
		{
			thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, hit.point.y + 0.1f, thisTransform.localPosition.z);
			Respawn();
		}

		return false;

	}

    /// <summary>
    /// Starts the tail-scoring sequence from its first step after a 1 s wait.
    /// </summary>
    private void StartLevelEndAnimations()
    {
        m_bLevelEndAnimation = true;
        levelendAnimationTimer = 1f;
        levelEndPhase = LevelEndPhase.Waiting;
    }

    /// <summary>
    /// Starts the sequence at the tail regrow step.
    /// </summary>
    private void GrowTailPieces()
    {
        m_bLevelEndAnimation = true;
        levelendAnimationTimer = 1f;
        levelEndPhase = LevelEndPhase.RespawnTail3;
    }

    public bool IsSwimStateEnabled()
	{
		return swimStateEnabled;
	}
	
	/// <summary>
	/// Called when a level reaches the water: it starts the level-end scoring, plays StageEnd, puts
	/// the character at swimHeight with swim visuals and hides the buttons.
	/// </summary>
	public void EnterSwimState()
	{
		for(int i = 0; i < 3; ++i)
		{
			tails[i].SetSwingFactor(15.0f);
		}

		StartLevelEndAnimations();

		swimStateEnabled = true;
		enterSwimState = true;

		emitted = false;

		anim.Stop();
		anim.Rewind();
		anim.clip = anim["StageEnd"].clip;
		anim.Play();	
		
		tailAnim.Stop();
		tailAnim.clip = tailAnim["Swim"].clip;
		tailAnim.Rewind();
		tailAnim.Play();
		
		
		Vector3 tmpPos = thisTransform.position;
		
		SetSwimStateTextures(true);
		tmpPos.y = swimHeight;
		thisTransform.position = tmpPos;
		
		AdjustOffset(Vector2.zero);
		waterInFX.Emit();

		SoundManager.Instance.PlaySFX(waterSplash, 0.5f);

		emitted= true;
		SetSwimStateTextures(true);
		jumpButton.Hide();
		roarButton.Hide();
		pauseButton.Hide();

		// Fade out last landmark
		landmarkScript.FadeOutActiveLandmark();
	}
	
	/// <summary>
	/// Starts the StageStart animation and tints the scene for the current city; Update finishes
	/// the move to land and shows the buttons.
	/// </summary>
	public void LeaveSwimState()
	{
		for(int i = 0; i < 3; ++i)
		{
			tails[i].SetSwingFactor(5.0f);
		}

		StartUpGameScript skript = (StartUpGameScript)GameObject.Find("StartUp").GetComponent(typeof(StartUpGameScript));
		Runner.Instance.FadeTaintColor(StageConfig.Instance.GetTaintColor(skript.currentCityID,0), 2);

		emitted=false;
		swimStateEnabled = true;
		enterSwimState = false;
		leaveSwimState = true;
		
		SetSwimStateTextures(true);		
		anim.Stop();
		anim.Rewind();
		anim.clip = anim["StageStart"].clip;
		anim.Play();	

		
		tailAnim.Stop();
	}
	
	/// <summary>
	/// Turns the land parts on when flag is false and the swim part when it is true; roar and wings
	/// are always hidden.
	/// </summary>
	public void SetSwimStateTextures(bool flag)
	{
        Transform child = zillaSize.Find("Zilla");
		child.Find("Fin").gameObject.SetActiveRecursively(!flag);
		child.Find("Head").gameObject.SetActiveRecursively(!flag);
		child.Find("Torso").gameObject.SetActiveRecursively(!flag);
		child.Find("Swim").gameObject.SetActiveRecursively(flag);
        child.Find("Roar").gameObject.SetActiveRecursively(false);
		wings.SetActiveRecursively(false);
	}

	public int GetLifes()
	{
		return life;
	}

	/// <summary>
	/// Drops points within one speed's worth of x ahead of the player and returns the first point
	/// beyond that, or Vector3.zero if every point was dropped.
	/// </summary>
	Vector3 GetRespawnPoint()
	{
		bool loop = false;
		
		do {
			if (RespawnPoints[0].x < thisTransform.position.x + movementSpeed)
			{
				RespawnPoints.RemoveAt(0);
			}
			else
			{
				return RespawnPoints[0];
			}
			
		} while (!loop && RespawnPoints.Count > 0);
		
		return Vector3.zero;
	}	

    /// <summary>
    /// Losing the last tail starts the time-scale ramp and game-over sound; otherwise the stage
    /// counts as completed and goes straight to the menu.
    /// </summary>
    internal void PlayerDied(bool diedByTailLoose)
    {
        nextState = MenuState.Unknown;
        
        if (diedByTailLoose)
        {
            zeitlupeneffekt = true;
            zeitlupenfaktor = -2.5f;
            anim.clip = anim["GameOverStart"].clip;
            anim.Play("GameOverStart");
            zillaAnimator.SwitchAnim(1);
            nextState = MenuState.GameOver;
            SoundManager.Instance.SwitchToCityMusic(-1);
            SoundManager.Instance.PlaySFX(gameOverClip, 0.5f);           
        }
        else
        {
            nextState = MenuState.StageCompleted;
            SingletonPlayer.Instance.Track("category_tails", (ulong)life, false);
            LevelEndedSwitchToStageMenu(nextState);
        }
    }

    /// <summary>
    /// Goes straight to the menu as GameOver without the death animation.
    /// </summary>
    internal void QuitStage()
    {
        nextState = MenuState.GameOver;
        SoundManager.Instance.SwitchToCityMusic(-1);
        SoundManager.Instance.PlaySFX(gameOverClip, 0.5f);
        LevelEndedSwitchToStageMenu(nextState);
    }

	/// <summary>
	/// Unpauses Update, adds button text and starts the challenge animation.
	/// </summary>
	public void StartGame()
	{
		paused = false;
		SetButtonAdditionalText();
		challengeScript.StartAnimation();
	}

	/// <summary>
	/// Both strings are empty, so each call only adds a line break to the button labels.
	/// </summary>
	private void SetButtonAdditionalText()
	{
		string jumpButtonText = string.Empty;
		string roarButtonText = string.Empty;

		m_JumpButtonText.text += "\n" + jumpButtonText;
		m_RoarButtonText.text += "\n" + roarButtonText;
	}

	/// <summary>
	/// Fly, chilli and invulv exclude each other: each setter turns the other two off along with
	/// their effects.
	/// </summary>
	public void SetFly(bool flag, float time)
    {
        powerUpFadeOutEnabled = false;
        wingFX.emit = true;
        flyEnabled = flag;
        canJump = true;
        canDoubleJump = true;
        chilliEnabled = false;
        flyTime = time;
        if (invulvEnabled)
        {
            animateColorScript.StopAndReset();
        }
        PlayPowerUpAnim("SizeDown"); 
        invulvEnabled = false;

        wings.SetActiveRecursively(flag);
        chilliFX.emit = false;

    }

	/// <summary>
	/// The flag argument is not read; chilli is always switched on for the given time.
	/// </summary>
	public void SetChilli(bool flag, float time)
    {
        if (invulvEnabled)
        {
            animateColorScript.StopAndReset();
        }
    	chilliTime = time;
    	chilliEnabled = true;
    	chilliFX.emit = true;
    	invulvEnabled = false;
    	flyEnabled = false;
        PlayPowerUpAnim("SizeDown"); 
    	powerUpFadeOutEnabled = false;
    	wingFX.emit=false;

    }

    /// <summary>
    /// Plays the colour animation with whatever attributes it currently has, such as the ones
    /// LoseLife sets just before.
    /// </summary>
    public void SetInvulv(bool flag, float time)
    {
        powerUpFadeOutEnabled = false;
        invulvEnabled = flag;
        chilliEnabled = false;
        chilliFX.emit = false;
        wingFX.emit = false;
        invulvTime = time;
        flyEnabled = false;
        wings.SetActiveRecursively(false);
        if (flag)
        {
            animateColorScript.Play();
        }
    }

	public bool IsInvulvEnabled()
	{
		return invulvEnabled;
	}
	
	public void AddScore(ulong score)
	{
        scoreScript.AddScore(score);
	}

	public bool IsRoarActive()
    {
        return (roarObject.active || chilliRoarObject.active);
	}

    /// <summary>
    /// Records time and distance, saves highscores, sets the menu to load and closes the iris; the
    /// static loading flag then makes Update wait and open the loading screen.
    /// </summary>
    private void LevelEndedSwitchToStageMenu(MenuState newState)
    {
		gameTimePlayed += (int) (Time.time - startTime);
		SingletonPlayer.Instance.Track("gametime_played", (ulong)gameTimePlayed, true);
		distance += (int) transform.position.x * 3;

        SingletonPlayer.Instance.Track("distance_run", (ulong)distance, true);
        if (SingletonPlayer.Instance.m_SelectedCity.Equals("endless"))
        {
            SingletonPlayer.Instance.Track("timeplayed", (ulong)gameTimePlayed, false);
        }
		SaveLevelHighscore(newState);

        SingletonPlayer.Instance.m_MenuStateToLoad = newState;
        SingletonPlayer.Instance.SaveStatistics();
        Runner.Instance.CloseIrisForIngame();
        m_bStageMenuLoading = true;
    }
    
    public ulong GetScore()
    {
        return scoreScript.GetScore();
    }

	/// <summary>
	/// Compares the score with the stored per-stage highscore under a key made of prefix, city,
	/// stage and "_highscore", and for new bests in completed or endless runs also reports a score.
	/// </summary>
	private void SaveLevelHighscore(MenuState newState)
	{
        ulong oldScore = 0;
		ulong newScore = 0;
        
        // Endless progress is cleared first, so a finished run doesn't carry into the next one.
        DeleteStatsForNextRun();
		String key = AppInfoService.m_HDVersionPrefix + SingletonPlayer.Instance.m_SelectedCity + "_" + SingletonPlayer.Instance.m_SelectedStage + "_highscore";

        newScore = scoreScript.GetScore();

        ulong oldHighScore = 0;
        SingletonPlayer.Instance.GetStatistic("highscore", out oldHighScore);
        SingletonPlayer.Instance.Track("highscore", newScore, false);
		

		SingletonPlayer.Instance.GetStatistic(key, out oldScore);
		SingletonPlayer.Instance.Track("alltime_"+key, newScore, true);

		// A higher score on a failed non-endless stage is still tracked but doesn't set the
		// new-highscore flag.
		if (newScore > oldScore)
		{
			if(newState == MenuState.StageCompleted || SingletonPlayer.Instance.m_SelectedCity == "endless")
			{
				PlayerPrefs.SetInt("new_highscore", 1);

				SingletonPlayer.Instance.TrackAndOverride(key, newScore, true);

                if (SingletonPlayer.Instance.m_SelectedCity != "endless")
                {
                    newScore = 0;
                    // Non-endless cities report the sum of the stage01 to stage03 bests: with
                    // 1000, 2500 and 0 the reported score is 3500.
                    for (int i = 1; i < 4; ++i)
                    {
										key = AppInfoService.m_HDVersionPrefix+SingletonPlayer.Instance.m_SelectedCity + "_stage0" + i +"_highscore";
                        SingletonPlayer.Instance.GetStatistic(key, out oldScore);
                        newScore += oldScore;
                    }
                }

				key = AppInfoService.m_HDVersionPrefix + SingletonPlayer.Instance.m_SelectedCity + "_" + SingletonPlayer.Instance.m_SelectedStage + "_highscore";

                int index = StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity);

                // Endless has no stage index, so "easy" reports to index 8 and "normal" to index
                // 9.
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
                AchievementPluginMgr.GetAchievementWrapper().ReportScore(Convert.ToInt32(newScore), index);
            }
            else
            {
                PlayerPrefs.DeleteKey("new_highscore");
            }
        }
        else
        {
            PlayerPrefs.DeleteKey("new_highscore");
        }
		
		// Max combo is kept under separate keys for endless and stage play, each only raised.
		ulong maxCombo = scoreScript.GetMaxCombo();
		int prefValue = 0;
        if (SingletonPlayer.Instance.m_SelectedCity != "endless")
        {
            prefValue = PlayerPrefs.GetInt("max_combo", 0);
            if (maxCombo > (ulong)prefValue)
            {
                PlayerPrefs.SetInt("max_combo", Convert.ToInt32(maxCombo));
            }
        }
        else
        {
            key = AppInfoService.m_HDVersionPrefix + SingletonPlayer.Instance.m_SelectedCity + "_" + SingletonPlayer.Instance.m_SelectedStage + "_highscore";
            if (SingletonPlayer.Instance.m_SelectedStage == "normal")
            {
                // add to total score
                SingletonPlayer.Instance.Track("endlessrun_points_whole", scoreScript.GetScore(), true);
            }

            prefValue = PlayerPrefs.GetInt("max_combo_endless", 0);
            if (maxCombo > (ulong)prefValue)
            {
                PlayerPrefs.SetInt("max_combo_endless", Convert.ToInt32(maxCombo));
            }

            
        }

        
		if (SingletonPlayer.Instance.m_SelectedCity == "endless")
		{
			int multi = scoreScript.GetMultiplier();

			PlayerPrefs.SetInt("last_multiplier", multi);
		}		
		
		// Convert.ToInt32 rounds the float air time to the nearest whole number.
		prefValue = PlayerPrefs.GetInt("max_air_time", 0);
        if (maxAirTime > prefValue)
        {
            PlayerPrefs.SetInt("max_air_time", Convert.ToInt32(maxAirTime));
        }
		
		// "roarFree" is stored only for runs in which no roar was used.
		if (roarFree)
		{
			PlayerPrefs.SetInt("roarFree", 1);
		}
		else
		{
			PlayerPrefs.DeleteKey("roarFree");
		}
		
	}
    		
	/// <summary>
	/// The pier material is shared, so its texture scale is reset before the scene changes.
	/// </summary>
	private void LoadStageMenuAfterGame()
	{
        ResetSoundManager();
        m_bStageMenuLoading = false;
        GameObject pier = GameObject.Find("Scene_Pier_WaterForeground");
        pier.renderer.sharedMaterial.mainTextureScale = new Vector2(1f, 1f);
        Application.LoadLevel("LoadingScreen");
    }

	/// <summary>
	/// Restores time, pool audio and buttons; the debounce flag keeps a held pause press from
	/// pausing again at once.
	/// </summary>
	internal void UnpauseGame()
	{
		m_PauseMenuActive = false;
		paused = false;

		ObjectPool.Instance.AudioPlay();

        pauseStillPressed = true;
		Time.timeScale = 1f;
		pauseButton.Unhide();
		jumpButton.Unhide();
		roarButton.Unhide();
	}

    /// <summary>
    /// Also resets the camera zoom, since its vertical limits depend on this value.
    /// </summary>
    public void SetLowerDeathEnd(float value)
    {
        lowerDeathEnd = value;
        followCamScript.SetLowerDeathEnd(lowerDeathEnd);
        AdjustCameraFoV();
    }

	/// <summary>
	/// The pause button itself is hidden by EnablePause.
	/// </summary>
	private void PauseGame()
	{
        m_PauseMenuActive = true;
		m_PauseMenu.FadeIn(string.Empty);

		ObjectPool.Instance.AudioPause();

		jumpButton.Hide();
		roarButton.Hide();
	}

    /// <summary>
    /// SizeUp and SizeDown play only when they change sizeUp; any other clip name always plays.
    /// </summary>
    public void PlayPowerUpAnim(string str)
    {
        if (str == "SizeUp")
        {
            if (sizeUp)
            {
                return;
            }
            sizeUp = true;
        }
        else if (str == "SizeDown")
        {
            if (!sizeUp)
            {
                return;
            }
            sizeUp = false;
        }
        powerUpAnim.Play(str);
	}
	
    /// <summary>
    /// finger info for input processings
    /// </summary>
    public struct TouchInput
    {
        /// <summary>
        /// The touched object
        /// </summary>
        internal Transform m_TouchedObject;
        /// <summary>
        /// Copy of the touch at the moment its object was first hit; only its fingerId is read
        /// later.
        /// </summary>
        internal Touch m_Touch;
    }

    //==
    // Objecttracking and touch management
    // we can have multi touches, so we have to keep track of
    // what we are hitting, we need to know when the finger
    // slides of and wehn it release
    /// List of which touches hitting which objects currently
    /// 
    private List<TouchInput> m_HittedTouches = new List<TouchInput>(5);

    // IOS Input on Buttons
    /// <summary>
    ///     checks if there were touches, and if they hit a button
    /// </summary>
    void UpdateIOsInput()
    {
        // For each touch, a ray from m_Cam up to 100 units finds the object under the finger; the
        // object is then entered, released or kept, and tracked objects no longer hit are left.
        if (Input.touchCount > 0)
        {
            List<Transform> newHittedObjects = new List<Transform>();
            bool bTouchEndHandled;
            //==
            // check all currently active touches 
            foreach (Touch t in Input.touches)
            {
                RaycastHit hit = new RaycastHit();
                bTouchEndHandled = true;
                
                // An ended touch counts as unhandled until a button's OnMouseUp takes it.
                if (t.phase == TouchPhase.Ended)
                {
                    bTouchEndHandled = false;
                }

                Transform newHitObject;

                // Touches that hit nothing add no object, so the objects they held are left in the
                // loop below.
                if (Physics.Raycast(m_Cam.ScreenPointToRay(t.position), out hit, 100))
                {
                    newHitObject = hit.transform;
                    newHittedObjects.Add(newHitObject);
                    bool bTouchedBefore = FindIfObjectHadBeenTouchedBefore(hit);

                    if (!bTouchedBefore)
                    {
                        HandleInputOnNewObject(ref bTouchEndHandled, ref hit, t);
                    }
                    else
                    {
                        HandleInputOnOldObject(ref bTouchEndHandled, ref hit, t);
                    }
                }

                // last chance to not get a touch input discarded
                // when touch has ended but no hit object was found
                if (t.phase == TouchPhase.Ended && !bTouchEndHandled)
                {
                    // An ended touch with no button up is matched by fingerId against the tracked
                    // objects.
                    HandleInputEndOnUnhittedObjects(ref bTouchEndHandled, t);
                }
                // end check all touches
            }

            //==
            // check if a touch does not hit an object anymore
            for (int i = m_HittedTouches.Count - 1; i > -1; --i)
            {
                // Runs in reverse so removing an entry doesn't shift entries not yet checked.
                HandleInputOnUnhittedObjects(newHittedObjects, i);
            }

        }
        else
        {
            // With no touches at all, every tracked button is left and tracking is cleared.
            if (m_HittedTouches.Count > 0)
            {
                HandleInputCleanup();
            }
        }
    }

    void HandleInputCleanup()
    {
        foreach (TouchInput finger in m_HittedTouches)
        {
            ButtonScript btn = (ButtonScript)finger.m_TouchedObject.GetComponent(typeof(ButtonScript));
            if (btn != null)
            {
                btn.OnMouseLeave();
            }
        }
        m_HittedTouches.Clear();
    }

    /// <summary>
    /// Untracks an object that no touch hits this frame, but only if it has a ButtonScript, which
    /// HandleInputOnNewObject ensures for tracked objects.
    /// </summary>
    void HandleInputOnUnhittedObjects(List<Transform> newHittedObjects, int i)
    {
        // no old hit
        if (!newHittedObjects.Contains(m_HittedTouches[i].m_TouchedObject))
        {
            // release actions if no hit
            ButtonScript btn = (ButtonScript)m_HittedTouches[i].m_TouchedObject.GetComponent(typeof(ButtonScript));
            if (btn != null)
            {
                btn.OnMouseLeave();
                m_HittedTouches.Remove(m_HittedTouches[i]);
            }

        }
    }

    /// <summary>
    /// Every tracked entry with a different finger logs a warning, so this warns whenever other
    /// buttons are held.
    /// </summary>
    void HandleInputEndOnUnhittedObjects(ref bool bTouchEndHandled, Touch t)
    {
        
        foreach (TouchInput finger in m_HittedTouches)
        {

            if (finger.m_Touch.fingerId == t.fingerId)
            {
                ButtonScript btn = (ButtonScript)finger.m_TouchedObject.GetComponent(typeof(ButtonScript));
                if (btn != null)
                {
                    btn.OnMouseUp();
                    bTouchEndHandled = true;
                }
            }
            else
            {
                Debug.LogWarning("1 touch phase ended unhandled");
            }
        }
        if (!bTouchEndHandled)
        {
            Debug.LogError("2 touch phase ended unhandled");
        }
    }

    /// <summary>
    /// Only the release matters for an object already tracked; ongoing contact needs no call.
    /// </summary>
    static void HandleInputOnOldObject(ref bool bTouchEndHandled, ref RaycastHit hit, Touch t)
    {
        if (t.phase == TouchPhase.Ended)
        {
            ButtonScript btn = (ButtonScript)hit.transform.GetComponent(typeof(ButtonScript));
            if (btn != null)
            {
                btn.OnMouseUp();
                bTouchEndHandled = true;
            }
        }
        // bTouchEndHandled = false end of touch input was not handled so schedule it for later
    }

    /// <summary>
    /// Only objects with a ButtonScript are tracked; a touch that starts and ends on one in the
    /// same frame gets only OnMouseUp.
    /// </summary>
    void HandleInputOnNewObject(ref bool bTouchEndHandled, ref RaycastHit hit, Touch t)
    {
        ButtonScript btn = (ButtonScript)hit.transform.GetComponent(typeof(ButtonScript));

        if (btn != null)
        {
            if (t.phase == TouchPhase.Ended)
            {
                btn.OnMouseUp();
                bTouchEndHandled = true;
            }
            else
            {
                btn.OnMouseEnter();
            }
            TouchInput track;
            track.m_TouchedObject = hit.transform;
            track.m_Touch = t;
            m_HittedTouches.Add(track);
        }
    }

    /// <summary>
    /// Matches by object, not finger, so a second finger on an already held button counts as the
    /// same touch.
    /// </summary>
    private bool FindIfObjectHadBeenTouchedBefore(RaycastHit hit)
    {
        foreach (TouchInput finger in m_HittedTouches)
        {
            if (finger.m_TouchedObject == hit.transform)
            {
                // no new touch detected
                return true;
            }
        }
        return false;
    }

	
}
