/*
 * Shows the highest, latest and lowest average frame rate in a GUIText and colors it by the latest
 * value.
 */
using UnityEngine;

public class FPS : MonoBehaviour {
	public float updateInterval = 0.5f;

	private float accum = 0;
	private int frames = 0;
	private float timeleft;
	private float maxFrames = 0f;
	private float minFrames = 999f;
	private float minTimer;
	private bool minEnabled = false;
	
	void Start()
	{
		if( !guiText )
		{
			enabled = false;
			return;
		}
		timeleft = updateInterval;
	}

	public void Awake()
	{
		useGUILayout = false;
	}
	
	void Update()
	{
		if( Time.deltaTime <= 0 ) return;	// paused (timeScale 0): no frame time, and 0/0 showed "NaN FPS" after the pause
		timeleft -= Time.deltaTime;
		// Sums per-frame rates: 30 frames of 1/60 s at timeScale 1 add up to 1800, which averages
		// to 60 over the interval.
		accum += Time.timeScale/Time.deltaTime;
		++frames;

		if( timeleft <= 0.0 )
		{
			float fps = accum/frames;
			if(fps > maxFrames) maxFrames = fps;
			// minTimer starts at 0, so the first interval only enables the minimum and is left out
			// of it.
			if(!minEnabled)
			{
				minTimer -= Time.deltaTime;
				if(minTimer <= 0)
					minEnabled = true;
			}
			else
			{
				if(fps < minFrames) minFrames = fps;
			}
			
			string format = System.String.Format("{0:F2} FPS", maxFrames) + "\n" + System.String.Format("{0:F2} FPS", fps) + "\n" +System.String.Format("{0:F2} FPS", minFrames);
			guiText.text = format;

			// Below 10 is red, 10 to under 30 is yellow, and anything higher is green.
			if(fps < 10)
				guiText.material.color = Color.red;
			else if(fps < 30)
				guiText.material.color = Color.yellow;
		 	else
		 		guiText.material.color = Color.green;

			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
}
