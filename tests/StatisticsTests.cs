/*
 * Checks SingletonPlayer's statistics. Track adds, TrackAndOverride replaces, and GetStatistic
 * tells a stored zero from a missing name. The last argument of Track chooses persistent (true) or
 * volatile (false). Only persistent values go through SaveStatistics and LoadStatistics, and
 * ResetVolatileStatistics drops only volatile ones.
 */
using UnityEngine;
using Xunit;

[Collection("game state")]
public class StatisticsTests
{
	SingletonPlayer Player => SingletonPlayer.Instance;

	public StatisticsTests()
	{
		Engine.Reset();
		Player.Clear();
	}

	[Fact]
	public void TrackAddsAndTrackAndOverrideSets()
	{
		// Track adds to what is stored: 1 + 2 gives 3.
		Player.Track("jump_count", 1, true);
		Player.Track("jump_count", 2, true);
		Assert.Equal(3UL, Player.GetStatistic("jump_count"));

		Player.TrackAndOverride("player_death", 5, true);
		// Overriding with 0 stores 0 rather than removing the name.
		Player.TrackAndOverride("player_death", 0, true);
		Assert.Equal(0UL, Player.GetStatistic("player_death"));
	}

	[Fact]
	public void GetStatisticReportsExistenceOfBothKinds()
	{
		ulong value;
		// A missing name reports false and leaves value at 0.
		Assert.False(Player.GetStatistic("unlocked_moscow", out value));
		Assert.Equal(0UL, value);

		Player.TrackAndOverride("unlocked_moscow", 0, true);
		Player.Track("highscore", 700, false);
		// The zero written by TrackAndOverride counts as present.
		Assert.True(Player.GetStatistic("unlocked_moscow", out value));
		Assert.Equal(0UL, value);
		Assert.True(Player.GetStatistic("highscore", out value));
		Assert.Equal(700UL, value);
	}

	[Fact]
	public void OnlyPersistentStatisticsSurviveSaveClearLoad()
	{
		// The name holds "=" and ";", the separators of the stored name=value; string, yet it
		// still comes back intact after the save and load.
		Player.Track("odd = name; 100%", 42, true);
		Player.Track("highscore", 700, false);
		Player.SaveStatistics();
		Player.Clear();
		Assert.Equal(0UL, Player.GetStatistic("odd = name; 100%"));

		Engine.Reset(); // prefs come back from the file
		Player.LoadStatistics();
		ulong value;
		Assert.Equal(42UL, Player.GetStatistic("odd = name; 100%"));
		// The volatile highscore was not saved, so it is gone after loading.
		Assert.False(Player.GetStatistic("highscore", out value));
	}

	[Fact]
	public void ResetVolatileDropsOnlyVolatile()
	{
		Player.Track("highscore", 700, false);
		Player.Track("distance_run", 9, true);
		Player.ResetVolatileStatistics();
		ulong value;
		Assert.False(Player.GetStatistic("highscore", out value));
		Assert.Equal(9UL, Player.GetStatistic("distance_run"));

		Player.Track("highscore", 1, false);
		// Clear drops persistent statistics too, unlike ResetVolatileStatistics.
		Player.Clear();
		Assert.False(Player.GetStatistic("highscore", out value));
		Assert.False(Player.GetStatistic("distance_run", out value));
	}
}
