using UnityEngine;

/// <summary>
/// A collider button. On release it sends m_CallbackParameter to m_CallbackFunction (by default
/// "PlayerInput") of the m_CallbackScript object. Entering shows the pressed look (slightly smaller),
/// leaving cancels it without firing. The game's touch code calls OnMouseEnter/OnMouseUp/OnMouseLeave.
/// </summary>
public class ButtonScript : MonoBehaviour
{
	public GameObject m_CallbackScript;
	public string m_CallbackFunction = "PlayerInput";
	public string m_CallbackParameter;
	public Animation m_ButtonAnimations;

	private bool m_ShowsPressed = false;
	private Vector3 m_UnpressedScale;

	public void Start()
	{
		InitButton();
	}

	public virtual void InitButton()
	{
		if (m_ButtonAnimations == null)
		{
			m_ButtonAnimations = (Animation)GetComponent(typeof(Animation));
		}
	}

	public void OnMouseEnter()
	{
		if (!m_ShowsPressed)
		{
			m_UnpressedScale = transform.localScale;
			transform.localScale = m_UnpressedScale * 0.9f;
			m_ShowsPressed = true;
		}
	}

	public void OnMouseLeave()
	{
		if (m_ShowsPressed)
		{
			transform.localScale = m_UnpressedScale;
			m_ShowsPressed = false;
		}
	}

	public virtual void OnMouseUp()
	{
		OnMouseLeave();
		if (m_CallbackScript != null)
		{
			if (m_ButtonAnimations != null && m_ButtonAnimations["Pressed"] != null)
			{
				m_ButtonAnimations.Play("Pressed");
			}
			m_CallbackScript.SendMessage(m_CallbackFunction, m_CallbackParameter);
		}
	}
}
