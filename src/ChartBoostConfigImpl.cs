/// <summary>
/// ChartBoost configuration handed to the ChartBoost plugin at start.
/// </summary>
internal class ChartBoostConfigImpl
{
}
