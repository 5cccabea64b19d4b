/// <summary>
/// Menu screens of the menu scene. Unknown is the default: nothing to load or enter.
/// </summary>
enum MenuState
{
	Unknown,
	SplashScreen,
	MainMenu,
	Settings,
	Achievements,
	Highscores,
	GameModes,
	StageSelect,
	Game,
	StageCompleted,
	GameOver
}
