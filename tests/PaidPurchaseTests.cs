using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The host run in this process, so that test code can answer the purchase as paid (as the store
/// reports it through ItemPurchasedSuccess) while the menus are open.
/// </summary>
[Collection("game state")]
public class PaidPurchaseTests
{
	[Fact]
	public void PaidPurchaseIsTrackedAndTheBannersAndLocksFollow()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		SingletonPlayer.Instance.Clear();
		SingletonPlayer.Instance.m_SelectedCity = "paris";
		SingletonPlayer.Instance.m_SelectedStage = "stage01";
		SingletonPlayer.Instance.m_MenuStateToLoad = MenuState.GameOver;   // the menus open on a stage's results
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Host.Boot(new string[0]);
			foreach (string command in new[] { "wait 1", "show", "tap StageMenu purchasebanner", "wait 1" })
			{
				Host.Execute(command);
			}
			PurchaseSystemBase.ItemPurchasedSuccess("full_version", "paid in the test", 1);
			foreach (string command in new[] { "wait 1", "show", "tap StageMenu worldmap", "wait 2", "show", "tap StageSelect back", "wait 1", "show",
				"tap GameModes feedingfrenzy", "wait 1", "show" })
			{
				Host.Execute(command);
			}
		}
		finally
		{
			Console.SetOut(console);
			SingletonPlayer.Instance.Clear();
		}
		string text = output.ToString();
		Assert.DoesNotContain("EXCEPTION", text);
		string[] screens = text.Split("> show");
		Assert.Contains("purchasebanner", screens[1]);
		Assert.Contains("playagain", screens[1]);
		Assert.DoesNotContain("purchasebanner", screens[2]);
		Assert.DoesNotContain("buy: Buy", screens[2]);
		Assert.Contains("full_version=1;", PlayerPrefs.GetString("statistics"));
		Assert.Contains("ButtonText: Paris", screens[3]);
		Assert.DoesNotContain("purchasebanner", screens[3]);
		Assert.Contains("feedingfrenzy: Endless", screens[4]);
		Assert.DoesNotContain("[locked]", screens[4]);
		Assert.Contains("easy: Easy", screens[5]);
	}
}
