using UnityEngine;

/// <summary>
/// A stage of a city in the stage_config: speeds, challenge, colours and its sub-stages.
/// </summary>
internal class Stage
{
	internal float StartSpeed;
	internal float SpeedIncreaseTime;
	internal float SpeedIncreaseValue;
	internal string ChallangeObject;
	internal int ChallangeCount;
	internal Color TaintColor;
	internal Color SkyColor;

	private SubStage[] m_SubStages = new SubStage[0];

	/// <summary>
	/// Sizes the sub-stage slots (the name follows the file's num_substages caller).
	/// </summary>
	internal void SetStageCount(int count)
	{
		m_SubStages = new SubStage[count];
	}

	internal void SetSubStage(int index, SubStage subStage)
	{
		m_SubStages[index] = subStage;
	}

	/// <summary>
	/// The sub-stage in slot index, null for an unset or out-of-range slot.
	/// </summary>
	internal SubStage GetStage(int index)
	{
		return (index >= 0 && index < m_SubStages.Length) ? m_SubStages[index] : null;
	}

	internal int GetSubStageCount()
	{
		return m_SubStages.Length;
	}
}
