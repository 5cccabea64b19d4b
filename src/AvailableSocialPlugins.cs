/// <summary>
/// Networks the game posts to.
/// </summary>
enum AvailableSocialPlugins
{
	Facebook,
	Twitter
}
