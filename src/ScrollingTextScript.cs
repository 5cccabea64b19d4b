using System;
using UnityEngine;

/// <summary>
/// Scrolls its object (holding the TextMesh, or its parent) upwards from the start position to the
/// end of the text: line count × m_LineHeight minus the visible m_VisibleHeight. Play starts from the
/// start position and moves by movementPerSecond, Pause stops the motion (Move still works), Stop
/// goes back to the start. GetMaxPosTime is the time spent at the end while started.
/// </summary>
public class ScrollingTextScript : MonoBehaviour
{
	public Vector3 movementPerSecond = new Vector3(0, 1, 0);
	public float m_LineHeight = 0.5f;
	public float m_VisibleHeight = 6.0f;

	private Vector3 m_StartPosition;
	private bool m_Started = false;
	private bool m_Moving = false;
	private float m_MaxPosTime = 0;

	public void Awake()
	{
		m_StartPosition = transform.localPosition;
	}

	public void Update()
	{
		if (!m_Started)
		{
			return;
		}
		if (m_Moving)
		{
			Move(movementPerSecond * Time.deltaTime);
		}
		m_MaxPosTime = BottomReached ? m_MaxPosTime + Time.deltaTime : 0;
	}

	internal void Play()
	{
		transform.localPosition = m_StartPosition;
		m_MaxPosTime = 0;
		m_Started = true;
		m_Moving = true;
	}

	internal void Pause()
	{
		m_Moving = false;
	}

	internal void Stop()
	{
		transform.localPosition = m_StartPosition;
		m_MaxPosTime = 0;
		m_Started = false;
		m_Moving = false;
	}

	/// <summary>
	/// Moves by delta, kept between the start and the end position.
	/// </summary>
	internal void Move(Vector3 delta)
	{
		Vector3 position = transform.localPosition + delta;
		position.y = Math.Max(m_StartPosition.y, Math.Min(m_StartPosition.y + GetScrollLength(), position.y));
		transform.localPosition = position;
	}

	internal bool BottomReached
	{
		get { return transform.localPosition.y >= m_StartPosition.y + GetScrollLength(); }
	}

	internal float GetMaxPosTime()
	{
		return m_MaxPosTime;
	}

	private float GetScrollLength()
	{
		TextMesh text = (TextMesh)gameObject.GetComponentInChildren(typeof(TextMesh));
		int lines = text.text.Split('\n').Length;
		return Math.Max(0, lines * m_LineHeight - m_VisibleHeight);
	}
}
