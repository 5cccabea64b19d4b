/// <summary>
/// Credentials of a social plugin.
/// </summary>
internal interface ISocialPluginConfig
{
	string AppName { get; }
	string AppKey { get; }
	string AppSecret { get; }
	string AppId { get; }
}
