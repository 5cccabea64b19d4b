// The game scenes a stage start loads: "StartUp" (StartUpGameScript), "GenericStageSetup" (the player
// "ZillaControl" with its children, the camera with the HUD, pause menu, challenge HUD and input buttons)
// and the stage list that StartUpGameScript joins: "Pier_LevelStart", every sub-stage of stage_config
// (StageScenes), "Pier_LevelEnd" and "OceanSpacer". Blank placeholder art; ground colliders on layer 8.
using UnityEngine;

static class GameScenes
{
	/// <summary>Layer of the ground colliders (the respawn raycasts it).</summary>
	internal const int Ground = 8;

	internal static void Register()
	{
		Engine.RegisterScene("StartUp", () => Build.Obj("StartUp", (Transform)null, typeof(StartUpGameScript)));
		Engine.RegisterScene("GenericStageSetup", CreateSetup);
		Engine.RegisterScene("Pier_LevelStart", CreatePierStart);
		Engine.RegisterScene("Pier_LevelEnd", CreatePierEnd);
		Engine.RegisterScene("OceanSpacer", CreateOceanSpacer);
		StageScenes.Register();
	}

	static Animation Clips(GameObject go, params string[] clips)
	{
		Animation anim = Build.Get<Animation>(go) ?? Build.Add<Animation>(go);
		foreach (string clip in clips)
		{
			Engine.SetClipLength(anim, clip, Engine.DefaultClipLength);
		}
		return anim;
	}

	static AudioClip[] Sounds(int count)
	{
		AudioClip[] sounds = new AudioClip[count];
		for (int i = 0; i < count; i++)
		{
			sounds[i] = new AudioClip();
		}
		return sounds;
	}

	/// <summary>A placeholder picture: a renderer with one of the shared materials.</summary>
	internal static GameObject Art(string name, GameObject parent, Material material, float x, float y)
	{
		GameObject go = Build.Obj(name, parent, typeof(MeshRenderer));
		go.renderer.sharedMaterial = material;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>A solid ground box from x0 to x1 whose top is at height 0.</summary>
	internal static void Floor(GameObject layer, float x0, float x1)
	{
		GameObject ground = Art("Ground", layer, BootScene.Foreground[1], (x0 + x1) / 2, -0.5f);
		ground.layer = Ground;
		Build.Add<BoxCollider>(ground).size = new Vector3(x1 - x0, 1, 10);
	}

	internal static GameObject Marker(string name, GameObject parent, float x, float y = 0)
	{
		GameObject go = Build.Obj(name, parent);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	static void Trigger(GameObject go, float height)
	{
		BoxCollider box = Build.Add<BoxCollider>(go);
		box.isTrigger = true;
		box.size = new Vector3(1, height, 10);
	}

	/// <summary>An Animation whose default clip (the one Play() starts) is clip.</summary>
	static Animation Default(GameObject go, string clip)
	{
		Animation anim = Clips(go, clip);
		anim.clip = anim[clip].clip;
		return anim;
	}

	static void Water(GameObject root, float x)
	{
		Default(Art("Water", root, BootScene.Universal[0], x, -1), "Waves");
	}

	// The start pier: the lizard swims in from the spawn point and leaves the water at the trigger.
	static void CreatePierStart()
	{
		GameObject root = Build.Obj("Pier_LevelStart", (Transform)null);
		Marker("SpawnPoint", root, -20);
		Marker("LeaveSwimTrigger", root, -7);
		Marker("ReplacePier", root, 0);
		Water(root, -10);
		Art("Scene_Pier_WaterForeground", root, BootScene.Universal[0], -10, -2);
		Floor(Build.Obj("PlatformLayer", root), 0, 16);
		Marker("SubStageEnd", root, 16);
	}

	// The end pier: the swim trigger at its edge, the level end (story) further out in the water.
	static void CreatePierEnd()
	{
		GameObject root = Build.Obj("Pier_LevelEnd", (Transform)null);
		Floor(Build.Obj("PlatformLayer", root), 0, 12);
		Trigger(Build.Add<CallSetSwimStateTrigger>(Marker("SwimTrigger", root, 12, 5)).gameObject, 20);
		Trigger(Build.Add<GameCompleted>(Marker("TriggerLevelEnd", root, 80, 5)).gameObject, 20);
		Water(root, 40);
		Marker("SubStageEnd", root, 90);
	}

	static void CreateOceanSpacer()
	{
		GameObject root = Build.Obj("OceanSpacer", (Transform)null);
		Water(root, 20);
		Marker("SubStageEnd", root, 40);
	}

	static void CreateSetup()
	{
		GameObject cameraObject = Build.Obj("Main Camera", (Transform)null, typeof(Camera), typeof(SmoothFollow2D));
		cameraObject.tag = "MainCamera";
		cameraObject.transform.localPosition = new Vector3(0, 3, -10);
		Camera cam = Build.Get<Camera>(cameraObject);

		GameObject iris = Build.Obj("IngameIris", cameraObject);
		iris.tag = "IngameIrisBlend";
		Clips(iris, "In", "Out");

		// The player
		GameObject player = Build.Obj("ZillaControl", (Transform)null, typeof(CharacterController));
		Build.Get<CharacterController>(player).center = new Vector3(0, 1, 0);
		player.transform.position = new Vector3(-20, 0, 0);
		ZillaController zilla = Build.Add<ZillaController>(player);
		AnimateColor colors = Build.Add<AnimateColor>(player);
		LandmarkScript landmarks = Build.Add<LandmarkScript>(player);
		Build.Add<BoxCollider>(Marker("PhysicCollision", player, 0.5f, 1)).size = new Vector3(2, 2, 10);   // pushes the debris

		GameObject size = Build.Obj("ZillaSize", player);
		Clips(size, "SizeUp", "SizeDown");
		GameObject body = Build.Obj("Zilla", size);
		Animation bodyAnim = Clips(body, "StageStart", "StageEnd", "GameOverStart", "GameOverEnd", "RespawnUp", "RespawnDown", "JumpEnd");
		Engine.SetClipLength(bodyAnim, "StageStart", 1.5f);
		Default(Build.Obj("Roar", body), "Roar");
		GameObject fin = Build.Obj("Fin", body, typeof(MeshRenderer));
		GameObject head = Build.Obj("Head", body, typeof(MeshRenderer), typeof(MeshFilter));
		GameObject torso = Build.Obj("Torso", body, typeof(MeshRenderer), typeof(MeshFilter));
		GameObject swim = Build.Obj("Swim", body, typeof(MeshRenderer));
		colors.animateObjects = new Renderer[] { torso.renderer, head.renderer, fin.renderer, swim.renderer };
		foreach (Renderer r in colors.animateObjects)
		{
			r.sharedMaterial = new Material();
		}
		ZillaAnimator animator = Build.Add<ZillaAnimator>(body);
		animator.bodyMesh = Build.Get<MeshFilter>(torso);
		animator.headMesh = Build.Get<MeshFilter>(head);
		animator.bodyAnim = Clips(torso);
		animator.finAnim = Clips(fin);
		animator.zillaHeadAnim = Clips(head, "Jump");
		GameObject tail = Build.Obj("TailRoot", body);
		animator.tailAnim = Clips(tail, "Walk", "Jump", "Swim");
		zilla.tailAnim = animator.tailAnim;
		GameObject chilli = Build.Obj("ChilliRoar", body);
		Default(Build.Obj("Fire", chilli), "Fire");
		zilla.chilliRoarObject = chilli;
		chilli.SetActiveRecursively(false);
		Build.Obj("WingAnchor", player, typeof(MeshRenderer));

		Transform connect = tail.transform;
		for (int i = 1; i <= 3; i++)
		{
			GameObject piece = Build.Obj("Tail" + i, player, typeof(MeshRenderer));
			Clips(piece, "ScoreMultiplier", "LiveLost", "Add");
			Build.Add<TailScript>(piece).OtherConnectPoint = connect;
			connect = Marker("Start", piece, -1).transform;
		}

		// HUD in front of the camera
		GameObject hud = Build.Obj("HUD", cameraObject);
		ScoreGUIScript score = Build.Add<ScoreGUIScript>(hud);
		score.m_ScoreText = Build.Text("Score", hud, "0");
		score.m_MultiplierText = Build.Text("Multiplier", hud, "x1");
		zilla.scoreScript = score;
		zilla.crashBubble = Clips(Build.Obj("CrashBubble", hud), "Popup");
		GameObject gameOver = Build.Text("GameOverText", hud).gameObject;
		zilla.gameOverTextAnimation = Build.Slide(gameOver, false, "In");
		GameObject lastLife = Build.Obj("LastLife", hud, typeof(MeshRenderer), typeof(CriticalHealthDisplayAdjustment));
		Clips(lastLife, "Idle", "Damage");
		lastLife.active = false;
		zilla.lastLifeObject = lastLife;
		// the city landmarks behind the stage, in city order, shown one at a time by LandmarkScript
		landmarks.landmarks = new GameObject[8];
		for (int i = 0; i < landmarks.landmarks.Length; i++)
		{
			landmarks.landmarks[i] = Build.Text("Landmark", Marker("Landmark_" + i, cameraObject, 0, 2), "[landmark of " + StageConfig.Instance.GetCityString(i) + "]").gameObject;
			landmarks.landmarks[i].active = false;
		}
		zilla.paralaxClouds = Paralax("ParalaxClouds", cameraObject);
		zilla.paralayCity = Paralax("ParalaxCity", cameraObject);
		Build.Add<FPS>(Build.Obj("FPS", hud, typeof(GUIText)));

		// Challenge HUD: the icon with one child per challenge object, the info text and the counter.
		GameObject challenge = Build.Obj("ChallengeHUD", hud);
		ChallangeScript challengeScript = Build.Add<ChallangeScript>(challenge);
		GameObject icon = Build.Obj("ChallengeIcon", challenge);
		Clips(icon, "Update");
		foreach (string kind in new string[] { "score", "category_car", "category_danger", "category_tails" })
		{
			Build.Obj(kind, icon, typeof(MeshRenderer));
		}
		challengeScript.challangeTarget = icon.transform;
		GameObject info = Build.Obj("ChallengeInfo", challenge);
		Clips(info, "ChallengeInfo");
		challengeScript.challangeText = Build.Text("ChallengeText", info);
		challengeScript.tempText = Build.Text("ChallengeCount", challenge);
		zilla.challengeScript = challengeScript;

		// Input buttons
		zilla.jumpButton = Pad("JumpButton", hud, -6);
		zilla.roarButton = Pad("RoarButton", hud, 6);
		zilla.pauseButton = Pad("PauseButton", hud, 7);
		zilla.m_JumpButtonText = Build.Get<TextMesh>(BootScene.Localized("JumpText", zilla.jumpButton.gameObject, "left_control_0").gameObject);
		zilla.m_RoarButtonText = Build.Get<TextMesh>(BootScene.Localized("RoarText", zilla.roarButton.gameObject, "right_control_0").gameObject);
		zilla.m_Cam = cam;
		zilla.inGameIris = Build.Get<Animation>(iris);

		// Pause menu: three poles that slide in, with continue / restart / quit
		GameObject pause = Build.Obj("PauseMenu", cameraObject, typeof(Animation));
		PauseMenu pauseMenu = Build.Add<PauseMenu>(pause);
		pauseMenu.m_Root = pause.transform;
		pauseMenu.m_SecondaryCam = cam;
		pauseMenu.m_RootAnimation = Build.Get<Animation>(pause);
		pauseMenu.m_ZillaController = zilla;
		pauseMenu.m_PoleLeftAnim = Pole(pause, "PoleLeft", -4, "restart");
		pauseMenu.m_PoleCenterAnim = Pole(pause, "PoleCenter", 0, "continue");
		pauseMenu.m_PoleRightAnim = Pole(pause, "PoleRight", 4, "quit");
		zilla.m_PauseMenu = pauseMenu;

		zilla.jumpClips = Sounds(2);
		zilla.multiplierSFX = Sounds(3);
		Build.FillBlanks(player);
		Build.FillBlanks(cameraObject);
	}

	static Animation Pole(GameObject pause, string name, float x, string parameter)
	{
		GameObject pole = Marker(name, pause, x);
		BootScene.Localized("Label", Build.Button("Button" + parameter, pole, pause, parameter).gameObject, "pause_" + parameter);
		return Build.Slide(pole, false, "In", "Out");
	}

	static ZillaInputController Pad(string name, GameObject hud, float x)
	{
		GameObject go = Marker(name, hud, x, -4);
		Build.Add<BoxCollider>(go);
		Build.Add<MeshRenderer>(go);
		return Build.Add<ZillaInputController>(go);
	}

	static ParalaxLayer Paralax(string name, GameObject cameraObject)
	{
		GameObject go = Marker(name, cameraObject, 0, 2);
		ParalaxLayer layer = Build.Add<ParalaxLayer>(go);
		layer.scrollFactor = 0.05f;
		Build.Add<ScaleToAspectRatio>(go);
		Art("ParallaxLayer1", go, BootScene.Background[0], 0, 0);
		Art("ParallaxLayer2", go, BootScene.Background[0], 20, 0);
		return layer;
	}
}
