/*
 * Switches the ZillaControl object into or out of the swim state when it enters the trigger,
 * depending on the SetSwimState flag.
 */
using UnityEngine;

public class CallSetSwimStateTrigger : MonoBehaviour {
	public bool SetSwimState = true;
	public void OnTriggerEnter(Collider other)
	{		
		if(other.gameObject.name != "ZillaControl")
			return;
		if(SetSwimState)
			((ZillaController)GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController))).EnterSwimState();
		else
			((ZillaController)GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController))).LeaveSwimState();
	}
}
