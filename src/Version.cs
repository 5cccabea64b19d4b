/// <summary>
/// Identity of the built app (global on purpose: wins over System.Version in files using System).
/// </summary>
internal static class Version
{
	internal static string BundleIdentifier
	{
		get { return "com.example.arcaderunner.free"; }
	}
}
