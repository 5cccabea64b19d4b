/*
 * Builds and runs a scrolling statistics screen. On the first Update it reads play totals from
 * SingletonPlayer and PlayerPrefs into two parallel TextMesh columns, with labels on the left and
 * values on the right. While active, it scrolls that text with touch-driven inertia and leaves
 * through the OutBottom animation. Start registers the script with MainMenu and records the idle
 * scroll speed that the inertia eases back to. The column builder uses helpers that format
 * seconds, sum stage highscores, pick the most visited city and compute a completion percentage.
 * Both columns must gain the same number of line breaks per row to stay aligned.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class StatisticScript : MenuBase
{
	MainMenu m_MainMenu = null;

	public TextMesh statisticsTextLeft = null;
	public TextMesh statisticsTextRight = null;
	public Animation statisticsScreenAnimaion = null;
	/// <summary>
	/// Update scrolls this through Move calls. Its movementPerSecond, read in Start, is the idle
	/// speed.
	/// </summary>
	public ScrollingTextScript statisticsTextAnimation = null;
	Vector3 m_oldMousePosition = Vector3.zero;
	bool m_dragging = false;
	/// <summary>
	/// Current scroll velocity. Touches replace it, and with no touches it eases back toward
	/// startDragPower.
	/// </summary>
	Vector3 dragPower = Vector3.zero;
	Vector3 startDragPower;
	
	bool initalized = false;
	
	static Dictionary<string, int> t_achievements;
	
	/// <summary>
	/// Needs an object tagged MainMenu to register with. Without one, MainMenu.m_StatisticsScript
	/// is never set to this script.
	/// </summary>
	void Start()
	{
		GameObject menu = GameObject.FindWithTag("MainMenu");
		if(menu != null)
		{
			m_MainMenu = (MainMenu)menu.GetComponent(typeof(MainMenu));
			m_MainMenu.m_StatisticsScript = this;
			if(m_SecondaryCam != null)
			m_SecondaryCam.gameObject.active = false;
		}
		
		
		
		// Both start from the text animation's configured speed, so the text scrolls by itself
		// until touched.
		startDragPower = dragPower = statisticsTextAnimation.movementPerSecond;
	}
	
	public bool IsActive()
	{
		return m_Active;
	}
	
	public void OnEnable()
	{
		ulong value;
		SingletonPlayer.Instance.GetStatistic("",out value);
	}
	
	
	void Update ()
	{
		// The text is built once, on the first frame, even while inactive, so it shows the values
		// read at that moment. initalized is never cleared here.
		if(!initalized)
		{
			initalized = true;
			GenerateStatisticsText();
		}
		
		
		if(m_Active == false)
		return;
		
		if(Input.touchCount == 0)
		{	
			
			// Eases toward the idle speed by a deltaTime fraction of the gap. With idle y 1,
			// current y 5 and deltaTime 0.1, y becomes 5 + (1 - 5) * 0.1 = 4.6.
			dragPower += (startDragPower - dragPower) * Time.deltaTime;
			
			statisticsTextAnimation.Move((dragPower) * Time.deltaTime);
		}
		// Each touch halves the velocity and adds a tenth of its vertical delta, scaled by
		// ApertureManager. With velocity y 4, delta 20 and factor 1, the result is 2 + 2 = 4. With
		// several touches in one frame, each one applies this and moves the text again.
		foreach(Touch touch in Input.touches)
		{	
			Vector3 change = Vector3.zero;
			change.y = (touch.deltaPosition.y*0.1F) * ApertureManager.Instance.ModifyDeltaMousePosition();
			{
				dragPower *= 0.5f;
				dragPower += change;
			}
			
			
			statisticsTextAnimation.Move(dragPower * Time.deltaTime);
		}
		
		
		// Closes the screen by itself once GetMaxPosTime exceeds 3, using the same steps as
		// leave_statistics.
		if(statisticsTextAnimation.GetMaxPosTime() > 3)
		{
			m_Active = false;
			statisticsTextAnimation.Stop();
			
			statisticsScreenAnimaion.Play("OutBottom");
		}
		
		// At the bottom, any drag velocity is dropped back to the idle speed.
		if(statisticsTextAnimation.BottomReached)
		{
			dragPower = startDragPower;
		}
		
		
		// The m_Active check keeps Escape from replaying the exit after an automatic close earlier
		// in this frame.
		if(Input.GetKeyDown(KeyCode.Escape) && m_Active)
		{
			PlayerInput("leave_statistics");
		}
	}


	/// <summary>
	/// Marks the screen active and plays InBottom. The text animation is left paused while Update
	/// drives it with Move.
	/// </summary>
	public void FadeIn()
	{
		m_Active = true;
		
		statisticsScreenAnimaion.Play("InBottom");

		statisticsTextAnimation.Play();
		statisticsTextAnimation.Pause();
	}


	public void FadeOut()
	{
	}

	
	/// <summary>
	/// Only leave_statistics is handled. Any other ident is logged as an error and changes nothing.
	/// </summary>
	public override void PlayerInput(string ident)
	{
		switch(ident)
		{
		case "leave_statistics":
				m_Active = false;
				statisticsTextAnimation.Stop();
				
				statisticsScreenAnimaion.Play("OutBottom");
		break;
		
		default:
		Debug.LogError("unhandeled PlayerInput:" + ident);
		break;
		}
		
	}
	
	
	/// <summary>
	/// Every append to stringLeft is paired with one to stringRight that has the same number of
	/// line breaks, so row n of the values sits beside row n of the labels. Adding a statistic
	/// means adding to both.
	/// </summary>
	public void GenerateStatisticsText()
	{
		ulong sharedValue = 0;
		
		StringBuilder stringLeft = new StringBuilder();
		StringBuilder stringRight = new StringBuilder();
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_common_header") + "\n\n");
		stringLeft.Append(CH_LocaHelper.Tr("stat_common_game_done") + "\n\n");
		stringLeft.Append(CH_LocaHelper.Tr("stat_common_playtime") + "\n");
		stringLeft.Append(CH_LocaHelper.Tr("stat_common_run_distance") + "\n");
		stringLeft.Append(CH_LocaHelper.Tr("stat_common_roar_count") + "\n");
		stringLeft.Append(CH_LocaHelper.Tr("stat_common_jump_count") + "\n");
		stringLeft.Append(CH_LocaHelper.Tr("stat_common_doublejump_count") + "\n");
		stringLeft.Append(CH_LocaHelper.Tr("stat_common_airtime_whole") + "\n");
		stringLeft.Append(CH_LocaHelper.Tr("stat_common_airtime_best") + "\n");
		stringLeft.Append(CH_LocaHelper.Tr("stat_common_destroyed_objects") + "\n");
		stringLeft.Append(CH_LocaHelper.Tr("stat_common_max_combo") + "\n");
		
		// Filler for the header's two line breaks, then the completion percentage with one decimal
		// and an X.
		stringRight.Append(" \n\n");
		stringRight.Append(GetGameCompleted().ToString("0.0") +"X\n\n");
		
		SingletonPlayer.Instance.GetStatistic("gametime_played" , out sharedValue);
		stringRight.Append(GetTimeString((int)sharedValue) + "\n");
		
		SingletonPlayer.Instance.GetStatistic("distance_run" , out sharedValue);
		// Divided by 1000 and shown with one decimal, so a stored 12345 appears as 12.3.
		stringRight.Append(((float)sharedValue / 1000).ToString("0.0") + "\n");
		
		SingletonPlayer.Instance.GetStatistic("roar_count" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		SingletonPlayer.Instance.GetStatistic("jump_count" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		SingletonPlayer.Instance.GetStatistic("doublejump_count" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		SingletonPlayer.Instance.GetStatistic("airtime_whole" , out sharedValue);
		stringRight.Append(GetTimeString((int)sharedValue) + "\n");
		// Best airtime is read from PlayerPrefs, not SingletonPlayer. A missing key gives 0, shown
		// as 00:00:00.
		stringRight.Append(GetTimeString(PlayerPrefs.GetInt("max_air_time", 0)) + "\n");
		
		SingletonPlayer.Instance.GetStatistic("destroy_prop" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		// Shows the larger of the story and endless best combos. On a tie the endless value is
		// shown, which is the same number.
		int max = PlayerPrefs.GetInt("max_combo_endless", 0);
		int maxStory = PlayerPrefs.GetInt("max_combo", 0);
		if(maxStory > max)
		stringRight.Append(maxStory + "\n");

		else
		stringRight.Append(max + "\n");

		stringLeft.Append("\n" + CH_LocaHelper.Tr("stat_powerup_header") + "\n");
		
		stringRight.Append("\n\n");

		
		stringLeft.Append(CH_LocaHelper.Tr("stat_powerup_wings") + "\n");
		SingletonPlayer.Instance.GetStatistic("powerup_wing" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_powerup_chillis") + "\n");
		SingletonPlayer.Instance.GetStatistic("powerup_chilli" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_powerup_stars") + "\n");
		SingletonPlayer.Instance.GetStatistic("powerup_star" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append("\n" + CH_LocaHelper.Tr("stat_destroyed_swat_header") + "\n");
		
		stringRight.Append("\n\n");
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_destroyed_swat_team") + "\n");
		SingletonPlayer.Instance.GetStatistic("destroyed_swat_team" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_destroyed_swat_vans") + "\n");
		SingletonPlayer.Instance.GetStatistic("destroyed_swat_van" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_destroyed_swat_tanks") + "\n");
		SingletonPlayer.Instance.GetStatistic("destroyed_swat_tank" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_destroyed_swat_choppers") + "\n");
		SingletonPlayer.Instance.GetStatistic("destroyed_swat_chopper" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append("\n" + CH_LocaHelper.Tr("stat_lost_tails_header") + "\n");
		
		stringRight.Append("\n\n");

		
		stringLeft.Append(CH_LocaHelper.Tr("stat_lost_tails_gaps") + "\n");
		SingletonPlayer.Instance.GetStatistic("lose_life_gap" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_lost_tails_swat_teams") + "\n");
		SingletonPlayer.Instance.GetStatistic("lose_life_swat_team" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_lost_tails_swat_vans") + "\n");
		SingletonPlayer.Instance.GetStatistic("lose_life_swat_van" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_lost_tails_swat_tanks") + "\n");
		SingletonPlayer.Instance.GetStatistic("lose_life_swat_tank" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_lost_tails_swat_choppers") + "\n");
		SingletonPlayer.Instance.GetStatistic("lose_life_swat_chopper" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		// The endless header takes four line breaks on the left, matched by the two double breaks
		// on the right.
		stringLeft.Append("\n\n"+ CH_LocaHelper.Tr("stat_endlessrun_header") + "\n\n");
		
		stringRight.Append("\n\n");
		
		stringRight.Append("\n\n");
		
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_endlessrun_games_played") + "\n");
		SingletonPlayer.Instance.GetStatistic("endlessrun_games_played" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_endlessrun_points_whole") + "\n");
		SingletonPlayer.Instance.GetStatistic("endlessrun_points_whole" , out sharedValue);
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_endlessrun_highscore") + "\n");
		
		// The endless highscore key carries the AppInfoService prefix, as do the stage highscore
		// keys read later.
		string key = AppInfoService.m_HDVersionPrefix + "endless_normal_highscore";
		
		SingletonPlayer.Instance.GetStatistic(key , out sharedValue);
		
		stringRight.Append(sharedValue + "\n");
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_endlessrun_highest_multi") + "\n");
		int highestMulti = PlayerPrefs.GetInt("endlessrun_highest_multi_normal", 0);
		stringRight.Append((highestMulti) + "\n");
		stringLeft.Append(CH_LocaHelper.Tr("stat_endlessrun_best_run") + "\n");
		SingletonPlayer.Instance.GetStatistic("endlessrun_best_run_normal" , out sharedValue);
		stringRight.Append(GetTimeString((int)sharedValue) + "\n");
		
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_endlessrun_most_visited_city") + "\n");
		stringRight.Append(PlayerPrefs.GetInt("endlessrun_most_visited_city", 0) + "\n");
		
	
		// This city order sets the index used by GetMostVisitedCityInWorldRampageMode,
		// StageConfig.GetChallengeCount and the btn_ label keys.
		string[] title = {"paris", "moscow", "tokyo", "sydney", "rio_de_janeiro", "san_francisco", "new_york", "london"};
		stringLeft.Append("\n\n"+ CH_LocaHelper.Tr("stat_world_rampage_header") + "\n\n");
		
		stringRight.Append("\n\n");
		
		stringRight.Append("\n\n");
		
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_world_rampage_most_visited_city") + "\n");
		// -1 means no city has a visit count above zero. In that case @ is shown in place of a
		// city name.
		int index = GetMostVisitedCityInWorldRampageMode();
		if(index >= 0)
		stringRight.Append(CH_LocaHelper.Tr("btn_" + title[index]) + "\n");
		else
		{
			stringRight.Append("@\n");
		}
		
		stringLeft.Append(CH_LocaHelper.Tr("stat_world_rampage_games_played") + "\n\n");
		SingletonPlayer.Instance.GetStatistic("world_rampage_games_played" , out sharedValue);
		stringRight.Append(sharedValue + "\n\n");

		
		// Per city there is a title row with the sum of all-time stage highscores. Then, for each
		// of stages 1 to 3, there is a label row, a score row, a challenge label row and a
		// challenge description row. On the right these match a blank, the current highscore, a
		// blank and the achieved challenge count.
		for(int i=0; i<8; i++)
		{	
			stringLeft.Append("\n" + CH_LocaHelper.Tr("btn_" + title[i]) + " " + CH_LocaHelper.Tr("stat_world_rampage_city_score") + " \n");
			stringRight.Append("\n" + GetCityScore(title[i]) + "\n");
			
			
			for(int j=1; j<4; j++)
			{
				stringLeft.Append(CH_LocaHelper.Tr("btn_" + title[i]) + " " + CH_LocaHelper.Tr("btn_stage" + j.ToString("00")) + "\n");
				
			
					SingletonPlayer.Instance.GetStatistic("endlessrun_games_played" , out sharedValue);
				
				stringRight.Append("\n");
				
				stringLeft.Append("    " + CH_LocaHelper.Tr("stat_world_rampage_city_chapter_score") + "\n");
				stringRight.Append(GetCityChapterScore(title[i], j) + "\n");
				
				stringLeft.Append("    " + CH_LocaHelper.Tr("stat_world_rampage_city_chapter_challange_suceeded") + "\n");
				// GetChallengeCount takes zero-based city and stage indexes, hence j - 1. Its
				// count replaces [value] in the localized challenge text.
				int count = StageConfig.Instance.GetChallengeCount(i, j-1);
				stringLeft.Append("    " + CH_LocaHelper.Tr("challenge_" + title[i] + "_stage" + j.ToString("00")).Replace("[value]" , count.ToString()) + "\n");
				// The achieved count defaults to 0 when no challenge_count key exists for this
				// city and stage.
				int achieved = PlayerPrefs.GetInt("challenge_count_" + title[i] + "_stage0"+j, 0); 
				stringRight.Append("\n" + achieved + "\n");
			}
			
			// Reassigned on every city pass. After the eighth pass, both meshes hold the full
			// text.
			statisticsTextLeft.text = stringLeft.ToString();
			statisticsTextRight.text = stringRight.ToString();
		}
	}
	
	/// <summary>
	/// Formats a count of seconds as hh:mm:ss, with hours not capped at 24. 3725 gives 01:02:05 and
	/// 100000 gives 27:46:40.
	/// </summary>
	public string GetTimeString(int time)
	{
		
		int totalTime = time;
		int hours = totalTime/3600;
		int minutes = (totalTime / 60) % 60;
		int seconds = totalTime % 60;
			
		string returnValue = "";
			
		returnValue += hours.ToString("00") + ":";
		returnValue += minutes.ToString("00") + ":";
		returnValue += seconds.ToString("00");
			
		return returnValue;
	}
	
	int GetPerfectStageCount(string str, int stage)
	{
	ulong value;
		SingletonPlayer.Instance.GetStatistic("perfect_" + str + "_stage0" + stage,out value);
		return (int)value;
	}
	
	/// <summary>
	/// Sums the all-time highscores of stages 1 to 3, not the current highscores shown per stage.
	/// </summary>
	int GetCityScore(string str)
	{
		int count = 0;
		for(int j=1; j<4; j++)
		{
			count += GetAlltimeCityChapterScore(str, j);
		}
		
		return count;
		
	}
	
	/// <summary>
	/// Reads the current stage highscore. Convert.ToInt32 throws OverflowException for stored
	/// values above int.MaxValue.
	/// </summary>
	int GetCityChapterScore(string str, int stage)
	{
		ulong value = 0;
		
		string key = AppInfoService.m_HDVersionPrefix + str + "_stage0" + stage + "_highscore";
		
		SingletonPlayer.Instance.GetStatistic(key,out value);
		return System.Convert.ToInt32(value);
	}
	
	/// <summary>
	/// Same key as GetCityChapterScore, with alltime_ in front of the AppInfoService prefix. It has
	/// the same overflow rule.
	/// </summary>
	int GetAlltimeCityChapterScore(string str, int stage)
	{
		ulong value = 0;
		
		string key = "alltime_" + AppInfoService.m_HDVersionPrefix + str + "_stage0" + stage+ "_highscore";
		
		SingletonPlayer.Instance.GetStatistic(key,out value);
		return System.Convert.ToInt32(value);
	}
	
	/// <summary>
	/// Parses eight underscore-separated visit counts. A stored string with fewer than eight
	/// fields, or with a non-numeric field, throws. Because the comparison is &gt;=, a tie goes to
	/// the later city: 3_0_5_5_0_0_0_0 yields 3, sydney.
	/// </summary>
	int GetMostVisitedCityInWorldRampageMode()
	{
		string values = PlayerPrefs.GetString("world_rampage_alltime_visited_cities", "0_0_0_0_0_0_0_0");
		
		string[] cities = values.Split('_');
		
		int[] cityCounts = new int[8];
		
		for(int i=0; i<8; i++)
		{
			cityCounts[i] = System.Convert.ToInt32(cities[i]);
		}
		
		int highesIndex = 0;
		int highestCount = 0;
		for(int i=0; i<8; i++)
		{
			if(cityCounts[i] >= highestCount)
			{
				highestCount = cityCounts[i];
				highesIndex = i;
			}
		}
		
		// When no count is above zero, including with the default string, the result is -1.
		if(highestCount == 0)
		return -1;
		
		return highesIndex;
	}
	
	
	/// <summary>
	/// Counts the Achievements_0 to Achievements_18 keys that exist. For each of 8 cities × 3
	/// stages, it adds one per challenge statistic found and one per highscore statistic found.
	/// That is at most 19 + 48 = 67, so everything found gives 100, and 25 found gives 2500 / 67 ≈
	/// 37.3.
	/// </summary>
	float GetGameCompleted()
	{
		int fullfilledAchievements = 0;
		for(int i=0; i<19; i++)
		{
			if(PlayerPrefs.HasKey("Achievements_" + i))
			{
				fullfilledAchievements++;
			}
		}
		
		string[] title = {"paris", "moscow", "tokyo", "sydney", "rio_de_janeiro", "san_francisco", "new_york", "london"};
		ulong value;
		foreach(var t in title)
		{
			for(int i=1; i<4; i++)
			{
				// Only whether GetStatistic returns true is counted. The value read is ignored.
				if(SingletonPlayer.Instance.GetStatistic("challenge_" + t + "_stage" + i.ToString("00") , out value))
				{
					fullfilledAchievements++;
				}
				
				if(SingletonPlayer.Instance.GetStatistic(AppInfoService.m_HDVersionPrefix + t + "_stage" + i.ToString("00") + "_highscore" , out value))
				{
					fullfilledAchievements++;
				}
			}
		}
		
		return (100f*fullfilledAchievements)/67f;
	}
}
