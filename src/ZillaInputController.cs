using UnityEngine;

/// <summary>
/// On-screen game button (jump, roar, pause) on a collider object. pressed is true while a touch
/// (not ending) lies on its collider, seen through the main camera as the game's touch code sees
/// the menus, and the button is not hidden. Hide() disables it and its renderers; a button set
/// always visible (tutorial, endless easy) keeps showing but still does not react while hidden.
/// </summary>
public class ZillaInputController : MonoBehaviour
{
	internal bool m_Hidden = false;

	private bool m_AlwaysVisible = false;

	internal bool pressed
	{
		get
		{
			Camera cam = Camera.main;
			if (m_Hidden || cam == null)
			{
				return false;
			}
			foreach (Touch t in Input.touches)
			{
				RaycastHit hit;
				if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled &&
					Physics.Raycast(cam.ScreenPointToRay(t.position), out hit, 100) && hit.collider == collider)
				{
					return true;
				}
			}
			return false;
		}
	}

	internal void Hide()
	{
		m_Hidden = true;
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
