using UnityEngine;

/// <summary>
/// A network the game posts to. A post needs the internet: offline it returns false (the caller
/// shows the no-internet popup), else it goes to the network's plugin.
/// </summary>
internal abstract class SocialWrapperBase
{
	internal bool PostMessage(string message)
	{
		return PostMessageWithOptions(message, string.Empty, string.Empty, string.Empty, string.Empty);
	}

	internal bool PostMessageWithOptions(string message, string link, string linkName, string linkToImage, string caption)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("no internet: post not sent");
			return false;
		}
		Post(message, link, linkName, linkToImage, caption);
		return true;
	}

	protected abstract void Post(string message, string link, string linkName, string linkToImage, string caption);
}
