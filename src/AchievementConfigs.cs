/// <summary>
/// Supplies fixed settings for the social plugin through one config interface: four credential
/// strings plus the names of the achievement and leaderboard ID files. Each implementation
/// hard-codes its values, and only OpenFeintConfigNonHDImpl chooses at run time. This
/// implementation returns empty strings for all four credentials and always points at the free ID
/// files.
/// </summary>
internal class NullAchievementSystemConfigImpl : ISocialPluginWithLeaderboardAndAchievementsConfig
{
	public string AppName {
		get {
			return string.Empty;
		}
	}
	
	public string AppKey {
		get {
			return string.Empty;
		}
	}
	
	public string AppSecret {
		get {
			return string.Empty;
		}
	}
	
	public string AppId {
		get {
			return string.Empty;
		}
	}
	
	public string PathAchievementFile {
		get {
			return "achievementsID_free";
		}
	}
	
	public string PathLeaderboardFile {
		get {
			return "leaderboardID_free";
		}
	}
}

/// <summary>
/// Fixed HD settings: both file paths name the HD files no matter which app version is running.
/// </summary>
internal class OpenFeintConfigHDImpl : ISocialPluginWithLeaderboardAndAchievementsConfig
{
	public OpenFeintConfigHDImpl ()
	{
	}
	
	public string AppName {
		get {
			return "Demolition Dash HD";
		}
	}
	
	public string AppKey {
		get {
			return "YOUR_APP_KEY";
		}
	}
	
	public string AppSecret {
		get {
			return "YOUR_APP_SECRET";
		}
	}
	
	public string AppId {
		get {
			return "YOUR_APP_ID";
		}
	}
	
	public string PathAchievementFile {
		get {
			return "achievementsID_HD";
		}
	}
	
	public string PathLeaderboardFile {
		get {
			return "leaderboardID_HD";
		}
	}
}

internal class OpenFeintConfigNonHDImpl : ISocialPluginWithLeaderboardAndAchievementsConfig
{
    public OpenFeintConfigNonHDImpl()
    {

    }

    public string AppName
    {
        get
        {
            return "Demolition Dash";
        }
    }

    public string AppKey
    {
        get
        {
            return "YOUR_APP_KEY";
        }
    }

    public string AppSecret
    {
        get
        {
            return "YOUR_APP_SECRET";
        }
    }

    public string AppId
    {
        get
        {
            return "YOUR_APP_ID";
        }
    }

    public string PathAchievementFile
    {
        get
        {
			// The file is chosen on each read rather than once at construction. When
			// AppInfoService.IsFreeVersion is true the free file is returned, and otherwise the HD
			// file.
			if(AppInfoService.IsFreeVersion)
				return "achievementsID_free";
			else 
				return "achievementsID_HD";
        }
    }

    public string PathLeaderboardFile
    {
        get
        {
			// Uses the same rule as PathAchievementFile, so the leaderboard and achievement files
			// always come from the same variant.
			if(AppInfoService.IsFreeVersion)
				return "leaderboardID_free";
			else 
            	return "leaderboardID_HD";
        }
    }
}

/// <summary>
/// Has only an empty constructor and does not implement the config interface.
/// </summary>
internal class OpenFeintThe9ConfigImpl
{
	public OpenFeintThe9ConfigImpl ()
	{

	}
}
