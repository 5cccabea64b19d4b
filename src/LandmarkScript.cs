using UnityEngine;

/// <summary>
/// Background landmark of the city being played (landmarks in city index order). One is active at
/// a time; FadeOutActiveLandmark plays its "FadeOut" clip when it has one, else hides it.
/// </summary>
public class LandmarkScript : MonoBehaviour
{
	public GameObject[] landmarks = new GameObject[0];

	private int m_ActiveLandmark = -1;

	internal void Init()
	{
		foreach (GameObject landmark in landmarks)
		{
			if (landmark != null)
			{
				landmark.SetActiveRecursively(false);
			}
		}
		m_ActiveLandmark = -1;
	}

	internal void SwitchToLandmark(int index)
	{
		if (m_ActiveLandmark >= 0 && landmarks[m_ActiveLandmark] != null)
		{
			landmarks[m_ActiveLandmark].SetActiveRecursively(false);
		}
		m_ActiveLandmark = (index >= 0 && index < landmarks.Length) ? index : -1;
		if (m_ActiveLandmark >= 0 && landmarks[m_ActiveLandmark] != null)
		{
			landmarks[m_ActiveLandmark].SetActiveRecursively(true);
		}
	}

	internal void FadeOutActiveLandmark()
	{
		if (m_ActiveLandmark < 0 || landmarks[m_ActiveLandmark] == null)
		{
			return;
		}
		Animation fade = landmarks[m_ActiveLandmark].animation;
		if (fade != null && fade["FadeOut"] != null)
		{
			fade.Play("FadeOut");
		}
		else
		{
			landmarks[m_ActiveLandmark].SetActiveRecursively(false);
		}
	}
}
