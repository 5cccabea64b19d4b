/*
 * Stretches the health display's local x and y scale to fit the screen shape, leaving z unchanged.
 */
using UnityEngine;

public class CriticalHealthDisplayAdjustment : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Ratios are checked in the order 4:3, 3:2, 16:9, 16:10. An aspect of at least 1.6666,
		// about 5:3, is the fallback, and any other shape keeps its scale and is only logged.
		if(AppInfoService.IsCurrentAspectRatio(4,3))
		{
			Debug.Log("take 4:3 format for health display");
			Vector3 scale = this.transform.localScale;
			scale.x = 1.0f;
			scale.y = 1.05f;
			this.transform.localScale = scale;
		}
		else if(AppInfoService.IsCurrentAspectRatio(3,2))
		{
			Debug.Log("take 2:3 format for health display");
			Vector3 scale = this.transform.localScale;
			scale.x = 1.0f;
			scale.y = 0.9f;
			this.transform.localScale = scale;
		}
		else if(AppInfoService.IsCurrentAspectRatio(16,9))
		{
			Debug.Log("take 16:9 scaling for health display");
			Vector3 scale = this.transform.localScale;
			scale.x = 1.2f;
			scale.y = 0.9f;
			this.transform.localScale = scale;
		}
		else if(AppInfoService.IsCurrentAspectRatio(16,10))
		{
			Debug.Log("take 16:10 scaling for health display");
			Vector3 scale = this.transform.localScale;
			scale.x = 1.075f;
			scale.y = 0.95f;
			this.transform.localScale = scale;
		}
		else if(Camera.mainCamera.aspect >= 1.6666f)
		{
			Debug.Log("take 1,66667 scaling for health display");
			Vector3 scale = this.transform.localScale;
			scale.x = 1.15f;
			scale.y = 0.9f;
			this.transform.localScale = scale;
		}
		else
		{
			Debug.Log("unknown format: " + Camera.mainCamera.aspect);
		}
	}
}
