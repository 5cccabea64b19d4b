using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Player data of the session: selected city/stage, the menu to enter after a level and the
/// statistics. Persistent statistics live in PlayerPrefs (one string, see SaveStatistics);
/// volatile ones belong to the current run and are dropped by ResetVolatileStatistics.
/// </summary>
internal class SingletonPlayer
{
	private const string STATISTICS_KEY = "statistics";

	private static SingletonPlayer m_Instance = null;
	internal static SingletonPlayer Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new SingletonPlayer();
			}
			return m_Instance;
		}
	}

	internal string m_SelectedCity = string.Empty;
	internal string m_SelectedStage = string.Empty;
	internal string m_NextLevelCity = string.Empty;
	internal MenuState m_MenuStateToLoad = MenuState.Unknown;
	internal int m_CityIndexWhichUnlocksNewCity = -1;

	private Dictionary<string, ulong> m_PersistentStatistics = new Dictionary<string, ulong>();
	private Dictionary<string, ulong> m_VolatileStatistics = new Dictionary<string, ulong>();

	/// <summary>
	/// Adds value to the statistic (created at 0 when missing).
	/// </summary>
	internal void Track(string name, ulong value, bool persistent)
	{
		Dictionary<string, ulong> statistics = persistent ? m_PersistentStatistics : m_VolatileStatistics;
		ulong oldValue;
		statistics.TryGetValue(name, out oldValue);
		statistics[name] = oldValue + value;
	}

	/// <summary>
	/// Sets the statistic to value (created when missing).
	/// </summary>
	internal void TrackAndOverride(string name, ulong value, bool persistent)
	{
		Dictionary<string, ulong> statistics = persistent ? m_PersistentStatistics : m_VolatileStatistics;
		statistics[name] = value;
	}

	/// <summary>
	/// Whether the statistic exists (persistent or volatile); value is 0 when it does not.
	/// </summary>
	internal bool GetStatistic(string name, out ulong value)
	{
		return m_PersistentStatistics.TryGetValue(name, out value) || m_VolatileStatistics.TryGetValue(name, out value);
	}

	internal ulong GetStatistic(string name)
	{
		ulong value;
		GetStatistic(name, out value);
		return value;
	}

	internal void ResetVolatileStatistics()
	{
		m_VolatileStatistics.Clear();
	}

	internal void Clear()
	{
		m_PersistentStatistics.Clear();
		m_VolatileStatistics.Clear();
	}

	/// <summary>
	/// Writes the persistent statistics as "name=value;..." (names URI-escaped) to one PlayerPrefs key.
	/// </summary>
	internal void SaveStatistics()
	{
		StringBuilder data = new StringBuilder();
		foreach (KeyValuePair<string, ulong> statistic in m_PersistentStatistics)
		{
			data.Append(Uri.EscapeDataString(statistic.Key)).Append('=').Append(statistic.Value).Append(';');
		}
		PlayerPrefs.SetString(STATISTICS_KEY, data.ToString());
		PlayerPrefs.Save();
	}

	internal void LoadStatistics()
	{
		m_PersistentStatistics.Clear();
		foreach (string entry in PlayerPrefs.GetString(STATISTICS_KEY, string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] pair = entry.Split('=');
			m_PersistentStatistics[Uri.UnescapeDataString(pair[0])] = Convert.ToUInt64(pair[1]);
		}
		Debug.Log("statistics loaded: " + m_PersistentStatistics.Count);
	}
}
