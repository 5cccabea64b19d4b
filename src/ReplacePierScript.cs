/*
 * Any trigger entering this object's collider asks the StartUp object's script to place the start
 * pier.
 */
using UnityEngine;

public class ReplacePierScript : MonoBehaviour 
{
	public void OnTriggerEnter()
	{
		StartUpGameScript startUp = (StartUpGameScript)(GameObject.Find("StartUp").GetComponent(typeof(StartUpGameScript)));
		startUp.PlaceStartPier();
	}
}
