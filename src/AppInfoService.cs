using System;
using UnityEngine;

/// <summary>
/// Edition (free or HD, from the bundle identifier), purchase state and a screen helper.
/// </summary>
internal static class AppInfoService
{
	/// <summary>
	/// Prefix of every highscore statistic key; fixed per edition so saved data stays readable.
	/// </summary>
	internal static readonly string m_HDVersionPrefix = IsFreeVersion ? string.Empty : "hd_";

	internal static bool IsFreeVersion
	{
		get { return Version.BundleIdentifier.EndsWith(".free"); }
	}

	/// <summary>
	/// True once the full-version item is recorded as a statistic (by the purchase handlers).
	/// </summary>
	internal static bool HasPurchasedFullVersion
	{
		get
		{
			ulong count;
			return SingletonPlayer.Instance.GetStatistic(PurchaseSystemMgr.GetPurchaseSystem().GetConfig().GetFullVersionContentUnlockItemId(), out count);
		}
	}

	internal static bool IsFullContentAvailable()
	{
		return !IsFreeVersion || HasPurchasedFullVersion;
	}

	/// <summary>
	/// Whether the screen (or cam) aspect is x:y, both rounded to 4 decimals as in Runner.FitsResolutionIntoAspectRatio.
	/// </summary>
	internal static bool IsCurrentAspectRatio(float x, float y, Camera cam = null)
	{
		float aspect = (cam != null) ? cam.aspect : (float)Screen.width / (float)Screen.height;
		return Math.Round(aspect, 4) == Math.Round(x / y, 4);
	}
}
