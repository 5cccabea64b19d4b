/*
 * Drives the game's scripts inside the test process through Engine, InProcess and the singletons,
 * and judges each rule by what lands in PlayerPrefs, the statistics and the objects' active state.
 * Tests that need several runs call Dispose and Reset between them, so each run builds its scene
 * from scratch. HighscoreAfterCompleting deliberately skips Reset so earlier scores stay in place.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that stage play rests on, in this process: the prop pool, the level-end tail phases, the
/// challenge modes, the highscore keys, the endless chapter picks and the progress carried between chapters.
/// </summary>
[Collection("game state")]
public class StageRuleTests : IDisposable
{
	/// <summary>
	/// ObjectPool.Instance is a singleton, so it is emptied here; props from an earlier test would
	/// otherwise still be woken, hit and retired.
	/// </summary>
	public StageRuleTests()
	{
		Reset();
		ObjectPool.Instance.Clear();
	}

	/// <summary>Destroys the scenes (their scripts leave the purchase events).</summary>
	public void Dispose()
	{
		// Also called inside tests to tear down the previous stage before the next one is built.
		Engine.Reset();
	}

	/// <summary>
	/// Clears the three stores a stage reads (engine objects, prefs, statistics), so a sub-run
	/// starts as on an unused phone.
	/// </summary>
	static void Reset()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		SingletonPlayer.Instance.Clear();
	}

	/// <summary>A prop that counts the hits the pool reports.</summary>
	class CountingProp : PropScript
	{
		/// <summary>
		/// Number of CustomCollusion calls, that is, how many times the pool reported this prop as
		/// touched.
		/// </summary>
		internal int hits;

		/// <summary>
		/// Only caches the game object in thisGameObject; the base Start is not called.
		/// </summary>
		public override void Start()
		{
			thisGameObject = gameObject;
		}

		public override void CustomCollusion()
		{
			hits++;
		}
	}

	/// <summary>
	/// Places the prop at height 1 on the given x with a 1x1x1 collider, so only x decides where
	/// the box meets it.
	/// </summary>
	static CountingProp Prop(float x)
	{
		GameObject go = new GameObject();
		go.transform.position = new Vector3(x, 1, 0);
		CountingProp prop = (CountingProp)go.AddComponent(typeof(CountingProp));
		prop.colliderSize = new Vector3(1, 1, 1);
		return prop;
	}

	[Fact]
	public void ObjectPoolWakesPropsAheadHitsThoseInTheBoxAndRetiresThoseBehind()
	{
		// near sits at x 20, far at 60 and background at 11; far is added first, so the test does
		// not depend on the order the list is given in.
		CountingProp near = Prop(20), far = Prop(60), background = Prop(11);
		ObjectPool.Instance.AddObjects(new PropScript[] { far, near });
		ObjectPool.Instance.AddObjectsBg(new PropScript[] { background });
		Assert.False(near.gameObject.active);

		// From x 0 the pool wakes the prop at 20 but not the one at 60, so its look-ahead reaches
		// past 20 and stops short of 60.
		ObjectPool.Instance.Update(new Vector3(0, 0, 0), new Vector3(0.6f, 1, 1), false, new Vector3(2, 2, 2));
		Assert.True(near.gameObject.active);
		Assert.False(far.gameObject.active);

		ObjectPool.Instance.Update(new Vector3(17.5f, 0, 0), new Vector3(0.6f, 1, 1), false, new Vector3(2, 2, 2));
		Assert.Equal(0, near.hits);
		ObjectPool.Instance.Update(new Vector3(9.5f, 0, 0), new Vector3(0.6f, 1, 1), false, new Vector3(2, 2, 2));
		Assert.Equal(0, background.hits);
		// Same position 9.5 as the call before; only the third argument differs, and only with it
		// true is the background prop at 11 reported.
		ObjectPool.Instance.Update(new Vector3(9.5f, 0, 0), new Vector3(0.6f, 1, 1), true, new Vector3(2, 2, 2));
		Assert.Equal(1, background.hits);
		ObjectPool.Instance.Update(new Vector3(19.5f, 0, 0), new Vector3(0.6f, 1, 1), false, new Vector3(2, 2, 2));
		Assert.Equal(1, near.hits);

		Engine.Frame();
		ObjectPool.Instance.Update(new Vector3(52, 0, 0), new Vector3(0.6f, 1, 1), false, new Vector3(2, 2, 2));
		Engine.Frame();
		// After moving to 52, the prop at 20 is behind and gets destroyed, so Unity's == null is
		// true; the one at 60 is now ahead and woken.
		Assert.True(near == null);
		Assert.True(far.gameObject.active);
	}

	[Fact]
	public void LevelEndTurnsEachTailLeftIntoBonusInStoryAndIntoMultiplierRegrowingTheTailsInEndless()
	{
		ZillaController zilla = InProcess.Stage("paris", "stage01", 0.5f);
		Assert.Single(Engine.AllObjects, o => o.name == "OceanSpacer");
		zilla.LoseLife();
		zilla.LoseLife();
		// Two lives are lost before the swim that ends the stage, so the 1000 comes from the tails
		// still left, turned into bonus in story mode.
		zilla.EnterSwimState();
		Engine.Run(4);
		Assert.Equal(1000UL, zilla.GetScore());
		Assert.Equal(1000UL, SingletonPlayer.Instance.GetStatistic("paris_stage01_highscore"));

		Dispose();
		Reset();
		zilla = InProcess.Stage("endless", "easy", 0.5f);
		zilla.LoseLife();
		zilla.EnterSwimState();
		Engine.Run(3);
		// In endless, the same end after one lost life gives a multiplier of 3 and lives back to
		// 3, instead of a bonus.
		Assert.Equal(3, zilla.scoreScript.GetMultiplier());
		Assert.Equal(3, zilla.GetLifes());
	}

	[Fact]
	public void ChallengeIsCompletedByScoreByTailsLeftOrByCountedPropsAndItsCountIsKept()
	{
		string[] stages = { "stage02", "stage03", "stage01" };   // paris: score 60, at least 2 tails, 8 cars
		bool[] done = { true, false, true };
		int[] kept = { 60, 1, 8 };
		for (int i = 0; i < 3; i++)
		{
			Dispose();
			Reset();
			SingletonPlayer.Instance.m_SelectedCity = "paris";
			SingletonPlayer.Instance.m_SelectedStage = stages[i];
			// The run opens on the stage-completed menu, where the challenge is judged from the
			// statistics tracked just below.
			SingletonPlayer.Instance.m_MenuStateToLoad = MenuState.StageCompleted;
			SingletonPlayer.Instance.Track("highscore", 60, false);
			SingletonPlayer.Instance.Track("category_car", 8, false);
			// Static, so it carries into the run started next: one tail left.
			ZillaController.m_lifeCounterForAchievement = 1;
			InProcess.Run(true, "wait 2");
			ulong value;
			Assert.Equal(done[i], SingletonPlayer.Instance.GetStatistic("challenge_paris_" + stages[i], out value));
			Assert.Equal(kept[i], PlayerPrefs.GetInt("challenge_count_paris_" + stages[i]));
		}
	}

	[Fact]
	public void StageHighscoreIsKeptOnlyWhenCompletedAndBetter()
	{
		ZillaController zilla = InProcess.Stage("paris", "stage01", 5);
		zilla.AddScore(50);
		// Quitting does not complete the stage: no stage highscore is stored, but the all-time one
		// still records 50.
		zilla.QuitStage();
		Engine.Run(3);
		ulong value;
		Assert.False(SingletonPlayer.Instance.GetStatistic("paris_stage01_highscore", out value));
		SingletonPlayer.Instance.GetStatistic("alltime_paris_stage01_highscore", out value);
		Assert.Equal(50UL, value);

		Assert.Equal(30UL, HighscoreAfterCompleting(30));
		// 20 does not beat the 30 kept by the call before, so 30 stays.
		Assert.Equal(30UL, HighscoreAfterCompleting(20));
		Assert.False(PlayerPrefs.HasKey("new_highscore"));
	}

	/// <summary>Paris stage A played again and completed with score; the stage highscore kept afterwards.</summary>
	ulong HighscoreAfterCompleting(ulong score)
	{
		// Dispose without Reset keeps prefs and statistics, so each call competes with the
		// highscore left by the previous one.
		Dispose();
		ZillaController zilla = InProcess.Stage("paris", "stage01", 5);
		zilla.AddScore(score);
		zilla.PlayerDied(false);
		Engine.Run(3);
		return SingletonPlayer.Instance.GetStatistic("paris_stage01_highscore");
	}

	[Fact]
	public void EndlessChapterPicksAnEasyPierStartThenDifficultiesInTheChaptersBoundsAndCitiesByTheChaptersCity()
	{
		// One run of the host in process before the loop, so the config and prefs the setup reads
		// are in place.
		InProcess.Run(true, "wait 1");
		SingletonPlayer.Instance.m_SelectedCity = "endless";
		string[] southern = { "sydney", "rio_de_janeiro", "san_francisco" };
		foreach (string difficulty in new string[] { "easy", "normal" })
		{
			SingletonPlayer.Instance.m_SelectedStage = difficulty;
			// count is only 3 and then 20 (3 + 17); the next step, 37, ends the loop.
			for (int count = 3; count <= 20; count += 17)
			{
				foreach (int city in new int[] { 0, 4 })
				{
					PlayerPrefs.SetInt("end_next_city", city);
					PlayerPrefs.SetString("endless_visited_cities", "00000000");
					GameObject go = new GameObject();
					// Kept inactive so the component does not start on its own; SetupEndlessMode
					// is called directly below.
					go.active = false;
					StartUpGameScript startUp = (StartUpGameScript)go.AddComponent(typeof(StartUpGameScript));
					// numSubStages and stageList are private, so reflection sets the count and
					// reads back the picked list.
					typeof(StartUpGameScript).GetField("numSubStages", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(startUp, count);
					startUp.SetupEndlessMode();
					ArrayList stages = (ArrayList)typeof(StartUpGameScript).GetField("stageList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(startUp);

					// n is the number of picked stages, listed between the pier start and end. For
					// count 3, n is 4: easy allows difficulty 1 to 2, normal 1 to 3. For count 20,
					// n is 21: easy allows 1 to 5, normal 3 to 5.
					int n = count + 1;
					int min = difficulty == "easy" ? 1 : n >= 20 ? 3 : n >= 11 ? 2 : 1;
					int max = difficulty == "easy" ? (n >= 12 ? 5 : n >= 9 ? 4 : n >= 6 ? 3 : 2) : (n >= 8 ? 5 : n >= 6 ? 4 : 3);
					Assert.Equal(n + 2, stages.Count);
					Assert.Equal("Pier_LevelStart", stages[0]);
					Assert.Equal("Pier_LevelEnd", stages[n + 1]);
					Assert.Equal(city, PlayerPrefs.GetInt("end_last_city"));
					for (int i = 1; i <= n; i++)
					{
						string name = (string)stages[i];
						int at = name.IndexOf("_stage");
						int cityIndex = StageConfig.Instance.GetStageIndex(name.Substring(0, at));
						// The city is the part before "_stage". The two digits after it are the
						// stage and the last two digits are the sub-stage, both 1-based and turned
						// into 0-based indexes for GetDifficulty.
						int stage = int.Parse(name.Substring(at + 6, 2)) - 1, sub = int.Parse(name.Substring(name.Length - 2)) - 1;
						int level = StageConfig.Instance.GetDifficulty(cityIndex, stage, sub);
						// The first pick must be easy (at most 1); every later pick must fall in
						// the chapter's bounds.
						Assert.True(i == 1 ? level <= 1 : level >= min && level <= max, name + " in chapter of " + n);
						// Starting from city 0, none of the three southern cities may appear;
						// starting from city 4, any may.
						Assert.True(city == 4 || Array.IndexOf(southern, name.Substring(0, at)) < 0, name);
					}
				}
			}
		}
	}

	[Fact]
	public void EndlessProgressIsWrittenAtTheChapterEndAndReadByTheNextChapter()
	{
		ZillaController zilla = InProcess.Stage("endless", "normal", 1);
		zilla.AddScore(70);
		zilla.EnterSwimState();
		// Eight seconds are enough for the chapter end to write the end_ prefs and for the next
		// chapter to start from them.
		Engine.Run(8);
		Assert.Equal(70, PlayerPrefs.GetInt("end_score"));
		Assert.Equal(4, PlayerPrefs.GetInt("end_multiplier"));
		Assert.Equal(4, PlayerPrefs.GetInt("end_substage_count"));
		Assert.True(PlayerPrefs.GetInt("end_time") >= 3);
		Assert.True(PlayerPrefs.GetInt("end_distance") > 0);
		float end = PlayerPrefs.GetFloat("end_end_speed_chapter"), start = 6;

		// Looks up the controller again; the next chapter's controller must have read back score
		// 70 and multiplier 4.
		zilla = (ZillaController)GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController));
		Assert.Equal(70UL, zilla.GetScore());
		Assert.Equal(4, zilla.scoreScript.GetMultiplier());
		Assert.Equal(end - (end - start) * 0.5f, PlayerPrefs.GetFloat("end_start_speed_chapter"), 3);
		Assert.Equal(2, PlayerPrefs.GetInt("end_current_visited_city"));
	}
}
