static class MenuScene { internal static void Register() { } }
static class GameScenes { internal static void Register() { } }
