/// <summary>
/// Tapjoy account of the game.
/// </summary>
internal class TapJoyConfigImpl
{
	internal string AppId
	{
		get { return "YOUR_TAPJOY_APP_ID"; }
	}

	internal string AppSecret
	{
		get { return "YOUR_TAPJOY_APP_SECRET"; }
	}
}
