// Stand-in for the Facebook Android plugin: prints what would be posted.
using UnityEngine;

public static class FacebookAndroid
{
	public static void showPostMessageDialogWithOptions(string link, string linkName, string linkToImage, string caption)
	{
		Debug.Log("Facebook: post dialog for " + linkName + " " + link + " (" + caption + ")");
	}

	public static void postMessageWithOptions(string message, string link, string linkName, string linkToImage, string caption)
	{
		Debug.Log("Facebook: would post \"" + message + "\" " + link);
	}
}
