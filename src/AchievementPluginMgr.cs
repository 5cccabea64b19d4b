/*
 * Keeps one achievement wrapper per AvailableAchievementPlugins value and tracks which one is
 * active. The static constructor restores the choice stored under the
 * "selected_achievement_plugin" PlayerPrefs key, or picks the default, through
 * SelectAchievementPlugin. That method builds and connects a wrapper via
 * GetInitializedSocialPlugin only the first time a value is chosen, caches it and saves the choice
 * back. GetAchievementWrapper then reads the cached wrapper for the active value.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
 


internal static class AchievementPluginMgr
{
    /// <summary>
    /// Cache of created wrappers; an entry is added only after its wrapper is initialized and
    /// connected, so selecting the same value again reuses it instead of creating a second one.
    /// </summary>
    private static Dictionary<AvailableAchievementPlugins, IAchievementWrapper> m_achievementPlugins;
 
    static AchievementPluginMgr()
    {
        m_achievementPlugins = new Dictionary<AvailableAchievementPlugins, IAchievementWrapper>();
        
        if (PlayerPrefs.HasKey("selected_achievement_plugin") == false ) 
            SelectDefaultAchievementPlugin();
        else
        {
            string selectedAchievementPluginName = PlayerPrefs.GetString("selected_achievement_plugin");
            // If the stored name is not a member of the enum, Enum.Parse throws and the error is
            // only logged, so no plugin is selected here.
            try {
                SelectAchievementPlugin((AvailableAchievementPlugins)Enum.Parse(typeof(AvailableAchievementPlugins), selectedAchievementPluginName ) );
            }
            catch (Exception e) {
                Debug.LogError(e.ToString());
            }
        }
    }
    internal static AvailableAchievementPlugins m_ActiveSocialAchievementWrapperType { get; private set; }
 
    private static void SelectDefaultAchievementPlugin()
    {
        SelectAchievementPlugin(AvailableAchievementPlugins.OpenFeintNonHD);
    }
 
    /// <summary>
    /// Returns null for GameCenter and for any value without a case, which makes
    /// SelectAchievementPlugin fall back to None.
    /// </summary>
    private static IAchievementWrapper GetInitializedSocialPlugin(AvailableAchievementPlugins plugin)
    {
        IAchievementWrapper m_newWrapper = null;
        
        switch (plugin)
        {
        case AvailableAchievementPlugins.OpenFeintNonHD:
            m_newWrapper = new SocialAchievementWrapperImplOpenFeintAndroid();
            m_newWrapper.Initialize( new OpenFeintConfigNonHDImpl());
            break;
        case AvailableAchievementPlugins.OpenFeintHD:
            m_newWrapper = new SocialAchievementWrapperImplOpenFeintAndroid();
            m_newWrapper.Initialize( new OpenFeintConfigHDImpl());
            break;
        case AvailableAchievementPlugins.GameCenter:
            Debug.LogError("no gamecenter achievement plugin for android!");
            break;
        case AvailableAchievementPlugins.None:
            m_newWrapper = new SocialAchievementWrapperImplNull();
            ISocialPluginWithLeaderboardAndAchievementsConfig nullAchievementConfig = new NullAchievementSystemConfigImpl();
 
            m_newWrapper.Initialize(nullAchievementConfig);
            break;
        }
        return m_newWrapper;
    }
 
    internal static bool SelectAchievementPlugin(AvailableAchievementPlugins plugin)
    {
        IAchievementWrapper m_NewAchievementWrapper;
        m_achievementPlugins.TryGetValue(plugin, out m_NewAchievementWrapper);
        if(m_NewAchievementWrapper == null)
        {
            m_NewAchievementWrapper = GetInitializedSocialPlugin(plugin);
            // A null result falls back to None, whose case always builds a wrapper, so the
            // recursion stops after one step and the saved preference then reads "None".
            if(m_NewAchievementWrapper == null)
                return SelectAchievementPlugin(AvailableAchievementPlugins.None);
            m_achievementPlugins.Add(plugin, m_NewAchievementWrapper);
            m_NewAchievementWrapper._ConnectToSocialPlugin();
        }
        
        m_ActiveSocialAchievementWrapperType = plugin;
 
        // Saved even when the wrapper was already cached, so the last selection is the one the
        // static constructor restores.
        PlayerPrefs.SetString("selected_achievement_plugin", plugin.ToString());
        PlayerPrefs.Save();
        return m_ActiveSocialAchievementWrapperType != AvailableAchievementPlugins.None;
    }
 
    internal static IAchievementWrapper GetAchievementWrapper()
    {
        return m_achievementPlugins[m_ActiveSocialAchievementWrapperType];
    }
}
