/// <summary>
/// Flurry AppCircle configuration of the Android build.
/// </summary>
internal class FlurryAppCircleConfigAndroidImpl : IFlurryAppCircleConfig
{
}
