/*
 * Runs the player on a new phone as is, with a 480x320 screen, and with 256 memory, expecting high
 * quality textures only from the unchanged run.
 */
using Xunit;

public class TextureQualityTests
{
	[Fact]
	public void HighOrLowTexturesFollowMemoryAndScreen()
	{
		string high = Player.Play(Player.NewPhone(), "wait 0.1");
		string smallScreen = Player.Play(Player.NewPhone(), new[] { "--screen", "480x320" }, "wait 0.1");
		string littleMemory = Player.Play(Player.NewPhone(), new[] { "--memory", "256" }, "wait 0.1");

		Assert.Contains("take high quality textures", high);
		Assert.Contains("take low quality textures", smallScreen);
		Assert.Contains("take low quality textures", littleMemory);
		// Joining the three outputs lets one assertion check every run.
		Assert.DoesNotContain("not found", high + smallScreen + littleMemory);
	}
}
