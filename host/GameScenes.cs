// The game scenes (to be written).
static class GameScenes
{
	internal static void Register()
	{
	}
}
