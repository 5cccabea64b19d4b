/// <summary>
/// Hands out the one instance of each outside service the game talks to.
/// </summary>
internal static class DIContainer
{
	/// <summary>
	/// The initializers create each field once, before the class is first used, and no shown code
	/// assigns them again, so every getter below returns the same shared instance to all callers.
	/// </summary>
	private static TapjoyPlugin m_Tapjoy = new TapjoyPlugin();
	private static FlurryAnalytics m_Analytics = new FlurryAnalytics();
	private static FlurryAppCircle m_AppCircle = new FlurryAppCircle();
	private static ChartBoostPlugin m_ChartBoost = new ChartBoostPlugin();
	private static OpenFeintAndroidFacade m_OpenFeint = new OpenFeintAndroidFacade();
	private static RewardServerRequest m_RestWebRequest = new RewardServerRequest();

	/// <summary>
	/// All callers share this one object, so state one caller sets on it is seen by the others.
	/// </summary>
	internal static TapjoyPlugin GetTapjoyWrapper()
	{
		return m_Tapjoy;
	}

	internal static FlurryAnalytics GetAnalyticsSystemWrapper()
	{
		return m_Analytics;
	}

	internal static FlurryAppCircle GetFlurryAppCircleWrapper()
	{
		return m_AppCircle;
	}

	internal static ChartBoostPlugin GetChartBoostWrapper()
	{
		return m_ChartBoost;
	}

	internal static OpenFeintAndroidFacade GetOpenFeintFacade()
	{
		return m_OpenFeint;
	}

	/// <summary>
	/// Every call returns this same request object, not a new one per request.
	/// </summary>
	internal static RewardServerRequest GetRestWebRequest()
	{
		return m_RestWebRequest;
	}
}
