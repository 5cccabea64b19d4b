/*
 * Platform calls with fixed results: music never playing, orientation ignored.
 */
using UnityEngine;



public class PlatformWrapper
{
		
	public static bool IsMusicPlaying()
	{
		return false;
	}
	
	public static void SetDeviceOrientation(int index)
	{
	}


}
