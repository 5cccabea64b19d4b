/// <summary>
/// A city of the stage_config: its name and its stages (slot = file id - 1).
/// </summary>
internal class City
{
	internal string Name;

	private Stage[] m_Stages = new Stage[0];

	internal void InitStages(int count)
	{
		m_Stages = new Stage[count];
	}

	internal void SetStage(int index, Stage stage)
	{
		m_Stages[index] = stage;
	}

	/// <summary>
	/// The stage in slot index, null for an unset or out-of-range slot.
	/// </summary>
	internal Stage GetStage(int index)
	{
		return (index >= 0 && index < m_Stages.Length) ? m_Stages[index] : null;
	}
}
