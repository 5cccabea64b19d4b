// Stand-in for the Twitter Android plugin: prints the post.
using UnityEngine;

public static class TwitterAndroid
{
	public static void postStatusUpdate(string status)
	{
		Debug.Log("Twitter: would post \"" + status + "\"");
	}
}
