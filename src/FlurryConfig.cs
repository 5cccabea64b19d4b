/// <summary>
/// Flurry analytics keys per edition.
/// </summary>
internal static class FlurryConfig
{
	internal static string GetFlurryApiKey(string bundleIdentifier)
	{
		return bundleIdentifier.EndsWith(".free") ? "FLURRY_KEY_FREE" : "FLURRY_KEY_HD";
	}
}
