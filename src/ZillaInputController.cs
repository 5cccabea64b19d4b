using UnityEngine;

/// <summary>
/// On-screen game button (jump, roar, pause) on a collider object. pressed is true between the
/// engine's OnMouseDown and OnMouseUp/OnMouseExit while the button is not hidden. Hide() disables
/// it and its renderers; a button set always visible (tutorial, endless easy) keeps showing but
/// still does not react while hidden.
/// </summary>
public class ZillaInputController : MonoBehaviour
{
	internal bool pressed = false;
	internal bool m_Hidden = false;

	private bool m_AlwaysVisible = false;

	private void OnMouseDown()
	{
		if (!m_Hidden)
		{
			pressed = true;
		}
	}

	private void OnMouseUp()
	{
		pressed = false;
	}

	private void OnMouseExit()
	{
		pressed = false;
	}

	internal void Hide()
	{
		m_Hidden = true;
		pressed = false;
		if (!m_AlwaysVisible)
		{
			SetRenderersEnabled(false);
		}
	}

	internal void Unhide()
	{
		m_Hidden = false;
		SetRenderersEnabled(true);
	}

	internal void SetAlwaysVisible(bool flag)
	{
		m_AlwaysVisible = flag;
		if (flag)
		{
			SetRenderersEnabled(true);
		}
	}

	internal Vector3 GetPosition()
	{
		return transform.position;
	}

	internal void SetPosition(Vector3 position)
	{
		transform.position = position;
	}

	private void SetRenderersEnabled(bool flag)
	{
		foreach (Renderer r in gameObject.GetComponentsInChildren(typeof(Renderer)))
		{
			r.enabled = flag;
		}
	}
}
