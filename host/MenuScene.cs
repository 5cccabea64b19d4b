// The menu scene "LoadingScreen" (to be written).
static class MenuScene
{
	internal static void Register()
	{
	}
}
