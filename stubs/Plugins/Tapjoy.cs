// Stand-in for the Tapjoy offer-wall SDK: prints the call, shows nothing.
using UnityEngine;

public class TapjoyPlugin
{
	public void Init(string appId, string secretKey)
	{
		Debug.Log("Tapjoy: init " + appId);
	}
}
