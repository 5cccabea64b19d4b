/// <summary>
/// Flurry AppCircle configuration handed to the AppCircle plugin at start.
/// </summary>
internal interface IFlurryAppCircleConfig
{
}
