/*
 * Creates each network's poster on its first selection and caches it, so selecting a network again
 * reuses the same instance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one poster per network and the active one (like AchievementPluginMgr for achievements).
/// </summary>
internal static class SocialPluginMgr
{
	private static Dictionary<AvailableSocialPlugins, SocialWrapperBase> m_SocialPlugins = new Dictionary<AvailableSocialPlugins, SocialWrapperBase>();
	private static AvailableSocialPlugins m_ActiveSocialPlugin;

	internal static bool SelectSocialPlugin(AvailableSocialPlugins plugin)
	{
		if (!m_SocialPlugins.ContainsKey(plugin))
		{
			switch (plugin)
			{
			case AvailableSocialPlugins.Facebook:
				m_SocialPlugins.Add(plugin, new SocialWrapperImplFacebook());
				break;
			case AvailableSocialPlugins.Twitter:
				m_SocialPlugins.Add(plugin, new SocialWrapperImplTwitter());
				break;
			// An unsupported value adds nothing and leaves the previously active network in place.
			default:
				Debug.LogError("unknown social plugin: " + plugin);
				return false;
			}
		}
		m_ActiveSocialPlugin = plugin;
		return true;
	}

	internal static SocialWrapperBase GetSocialWrapper()
	{
		// Before any successful SelectSocialPlugin the dictionary is empty, so this throws
		// KeyNotFoundException.
		return m_SocialPlugins[m_ActiveSocialPlugin];
	}
}
