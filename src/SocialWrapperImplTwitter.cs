/// <summary>
/// Posts through the Twitter plugin; a link goes after the message.
/// </summary>
internal class SocialWrapperImplTwitter : SocialWrapperBase
{
	protected override void Post(string message, string link, string linkName, string linkToImage, string caption)
	{
		TwitterAndroid.postStatusUpdate(link.Length > 0 ? message + " " + link : message);
	}
}
