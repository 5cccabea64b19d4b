/*
 * When the ZillaControl object enters the trigger, this calls PlayerDied(false) on its
 * ZillaController.
 */
using UnityEngine;

public class GameCompleted : MonoBehaviour {
	public bool SetSwimState = true;
	public void OnTriggerEnter(Collider other)
	{		
		if(other.gameObject.name != "ZillaControl")
			return;
		ZillaController zilla = (ZillaController)other.gameObject.GetComponent(typeof(ZillaController));
		zilla.PlayerDied(false);
	}
}
