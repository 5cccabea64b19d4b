// The menu scene "LoadingScreen": the loading screen, the main menu, the game modes and the world map
// (both on one slide: the world map coming in pushes the game modes aside, going out brings them back),
// settings, results (StageMenu), the end screen, statistics and the purchase and no-internet popups.
// Every panel whose In/Out clips decide what the player sees is a Build.Slide; icons are placeholder
// texts in brackets so that "show" prints them. Objects a player types after "tap": MainMenu, GameModes,
// StageSelect, Settings, StageMenu, EndScreen, Statistics (of RootStatistics), PurchasePopup, NoInternetPopup.
using UnityEngine;

static class MenuScene
{
	internal const string Name = "LoadingScreen";

	static readonly string[] Cities = { "paris", "moscow", "tokyo", "sydney", "rio_de_janeiro", "san_francisco", "new_york", "london" };

	/// <summary>The challenge objects of stage_config, one icon each.</summary>
	static readonly string[] Challenges = { "category_car", "category_danger", "category_tails", "score" };

	internal static void Register()
	{
		Engine.RegisterScene(Name, Create);
	}

	static void Create()
	{
		GameObject root = Build.Obj("Menus", (Transform)null);
		GameObject cam = Build.Obj("MenuSceneCamera", root);
		cam.tag = "MainCamera";
		cam.transform.localPosition = new Vector3(0, 0, -10);
		Camera camera = Build.Add<Camera>(cam);

		GameObject loading = Build.Obj("LoadingScreen", root);
		loading.tag = "LoadingScreen";
		LoadingScreen loadingScreen = Build.Add<LoadingScreen>(loading);
		loadingScreen.m_Root = Build.Obj("Root", loading).transform;

		MainMenu(root);
		GameObject slide = Build.Obj("MenuSlide", root, typeof(Animation));
		GameModes(slide);
		StageSelect(root, slide);
		Settings(root);
		StageMenu(root);
		EndScreen(root);
		Statistics(root);
		Popups(root);

		foreach (Component c in root.GetComponentsInChildren(typeof(MenuBase), true))
		{
			((MenuBase)c).m_SecondaryCam = camera;
		}
		Build.FillBlanks(root);
	}

	static void MainMenu(GameObject root)
	{
		GameObject go = Build.Obj("MainMenu", root);
		go.tag = "MainMenu";
		MainMenu menu = Build.Add<MainMenu>(go);
		menu.m_RootAnimation = Build.Slide(go, true, "InLeft", "InRight", "OutLeft", "OutRight");
		Engine.SetClipPose(menu.m_RootAnimation, "Placement+16", new Vector3(0, 1000, 0));

		menu.m_ButtonPlayAnimation = Panel("PlayAnchor", go, 0, -1);
		menu.m_ButtonPlay = Button("ButtonPlay", menu.m_ButtonPlayAnimation.gameObject, go, "play", "btn_play").transform;
		menu.m_PoleLeftAnimation = Panel("PoleLeft", go, -3, 0);
		menu.m_ButtonLeft = menu.m_PoleLeftAnimation.transform;
		Button("ButtonSettings", menu.m_ButtonLeft.gameObject, go, "settings", "btn_settings");
		Button("ButtonHelp", menu.m_ButtonLeft.gameObject, go, "show_helpscreens", "btn_help");
		menu.m_PoleRightAnimation = Panel("PoleRight", go, 3, 0);
		menu.m_ButtonRightAchievements = menu.m_PoleRightAnimation.transform;
		Button("ButtonStatistics", menu.m_ButtonRightAchievements.gameObject, go, "statistics", "btn_statistics");
		Build.Set(menu, "m_moreGameButton", Button("ButtonMoreGames", menu.m_ButtonRightAchievements.gameObject, go, "more_games", "btn_more_games").transform);
		// the title bar with the social links and the banner (hidden with the title on the results screen)
		menu.m_Title = Build.Obj("Title", go).transform;
		menu.m_FacebookAnimation = Panel("Facebook", menu.m_Title.gameObject, -2, -3, true);
		Build.Set(menu, "m_facebookButton", Named("ButtonFacebook", menu.m_FacebookAnimation.gameObject, go, "facebook", "Facebook").transform);
		Named("ButtonPromotionCode", menu.m_FacebookAnimation.gameObject, go, "facebookcode", "Code");
		menu.m_TwitterAnimation = Panel("Twitter", menu.m_Title.gameObject, 0, -3, true);
		Build.Set(menu, "m_twitterButton", Named("ButtonTwitter", menu.m_TwitterAnimation.gameObject, go, "twitter", "Twitter").transform);
		menu.m_OpenFeintAnimation = Panel("Dashboard", menu.m_Title.gameObject, 2, -3, true);
		Build.Set(menu, "m_openFeintButton", Button("ButtonDashboard", menu.m_OpenFeintAnimation.gameObject, go, "openfeint", "btn_dashboard").transform);
		Build.Set(menu, "m_highscoreButton", Button("ButtonHighscores", menu.m_OpenFeintAnimation.gameObject, go, "highscores", "btn_highscores").transform);
		Build.Set(menu, "m_leaderboardsButton", Button("ButtonAchievements", menu.m_OpenFeintAnimation.gameObject, go, "achievements", "btn_achievements").transform);
		menu.m_ButtonContinueHelpAnimation = Panel("HelpContinue", go, 4, -3);
		Button("ButtonContinue", menu.m_ButtonContinueHelpAnimation.gameObject, go, "continue_help", "btn_continue");
		Build.Set(menu, "m_purchaseBanner", Banner(menu.m_Title.gameObject, go));
		menu.m_ButtonRightExit = Button("ButtonQuit", go, go, "quit", "btn_quit").transform;
	}

	static void GameModes(GameObject slide)
	{
		GameObject go = Build.Obj("GameModes", slide);
		GameModesMenu menu = Build.Add<GameModesMenu>(go);
		menu.m_RootAnimation = Build.Slide(go, false, "InRight", "OutRight", "Placement0");

		menu.gameModeAnimation = Panel("Modes", go, 0, 0);
		Button("ButtonWorldRampage", menu.gameModeAnimation.gameObject, go, "worldrampage", "btn_worldrampage");
		ButtonScript endless = Button("ButtonFeedingFrenzy", menu.gameModeAnimation.gameObject, go, "feedingfrenzy", null);
		Build.Set(menu, "m_endlessModeLockText", Build.Text("feedingfrenzy", endless.gameObject));
		Build.Set(menu, "m_endlessModeLockSymbol", Build.Text("IcoLocked", endless.gameObject, "[locked]").gameObject);

		menu.endlessDifficultyAnimation = Panel("Difficulty", go, 0, 0);
		BootScene.Localized("Header", menu.endlessDifficultyAnimation.gameObject, "gui_difficulty_selection");
		Button("ButtonEasy", menu.endlessDifficultyAnimation.gameObject, go, "easy", "easy");
		Button("ButtonNormal", menu.endlessDifficultyAnimation.gameObject, go, "normal", "normal");

		Build.Set(menu, "m_backButton", Button("ButtonBack", go, go, "back", "btn_back").transform);
	}

	static void StageSelect(GameObject root, GameObject slide)
	{
		// the slide: "In" shows the world map (at x 1000 on it), "Out" the game modes
		Animation slideAnim = Build.Get<Animation>(slide);
		Engine.SetClipPose(slideAnim, "In", new Vector3(-1000, 0, 0));
		Engine.SetClipPose(slideAnim, "Out", Vector3.zero);

		GameObject go = Build.Obj("StageSelect", slide);
		go.transform.localPosition = new Vector3(1000, 0, 0);
		StageSelectMenu menu = Build.Add<StageSelectMenu>(go);
		menu.m_RootAnimation = slideAnim;

		menu.m_CityButtons = new GameObject[Cities.Length];
		for (int i = 0; i < Cities.Length; i++)
		{
			Animation path = Build.Slide(Build.Text("Path" + (i + 1), go, "[path to " + Cities[i] + "]").gameObject, false, "Placement", "In");
			menu.m_WorldPathAnimationFromCity[i] = path;

			GameObject city = Build.Obj("City_" + Cities[i], go);
			city.transform.localPosition = new Vector3(i - 4, i % 2 == 0 ? -1 : 1, 2);
			GameObject slot = Build.Obj("Slot", Build.Obj("ButtonRotationAnchor", city), typeof(BoxCollider), typeof(MeshFilter), typeof(Animation));
			CityButtonScript button = Build.Add<CityButtonScript>(slot);
			button.m_CallbackScript = go;
			button.m_CallbackParameter = Cities[i];
			button.m_AnimOrientation = i % 2 == 0 ? AnimOrientation.Lower : AnimOrientation.Upper;
			button.m_ButtonAnimations = Build.Get<Animation>(slot);
			Build.Add<Animation>(BootScene.Localized("ButtonText", Build.Obj("TextAnchor", city), "btn_" + Cities[i]).gameObject);
			city.SetActiveRecursively(false);
			menu.m_CityButtons[i] = city;
		}

		menu.m_StageAButtonAnim = Stage(go, menu, "A", "stage01", -3);
		menu.m_StageBButtonAnim = Stage(go, menu, "B", "stage02", 0);
		menu.m_StageCButtonAnim = Stage(go, menu, "C", "stage03", 3);
		menu.m_CitySlogan = Build.Text("CitySlogan", menu.m_StageAButtonAnim.gameObject);
		menu.m_SloganAnchorFromLower = Build.Obj("SloganAnchorLower", menu.m_StageAButtonAnim.gameObject).transform;
		menu.m_SloganAnchorFromUpper = Build.Obj("SloganAnchorUpper", menu.m_StageAButtonAnim.gameObject).transform;

		// the plane over the map that an open city's stage buttons stand on: a touch beside them closes the city
		ButtonScript worldMap = Button("BackToWorldMap", go, go, "worldmap", null);
		worldMap.transform.localPosition = new Vector3(0, 0, 1);
		Build.Get<BoxCollider>(worldMap.gameObject).size = new Vector3(20, 10, 1);
		worldMap.gameObject.active = false;
		menu.m_BackToWorldMapCollisionPlane = worldMap.transform;
		menu.m_BackToGameModeSelectionButtonAnimation = Panel("BackToGameModes", go, -4, -3);
		Build.Set(menu, "m_backButton", Button("ButtonBack", menu.m_BackToGameModeSelectionButtonAnimation.gameObject, go, "back", "btn_back").transform);
		Build.Set(menu, "m_purchaseBanner", Banner(go, go));

		// the continue button of the first start's help screens shows with the world map or the game modes
		menu.m_ButtonContinueHelpAnimation = Panel("StageSelectHelpContinue", root, 4, -3);
		Button("ButtonContinue", menu.m_ButtonContinueHelpAnimation.gameObject, go, "continue_help", "btn_continue");
	}

	/// <summary>A stage button panel with its info (highscore, challenge, check/cross, lock) at the paths StageSelectMenu looks up.</summary>
	static Animation Stage(GameObject menuObject, StageSelectMenu menu, string letter, string stage, float x)
	{
		Animation panel = Panel("Stage" + letter, menuObject, x, -2, "LowerIn", "UpperIn", "LowerOut", "UpperOut");
		ButtonScript button = Button("ButtonStage" + letter, panel.gameObject, menuObject, stage, null);
		Build.Set(menu, "m_Stage" + letter + "Text", Build.Text(stage, button.gameObject));
		GameObject info = Build.Obj("Info", panel.gameObject);
		Build.Set(menu, "m_Stage" + letter + "Info", info.transform);
		GameObject mesh = Build.Obj("Gui_WorldMap_ButtonMesh", Build.Obj("ButtonAnimations", info));
		ResultInfo(Build.Obj("LevelUnlocked", mesh));
		Build.Text("IcoLocked", Build.Obj("LevelLocked", mesh), "[locked]");
		return panel;
	}

	/// <summary>Highscore, challenge and check/cross children shared by the world map's stage info and the result box.</summary>
	static void ResultInfo(GameObject parent)
	{
		Build.Obj("IcoChallenge", parent);
		GameObject icons = Build.Obj("ChallengeIcon", parent);
		foreach (string challenge in Challenges)
		{
			Build.Text(challenge, icons, "[" + challenge.Replace("category_", "") + "]");
		}
		GameObject checker = Build.Obj("CheckerAnchor", parent);
		Build.Slide(Build.Text("IcoChecker", checker, "[challenge done]").gameObject, false, "In");
		Build.Slide(Build.Text("IcoCross", checker, "[challenge open]").gameObject, false, "In");
		Build.Obj("IcoScore", parent);
		Build.Text("TextHighscore", parent);
		Build.Text("TextChallenge", parent);
	}

	static void Settings(GameObject root)
	{
		GameObject go = Build.Obj("Settings", root);
		SettingsMenu menu = Build.Add<SettingsMenu>(go);
		menu.m_RootAnimation = Build.Slide(go, false, "InLeft", "OutLeft");

		menu.m_PoleLeft = Panel("PoleLeft", go, -3, 0);
		GameObject sound = Button("ButtonSound", menu.m_PoleLeft.gameObject, go, "toggle_sound", "btn_sound").gameObject;
		menu.m_SfxEnabled_Icon = Build.Text("IcoSoundOn", sound, "[on]").transform;
		menu.m_SfxDisabled_Icon = Build.Text("IcoSoundOff", sound, "[off]").transform;
		GameObject music = Button("ButtonMusic", menu.m_PoleLeft.gameObject, go, "toggle_music", "btn_music").gameObject;
		menu.m_MusicEnabled_Icon = Build.Text("IcoMusicOn", music, "[on]").transform;
		menu.m_MusicDisabled_Icon = Build.Text("IcoMusicOff", music, "[off]").transform;
		menu.m_PoleMiddle = Panel("PoleMiddle", go, 0, 0);
		Build.Set(menu, "m_langaugeButton", Button("ButtonLanguage", menu.m_PoleMiddle.gameObject, go, "language", "btn_language").transform);
		Button("ButtonControls", menu.m_PoleMiddle.gameObject, go, "controls", "btn_controls");
		menu.m_PoleRight = Panel("PoleRight", go, 3, 0);
		Button("ButtonCredits", menu.m_PoleRight.gameObject, go, "credits", "btn_credits");
		Button("ButtonReset", menu.m_PoleRight.gameObject, go, "reset", "btn_reset");
		menu.m_ControlsPole = Panel("PoleBottom", go, 0, -3);
		Button("ButtonFlipScreen", menu.m_ControlsPole.gameObject, go, "flipscreen", "btn_flipscreen");
		Build.Set(menu, "m_restoreButton", Button("ButtonRestore", menu.m_ControlsPole.gameObject, go, "restore", "btn_restore").transform);
		Build.Set(menu, "m_settingsBackButton", Button("ButtonBack", go, go, "back", "btn_back").gameObject);
		menu.versionNumber = Build.Get<GUIText>(Build.Obj("VersionNumber", go, typeof(GUIText)));
		menu.versionNumber.text = "[version]";

		// language selection: eng ger ita fra esp por are the icons 0..5
		string[] languages = { "eng", "ger", "ita", "fra", "esp", "por" };
		string[] names = { "English", "Deutsch", "Italiano", "Français", "Español", "Português" };
		menu.m_LanguageAButton = Panel("LanguagesA", go, -2, 0);
		menu.m_LanguageBButton = Panel("LanguagesB", go, 2, 0);
		menu.m_LanguageSelectionHeader = Build.Text("Header", menu.m_LanguageAButton.gameObject);
		menu.languageIcons = new GameObject[languages.Length];
		for (int i = 0; i < languages.Length; i++)
		{
			GameObject button = Named("Button_" + languages[i], (i < 3 ? menu.m_LanguageAButton : menu.m_LanguageBButton).gameObject, go, languages[i], names[i]).gameObject;
			menu.languageIcons[i] = Build.Text("IcoSelected_" + languages[i], button, "[selected]").gameObject;
		}
		menu.m_LanguageBackButton = Panel("LanguageBack", go, -4, -3);
		Button("ButtonBack", menu.m_LanguageBackButton.gameObject, go, "back_fromlanguageselection", "btn_back");

		// controls: normal/inverted with their checkers, the three schemes, jump/roar placed at the anchors
		menu.m_ControlsNormalButton = Panel("ControlsNormal", go, -2, 1);
		menu.m_ControlsSelectionHeader = Build.Text("Header", menu.m_ControlsNormalButton.gameObject);
		menu.m_NormalControlCheckerAnim = Checker(Button("ButtonNormal", menu.m_ControlsNormalButton.gameObject, go, "normal", "controls_normal"));
		menu.m_ControlsInvertedButton = Panel("ControlsInverted", go, 2, 1);
		menu.m_InvertedControlCheckerAnim = Checker(Button("ButtonInverted", menu.m_ControlsInvertedButton.gameObject, go, "inverted", "controls_inverted"));
		Button("ButtonSingleHandedOne", menu.m_ControlsInvertedButton.gameObject, go, "SingleHandedOne", "controls_scheme_1");
		Button("ButtonSingleHandedTwo", menu.m_ControlsInvertedButton.gameObject, go, "SingleHandedTwo", "controls_scheme_2");
		Button("ButtonTwoHanded", menu.m_ControlsInvertedButton.gameObject, go, "TwoHanded", "controls_scheme_3");
		menu.m_ControlsBackButton = Panel("ControlsBack", go, -4, -3);
		Button("ButtonBack", menu.m_ControlsBackButton.gameObject, go, "back_from_controlsselection", "btn_back");
		menu.m_ControlsJumpButton = Panel("ControlsJump", Build.Obj("JumpAnchor", go), 0, 0);
		BootScene.Localized("Jump", menu.m_ControlsJumpButton.gameObject, "btn_jump");
		menu.m_ControlsRoarButton = Panel("ControlsRoar", Build.Obj("RoarAnchor", go), 0, 0);
		BootScene.Localized("Roar", menu.m_ControlsRoarButton.gameObject, "btn_roar");
		menu.m_LeftControlAnchor = Build.Obj("LeftControlAnchor", go).transform;
		menu.m_LeftControlAnchor.localPosition = new Vector3(-3, -2, 0);
		menu.m_RightControlAnchor = Build.Obj("RightControlAnchor", go).transform;
		menu.m_RightControlAnchor.localPosition = new Vector3(3, -2, 0);

		menu.m_ResetWarningAnimation = Panel("ResetWarning", Front(go), 0, 0);
		menu.resetWarningText = Build.Text("Text", menu.m_ResetWarningAnimation.gameObject);
		Button("ButtonConfirm", menu.m_ResetWarningAnimation.gameObject, go, "resetconfirm", "btn_yes");
		Button("ButtonCancel", menu.m_ResetWarningAnimation.gameObject, go, "resetcancel", "btn_no");

		menu.creditScreenAnimation = Panel("Credits", go, 0, 0, "InBottom", "OutBottom");
		menu.creditText = Build.Text("CreditText", menu.creditScreenAnimation.gameObject);
		menu.creditTextAnimation = Build.Add<ScrollingTextScript>(menu.creditText.gameObject);
		menu.creditTextAnimation.m_VisibleHeight = 2;
		Build.Set(menu, "m_creditsBackButton", Button("ButtonBack", menu.creditScreenAnimation.gameObject, go, "backfromcredits", "btn_back").gameObject);
	}

	static Animation Checker(ButtonScript button)
	{
		return Build.Add<Animation>(Build.Text("IcoSelected_" + button.m_CallbackParameter, button.gameObject, "[selected]").gameObject);
	}

	static void StageMenu(GameObject root)
	{
		GameObject go = Build.Obj("StageMenu", root);
		StageMenu menu = Build.Add<StageMenu>(go);

		menu.m_PoleCenterAnimation = Panel("PoleCenter", go, 0, -2);
		ButtonScript next = Button("ButtonNext", menu.m_PoleCenterAnimation.gameObject, go, "next", null);
		menu.m_NextLevelButton = next.gameObject;
		menu.m_NextStageButtonText = BootScene.Localized("next", next.gameObject, "btn_next").GetComponent<TextMesh>();
		ButtonScript again = Button("ButtonPlayAgain", menu.m_PoleCenterAnimation.gameObject, go, "playagain", null);
		menu.m_PlayAgainButtonText = BootScene.Localized("playagain", again.gameObject, "btn_playagain").GetComponent<TextMesh>();
		menu.m_PoleLeftAnimation = Panel("PoleLeft", go, -3, 0);
		Button("ButtonMenu", menu.m_PoleLeftAnimation.gameObject, go, "menu", "btn_menu");
		menu.m_WorldMapButton = Button("ButtonWorldMap", menu.m_PoleLeftAnimation.gameObject, go, "worldmap", "btn_worldmap").gameObject;
		menu.m_DifficultyButton = Button("ButtonDifficulty", menu.m_PoleLeftAnimation.gameObject, go, "difficulty", "btn_difficulty").gameObject;
		menu.m_StatisticsButton = Button("ButtonStatistics", menu.m_PoleLeftAnimation.gameObject, go, "statistics", "btn_statistics").gameObject;
		menu.m_PoleRightAnimation = Panel("PoleRight", go, 3, 0);
		Button("ButtonAchievements", menu.m_PoleRightAnimation.gameObject, go, "achievements", "btn_achievements");
		Button("ButtonHighscores", menu.m_PoleRightAnimation.gameObject, go, "highscores", "btn_highscores");
		menu.m_FacebookAnimation = Panel("Facebook", go, -2, -3);
		Named("ButtonFacebook", menu.m_FacebookAnimation.gameObject, go, "facebook", "Facebook");
		menu.m_TwitterAnimation = Panel("Twitter", go, 2, -3);
		Named("ButtonTwitter", menu.m_TwitterAnimation.gameObject, go, "twitter", "Twitter");

		menu.m_ResultHeaderAnimation = Panel("ResultHeader", go, 0, 3, "In", "In_Part2", "Out");
		menu.m_LevelCompletedHeader = BootScene.Localized("CompletedHeader", menu.m_ResultHeaderAnimation.gameObject, "header_completed").GetComponent<TextMesh>();
		menu.m_GameOverHeader = Build.Text("GameOverHeader", menu.m_ResultHeaderAnimation.gameObject);

		menu.m_ResultBoxAnimation = Panel("ResultBox", go, 0, 1);
		GameObject box = menu.m_ResultBoxAnimation.gameObject;
		menu.m_LevelName = Build.Text("LevelName", box);
		menu.m_GameOverTitle = Build.Text("GameOverTitle", box);
		GameObject story = Build.Obj("WorldRampage", box);
		ResultInfo(story);
		menu.m_ResultBoxWorldRampage = story.transform;
		GameObject endless = Build.Obj("FeedingFrenzy", box);
		Build.Obj("IcoScore", endless);
		Build.Text("TextHighscore", endless);
		Build.Text("TextTime", endless);
		menu.m_MultiplierText = Build.Text("Multiplier", endless);
		menu.m_ResultBoxFeedingFrenzy = endless.transform;
		menu.m_ScoreTrophy = Trophy("ScoreTrophy", box, "[new highscore]");
		menu.m_MultiplierTrophy = Trophy("MultiplierTrophy", box, "[best multiplier]");
		menu.m_TimeTrophy = Trophy("TimeTrophy", box, "[longest run]");

		menu.achievmentAnimation = Panel("AchievementPopup", Front(go), 0, 0);
		menu.achievementPopUpHeader = Build.Text("Header", menu.achievmentAnimation.gameObject);
		menu.achievementPopUpText = Build.Text("Text", menu.achievmentAnimation.gameObject);
		Button("ButtonOk", menu.achievmentAnimation.gameObject, go, "achievementpopupconfirm", "btn_ok");
		Named("ButtonFacebook", menu.achievmentAnimation.gameObject, go, "facebookachievement", "Facebook");
		Named("ButtonTwitter", menu.achievmentAnimation.gameObject, go, "twitterachievement", "Twitter");

		Animation reminder = Panel("EndlessReminder", Front(go), 0, 0);
		menu.m_EndlessModeReminderPopUp = reminder.transform;
		menu.m_EndlessModeReminderHeaderText = Build.Text("Header", reminder.gameObject);
		menu.m_EndlessModeReminderText = Build.Text("Text", reminder.gameObject);
		Button("ButtonNotAgain", reminder.gameObject, go, "endless_mode_reminder_button_not_again", "btn_not_again");
		Button("ButtonClose", reminder.gameObject, go, "endless_mode_reminder_button_close", "btn_close");

		// the challenge popup: its default clip shows the text for 2 s, then takes it out
		menu.challengeAnimation = Build.Add<Animation>(Build.Obj("Challenge", go));
		menu.challengeText = Build.Text("Text", menu.challengeAnimation.gameObject);
		Engine.SetClipPose(menu.challengeAnimation, "ChallengePopup", new Vector3(0, 1000, 0));
		Engine.SetClipLength(menu.challengeAnimation, "ChallengePopup", 2);
		menu.challengeAnimation.clip = menu.challengeAnimation["ChallengePopup"].clip;
		menu.m_HappyZillaAnim = Build.Add<Animation>(Build.Obj("HappyZilla", go));
		menu.m_SadZillaAnim = Build.Add<Animation>(Build.Obj("SadZilla", go));
		menu.m_LandmarkAnimations = new Animation[Cities.Length];
		for (int i = 0; i < Cities.Length; i++)
		{
			menu.m_LandmarkAnimations[i] = Build.Add<Animation>(Build.Obj("Landmark_" + Cities[i], go));
		}
		Build.Set(menu, "m_purchaseBanner", Banner(go, go));
	}

	static Animation Trophy(string name, GameObject parent, string text)
	{
		GameObject go = Build.Text(name, parent, text).gameObject;
		go.active = false;
		return Build.Add<Animation>(go);
	}

	static void EndScreen(GameObject root)
	{
		GameObject go = Build.Obj("EndScreen", Front(root));
		EndScreenMenu menu = Build.Add<EndScreenMenu>(go);
		menu.m_RootAnimation = Build.Slide(go, false, "InRight", "OutRight");
		menu.m_ZillaAnim = Build.Add<Animation>(Build.Obj("Zilla", go));
		BootScene.Localized("Text", go, "game_won_text");
		Button("ButtonContinue", go, go, "game_won_continue", "btn_continue");
	}

	static void Statistics(GameObject root)
	{
		GameObject go = Build.Obj("RootStatistics", Front(root));
		StatisticScript statistics = Build.Add<StatisticScript>(go);
		statistics.statisticsScreenAnimaion = Panel("Statistics", go, 0, 0, "InBottom", "OutBottom");
		GameObject columns = Build.Obj("Columns", statistics.statisticsScreenAnimaion.gameObject);
		statistics.statisticsTextAnimation = Build.Add<ScrollingTextScript>(columns);
		statistics.statisticsTextAnimation.movementPerSecond = new Vector3(0, 4, 0);
		statistics.statisticsTextLeft = Build.Text("Left", columns);
		statistics.statisticsTextRight = Build.Text("Right", columns);
		statistics.statisticsTextRight.transform.localPosition = new Vector3(4, 0, 0);
		Button("ButtonBack", statistics.statisticsScreenAnimaion.gameObject, go, "leave_statistics", "btn_back").transform.localPosition = new Vector3(-6, -4, 0);
	}

	static void Popups(GameObject root)
	{
		GameObject purchase = Build.Obj("PurchasePopup", Front(root));
		PurchasePopup popup = Build.Add<PurchasePopup>(purchase);
		purchase.transform.localPosition = new Vector3(0, 1000, 0);
		for (int i = 1; i <= 4; i++)
		{
			Build.Set(popup, "m_infoLine" + i, BootScene.Localized("InfoLine" + i, purchase, "purchase_info_" + i));
		}
		Build.Set(popup, "m_PurchaseButton", Button("ButtonBuy", purchase, purchase, "buy", "btn_buy"));
		Button("ButtonBack", purchase, purchase, "purchaseback", "btn_back");
		Build.Set(popup, "m_flurryRewardButton", Button("ButtonReward", purchase, purchase, "getreward", "btn_get_reward").transform);

		GameObject noInternet = Build.Obj("NoInternetPopup", Front(root));
		Build.Set(Build.Add<NoInternetPopup>(noInternet), "m_rootAnim", Build.Slide(noInternet, false, "In", "Out"));
		BootScene.Localized("Text", noInternet, "no_internet");
		Button("ButtonClose", noInternet, noInternet, "noconnectionclose", "btn_close");
	}

	/// <summary>A holder one unit nearer the camera than its parent: popups cover the menu under them.</summary>
	static GameObject Front(GameObject parent)
	{
		GameObject go = Build.Obj("Front", parent);
		go.transform.localPosition = new Vector3(0, 0, -1);
		return go;
	}

	/// <summary>A panel at (x, y) that its In clips bring into view and its Out clips take out (In/Out unless named).</summary>
	static Animation Panel(string name, GameObject parent, float x, float y, params string[] clips)
	{
		return Panel(name, parent, x, y, false, clips);
	}

	static Animation Panel(string name, GameObject parent, float x, float y, bool shown, params string[] clips)
	{
		GameObject go = Build.Obj(name, parent);
		go.transform.localPosition = new Vector3(x, y, 0);
		return Build.Slide(go, shown, clips.Length > 0 ? clips : new string[] { "In", "Out" });
	}

	/// <summary>A button with a localized label (none when loca is null).</summary>
	static ButtonScript Button(string name, GameObject parent, GameObject callback, string parameter, string loca)
	{
		ButtonScript button = Build.Button(name, parent, callback, parameter);
		if (loca != null)
		{
			BootScene.Localized(parameter, button.gameObject, loca);
		}
		return button;
	}

	/// <summary>A button labelled with a name that is the same in every language.</summary>
	static ButtonScript Named(string name, GameObject parent, GameObject callback, string parameter, string label)
	{
		ButtonScript button = Build.Button(name, parent, callback, parameter);
		Build.Text(parameter, button.gameObject, label);
		return button;
	}

	/// <summary>The purchase banner of a menu ("AnchorButtonPurchaseBanner", which a purchase switches off).</summary>
	static Transform Banner(GameObject parent, GameObject menu)
	{
		Animation banner = Panel("AnchorButtonPurchaseBanner", parent, 0, 4);
		Button("ButtonPurchaseBanner", banner.gameObject, menu, "purchasebanner", "btn_unlockfullgame");
		return banner.transform;
	}
}
