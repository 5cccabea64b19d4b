using UnityEngine;

/// <summary>
/// 2D follow camera. Keeps target + offset + movement offset in view: x directly, y smoothed and
/// kept between the min and max height. Below the lower death end the camera stops following down.
/// </summary>
public class SmoothFollow2D : MonoBehaviour
{
	public Transform target;
	public Vector2 offset = new Vector2(0, 0);
	public float smoothTime = 0.3f;

	private Vector2 m_MovementOffset = new Vector2(0, 0);
	private float m_MinY = float.MinValue;
	private float m_MaxY = float.MaxValue;
	private float m_LowerDeathEnd = float.MinValue;
	private float m_VelocityY = 0;

	public void LateUpdate()
	{
		if (target == null)
		{
			GameObject player = GameObject.Find("ZillaControl");
			if (player == null)
			{
				return;
			}
			target = player.transform;
		}

		Vector3 position = transform.position;
		float wantedY = target.position.y + offset.y + m_MovementOffset.y;
		if (target.position.y < m_LowerDeathEnd && wantedY < position.y)
		{
			wantedY = position.y;
		}
		if (wantedY > m_MaxY)
		{
			wantedY = m_MaxY;
		}
		if (wantedY < m_MinY)
		{
			wantedY = m_MinY;
		}

		position.x = target.position.x + offset.x + m_MovementOffset.x;
		position.y = Mathf.SmoothDamp(position.y, wantedY, ref m_VelocityY, smoothTime);
		transform.position = position;
	}

	internal void SetMovementOffset(Vector2 movementOffset)
	{
		m_MovementOffset = movementOffset;
	}

	/// <summary>
	/// Lowest camera height for a chapter starting at minY: the ground stays in the lower quarter of the view.
	/// </summary>
	internal void SetMinY(float minY, float orthoSize)
	{
		m_MinY = minY + orthoSize * 0.5f;
	}

	internal void SetMaxY(float maxY)
	{
		m_MaxY = maxY;
	}

	internal void SetLowerDeathEnd(float lowerDeathEnd)
	{
		m_LowerDeathEnd = lowerDeathEnd;
	}
}
