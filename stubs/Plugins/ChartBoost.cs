// Stand-in for the ChartBoost ads SDK: prints the calls, shows nothing.
using UnityEngine;

public class ChartBoostPlugin
{
	public void StartChartBoost(object config) { Debug.Log("ChartBoost: started with " + config.GetType().Name); }
	public void ShowInterstitial() { Debug.Log("ChartBoost: interstitial (not shown)"); }
	public void ShowMoreGame() { Debug.Log("ChartBoost: more games page (not shown)"); }
}
