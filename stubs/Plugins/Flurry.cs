// Stand-in for the Flurry SDK: analytics sessions and AppCircle. Prints the calls, sends nothing.
using UnityEngine;

public class FlurryAnalytics
{
	public void StartSession(string apiKey) { Debug.Log("Flurry: session started"); }
	public void EndSession() { Debug.Log("Flurry: session ended"); }
}

public class FlurryAppCircle
{
	public void Init(object config) { Debug.Log("Flurry AppCircle: init " + config.GetType().Name); }
}
