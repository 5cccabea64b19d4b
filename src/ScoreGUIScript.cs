using UnityEngine;

/// <summary>
/// Score HUD of a run. AddScore adds points × multiplier; points gathered within m_ComboTime of the
/// previous ones continue the combo, the best combo of the run is kept. AddScoreOnce adds a flat bonus.
/// Shows score and multiplier on the optional TextMeshes.
/// </summary>
public class ScoreGUIScript : MonoBehaviour
{
	public TextMesh m_ScoreText;
	public TextMesh m_MultiplierText;
	public float m_ComboTime = 1.5f;

	private ulong m_Score = 0;
	private ulong m_Multiplier = 1;
	private ulong m_Combo = 0;
	private ulong m_MaxCombo = 0;
	private float m_LastScoreTime = float.MinValue;

	internal void AddScore(ulong value)
	{
		ulong points = value * m_Multiplier;
		m_Score += points;

		m_Combo = (Time.time - m_LastScoreTime <= m_ComboTime) ? m_Combo + points : points;
		m_LastScoreTime = Time.time;
		if (m_Combo > m_MaxCombo)
		{
			m_MaxCombo = m_Combo;
		}
		UpdateTexts();
	}

	internal void AddScoreOnce(ulong value)
	{
		m_Score += value;
		UpdateTexts();
	}

	internal void IncrementMultiplier()
	{
		m_Multiplier++;
		UpdateTexts();
	}

	internal void SetScore(ulong score)
	{
		m_Score = score;
		UpdateTexts();
	}

	internal void SetMultiplier(ulong multiplier)
	{
		m_Multiplier = multiplier;
		UpdateTexts();
	}

	internal void SetMaxCombo(ulong maxCombo)
	{
		m_MaxCombo = maxCombo;
	}

	internal ulong GetScore()
	{
		return m_Score;
	}

	internal int GetMultiplier()
	{
		return (int)m_Multiplier;
	}

	internal ulong GetMaxCombo()
	{
		return m_MaxCombo;
	}

	private void UpdateTexts()
	{
		if (m_ScoreText != null)
		{
			m_ScoreText.text = m_Score.ToString();
		}
		if (m_MultiplierText != null)
		{
			m_MultiplierText.text = "x" + m_Multiplier;
		}
	}
}
