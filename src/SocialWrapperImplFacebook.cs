/// <summary>
/// Posts through the Facebook plugin.
/// </summary>
internal class SocialWrapperImplFacebook : SocialWrapperBase
{
	protected override void Post(string message, string link, string linkName, string linkToImage, string caption)
	{
		FacebookAndroid.postMessageWithOptions(message, link, linkName, linkToImage, caption);
	}
}
