/*
 * A no-connection popup that registers itself with Runner on Start and slides in and out by
 * playing its root In and Out clips.
 */
using UnityEngine;

class NoInternetPopup : MonoBehaviour 
{
	[SerializeField]
	Animation m_rootAnim;
	
	void Start()
	{
		Runner.Instance.m_NoInternetPopup = this;
	}
	
	internal void PlayInAnim()
	{
		m_rootAnim.Play("In");
	}
	
	internal void PlayOutAnim()
	{
		m_rootAnim.Play("Out");
	}
	
	private void PlayerInput(string param)
	{
		switch (param)
		{
		case "noconnectionclose":
			PlayOutAnim();
			break;
		default:
			break;
		}
	}
}
