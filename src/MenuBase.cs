using UnityEngine;

public abstract class MenuBase : MonoBehaviour
{	
	// public stuff
	public Transform m_Root;
	public Camera m_SecondaryCam;
	
	public Animation m_RootAnimation; // Transform root
	
	// protected stuff
	protected bool m_Active;
	
	public void SetActive(bool flag)
	{
		m_Active = flag;
	}
	
	/// <summary>
	/// Players inputs the specified param.
	/// </summary>
	/// Input has to be evaluated
	/// <param name='param'>Parameter.</param>
	public abstract void PlayerInput (string param);
	
	internal virtual void FadeIn(string parameter)
	{
		
	}
	
	internal virtual void FadeOut(string parameter)
	{
		
	}
}
