/*
 * Turns off GUI layout on wake and ignores controller hits, since its handler is empty.
 */
using UnityEngine;

public class RoarDetectionScript : MonoBehaviour
{
	public RoarDetectionScript()
	{
		
	}
	public void Awake()
	{
		useGUILayout = false;
	}

	public void OnControllerColliderHit(ControllerColliderHit hit)
	{
	}
}
