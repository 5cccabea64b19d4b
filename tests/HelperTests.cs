/*
 * Each test starts from cleared engine, prefs, player, pool and danger-sound state and mostly
 * boots a stage through InProcess.Stage. It runs single frames until the lizard is on the pier,
 * then moves time on with host commands or Engine.Frame and reads the objects it finds by name.
 * Find, Uv and RunTo are the shared lookups, and Dispose puts the engine back for the next test in
 * the shared collection.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The in-game helpers in the host's scenes, run in this process: what "show" and the log print, and
/// where an effect leaves no printed trace (texture offsets, UVs, colours, scales, sounds, debris) the
/// objects themselves.
/// </summary>
[Collection("game state")]
public class HelperTests : IDisposable
{
	public HelperTests()
	{
		Reset();
	}

	/// <summary>
	/// Used by the constructor and by a test that starts a second stage within itself.
	/// </summary>
	static void Reset()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		SingletonPlayer.Instance.Clear();
		ObjectPool.Instance.Clear();
		new DangerSoundManager();   // free slots
	}

	public void Dispose()
	{
		Engine.Reset();
		// Puts the frame step back to 1/30, which the HUD test changes.
		Engine.FrameStep = 1f / 30;
	}

	static ZillaController Stage(string city = "paris", string stage = "stage01")
	{
		ZillaController zilla = InProcess.Stage(city, stage, 0.5f);
		RunTo(zilla, 2);   // swum in, running on the pier
		return zilla;
	}

	/// <summary>Runs frames until the lizard has passed x.</summary>
	static void RunTo(ZillaController zilla, float x)
	{
		// The 3000-frame cap ends the loop even when the lizard never passes x.
		for (int i = 0; i < 3000 && zilla.transform.position.x < x; i++)
		{
			Engine.Frame();
		}
	}

	/// <summary>Any object of that name, active or not (the first one along x when there are several).</summary>
	static GameObject Find(string name)
	{
		return Engine.AllObjects.Where(g => g.name == name).OrderBy(g => g.transform.position.x).FirstOrDefault();
	}

	static Vector2 Uv(string name)
	{
		// The third UV of the mesh; the assertions compare it with frame positions on the sprite
		// sheet.
		return ((MeshFilter)Find(name).GetComponent(typeof(MeshFilter))).mesh.uv[2];
	}

	[Fact]
	public void ParallaxLayersScaledToTheAspectScrollButStandInPauseAndAfterGameOver()
	{
		ZillaController zilla = Stage();
		Material clouds = Find("ParalaxClouds").transform.Find("ParallaxLayer1").renderer.material;
		Func<float> offset = () => clouds.mainTextureOffset.x;
		float start = offset();
		InProcess.Run(false, "wait 1");
		Assert.Equal(start + 0.05f, offset(), 3);   // scrollFactor per second
		InProcess.Run(false, "hold pause 0.1");
		float paused = offset();
		InProcess.Run(false, "wait 1");
		Assert.Equal(paused, offset());
		InProcess.Run(false, "tap PauseMenu continue", "wait 1");
		Assert.True(offset() > paused);
		// Four lost lives end the stage here; after that the clouds stand still.
		for (int i = 0; i < 4; i++)
		{
			zilla.LoseLife();
		}
		InProcess.Run(false, "wait 0.1");
		float over = offset();
		InProcess.Run(false, "wait 1");
		Assert.Equal(over, offset());
		// For 800x480: 800/480 = 1.6667, half of that is 0.8333, so the city layer's x scale is 1
		// + 0.8333 − 0.5 = 1.3333.
		Assert.Equal(1 + 800f / 480 * 0.5f - 0.5f, Find("ParalaxCity").transform.localScale.x, 4);
	}

	[Fact]
	public void LizardBlinksWhenHurtOrPoweredUpAndShowsTheFramesOfRunJumpAndDamage()
	{
		ZillaController zilla = Stage();
		Material torso = Find("Torso").renderer.sharedMaterial;
		Vector2 run = Uv("Torso");
		InProcess.Run(false, "wait 0.1");
		Assert.NotEqual(run, Uv("Torso"));
		Assert.Contains(Uv("Torso").y, new float[] { 1, 1 - 0.09375f });     // run frames 0-12: the first two rows
		InProcess.Run(false, "hold jump 0.2");
		Assert.Equal(new Vector2(0.625f, 1 - 0.09375f), Uv("Torso"));      // frame 13
		// Torso frames sit eight to a row at 0.125 wide and 0.09375 high, so frame 13 is row 1,
		// column 5: (0.625, 1 − 0.09375). Head frames sit sixteen to a row at 0.0625, so frame 48
		// is row 3, column 0, and 50 is two columns on at 0.125.
		Assert.Equal(new Vector2(0, 1 - 0.1875f), Uv("Head"));             // head frame 48

		zilla.LoseLife();
		InProcess.Run(false, "wait 0.2");
		Assert.Equal(new Vector2(0.125f, 1 - 0.1875f), Uv("Head"));        // 50
		Assert.True(torso.color.a < 1);                                     // alpha blink
		InProcess.Run(false, "wait 2");
		// Two seconds on, the hurt blink is over and the colour is white again.
		Assert.Equal(Color.white, torso.color);
		InProcess.Run(false, "hold roar 0.1");
		Assert.Equal(new Vector2(0.0625f, 1 - 0.1875f), Uv("Head"));       // 49
		AnimateColor blink = (AnimateColor)zilla.GetComponent(typeof(AnimateColor));
		// A blink set up by hand with these attributes also ends on white within half a second.
		blink.SetAttributes(Color.black, Color.white, 1f, 0.2f, false);
		blink.Play();
		InProcess.Run(false, "wait 0.5");
		Assert.Equal(Color.white, torso.color);

		((PowerUpScript)Find("Star").GetComponent(typeof(PowerUpScript))).CustomCollusion();   // as the pool does on touching it
		InProcess.Run(false, "wait 0.1");
		Assert.True(torso.color.r < 1 && torso.color.a == 1);                // white to black
	}

	[Fact]
	public void TailsFollowTheBodyAndPlayTheirLostScoreAndAddAnimations()
	{
		ZillaController zilla = Stage();
		// The first tail segment sits on the root.
		Assert.Equal(Find("TailRoot").transform.position, Find("Tail1").transform.position);
		Animation tail3 = Find("Tail3").animation, tail2 = Find("Tail2").animation;
		zilla.LoseLife();
		InProcess.Run(false, "wait 0.1");
		Assert.Equal("LiveLost", tail3.clip.name);
		InProcess.Run(false, "wait 1");
		// The lost tail's object is deactivated once its animation has played.
		Assert.False(tail3.gameObject.active);
		zilla.EnterSwimState();
		InProcess.Run(false, "wait 2");
		Assert.Equal("ScoreMultiplier", tail2.clip.name);

		// Clears the state again, so the endless stage starts from a fresh game.
		Reset();
		zilla = Stage("endless", "easy");
		tail3 = Find("Tail3").animation;
		zilla.LoseLife();
		zilla.EnterSwimState();
		InProcess.Run(false, "wait 3");
		// In endless mode, swimming gives the lost tail back with the Add animation.
		Assert.Equal("Add", tail3.clip.name);
		Assert.True(tail3.gameObject.active);
	}

	[Fact]
	public void HudShowsTheFrameRateAlsoAfterAPauseAndScalesTheHealthDisplayToTheScreen()
	{
		ZillaController zilla = Stage();
		Engine.FrameStep = 1f / 60;   // a phone at 60 frames a second
		// The lowest rate of 30 comes from the frames stepped at 1/30 before the switch.
		Assert.Contains("FPS: 60.00 FPS / 60.00 FPS / 30.00 FPS", InProcess.Run(false, "wait 1", "show"));   // highest, last, lowest
		Assert.Equal(Color.green, Find("FPS").guiText.material.color);
		// A pause must not leave a NaN rate in the display.
		Assert.DoesNotContain("NaN FPS", InProcess.Run(false, "hold pause 0.1", "wait 1", "tap PauseMenu continue", "wait 0.5", "show"));
		Engine.FrameStep = 1f / 8;
		// At eight frames a second the last and lowest rates drop and the text turns red, while
		// the highest stays at 60.
		Assert.Contains("FPS: 60.00 FPS / 8.00 FPS / 8.00 FPS", InProcess.Run(false, "wait 1", "show"));
		Assert.Equal(Color.red, Find("FPS").guiText.material.color);

		zilla.LoseLife();
		// 800/480 = 1.66667, printed with a comma as the decimal mark.
		Assert.Contains("take 1,66667 scaling for health display", InProcess.Run(false, "wait 0.1"));   // 800x480
		Assert.Equal(new Vector3(1.15f, 0.9f, 1), Find("LastLife").transform.localScale);
	}

	[Fact]
	public void DangerSoundsStartAheadInTheirSlotPauseWithTheGameAndEndWhenSmashedOrLeftBehind()
	{
		ZillaController zilla = Stage();
		AudioScript tank = (AudioScript)Find("DangerSound").GetComponent(typeof(AudioScript));
		// Taken while the tank still exists, as Find returns only the first along x.
		AudioScript helicopter = (AudioScript)Engine.AllObjects.Where(g => g.name == "DangerSound").OrderBy(g => g.transform.position.x).ElementAt(1).GetComponent(typeof(AudioScript));
		// Thirty units short of the tank, one more frame starts its sound.
		RunTo(zilla, tank.transform.position.x - 30);
		Engine.Frame();
		Assert.True(tank.source.isPlaying);
		Assert.Equal(-1, DangerSoundManager.Instance.TrackPlaySFX(tank.id, 1));   // its slot is taken
		InProcess.Run(false, "hold pause 0.1");
		// Pausing stops the sound, and continuing resumes it.
		Assert.False(tank.source.isPlaying);
		InProcess.Run(false, "tap PauseMenu continue");
		Assert.True(tank.source.isPlaying);

		RunTo(zilla, tank.transform.position.x - 3.4f);
		// Within 3.4 units a roar smashes the tank; Unity's == null then reports the destroyed
		// object.
		InProcess.Run(false, "hold roar 0.1", "wait 0.5");
		Assert.True(tank == null);
		// Once the lizard is 31 units past the helicopter, it is left behind and destroyed as
		// well.
		RunTo(zilla, helicopter.transform.position.x + 31);
		Engine.Frame();
		Assert.True(helicopter == null);
		Assert.Equal(0, DangerSoundManager.Instance.TrackPlaySFX(3, 1));   // both slots free again
		Assert.Equal(0, DangerSoundManager.Instance.TrackPlaySFX(2, 1));
	}

	[Fact]
	public void SmashedCarThrowsDebrisThatTheLizardPushes()
	{
		ZillaController zilla = Stage();
		GameObject car = Find("Car");
		Transform debris = car.transform.Find("Physics");
		// Running to the car's x smashes it, which detaches and activates its Physics child.
		RunTo(zilla, car.transform.position.x);
		Assert.Null(debris.parent);
		Assert.True(debris.gameObject.active);
		// thrown at the lizard's speed by the smash, then pushed as much again by the lizard
		float speed = ((CharacterController)zilla.collider).velocity.x;
		Assert.InRange(debris.rigidbody.velocity.x, 1.9f * speed, 2.1f * speed);
	}

	[Fact]
	public void CityButtonShowsItsPressedImageWhileItsCityIsOpen()
	{
		InProcess.Run(true);
		InProcess.Run(false, "wait 1", "tap MainMenu play", "wait 1", "tap GameModes worldrampage", "wait 2", "tap StageSelect paris", "wait 1");
		// While Paris is open, the Slot mesh shows the pressed image one row of 0.125 down; back
		// on the world map it returns to the top row.
		Assert.Equal(new Vector2(0, 1 - 0.125f), Uv("Slot"));
		InProcess.Run(false, "tap StageSelect worldmap", "wait 1");
		Assert.Equal(new Vector2(0, 1), Uv("Slot"));
	}
}
