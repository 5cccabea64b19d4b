/// <summary>
/// A sub-stage (level piece) of a stage in the stage_config.
/// </summary>
internal class SubStage
{
	internal float Length;
	internal float StartHeight;
	internal float EndHeight;
	internal bool StartPier;
	internal bool EndPier;
	internal int SpeedCategory;
	internal int Difficulty;
}
