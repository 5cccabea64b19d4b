/*
 * Checks the free edition's gate on the full-version content against the purchase system. Unpaid,
 * the gate stays locked. A store purchase is accepted, then fails one frame later, and a restore
 * finds nothing. A success reported straight to PurchaseSystemBase unlocks the gate through the
 * handler that tracks the bought item. The constructor resets the engine and the player's
 * statistics. Handlers added to the static purchase events are removed in finally blocks, so they
 * cannot leak into the next test of the serial "game state" collection.
 */
using System;
using UnityEngine;
using Xunit;

[Collection("game state")]
public class PurchaseGateTests
{
	static string FullVersion => PurchaseSystemMgr.GetPurchaseSystem().GetConfig().GetFullVersionContentUnlockItemId();

	public PurchaseGateTests()
	{
		Engine.Reset();
		SingletonPlayer.Instance.Clear();
	}

	[Fact]
	public void FreeEditionUnpaidIsLocked()
	{
		Assert.True(AppInfoService.IsFreeVersion);
		Assert.False(AppInfoService.HasPurchasedFullVersion);
		Assert.False(AppInfoService.IsFullContentAvailable());
	}

	[Fact]
	public void StorePurchaseFailsAFrameLaterAndRestoreFindsNothing()
	{
		int failed = 0, purchased = 0;
		Action onFailed = () => failed++;
		// Records the bought item as a persistent statistic, as PurchasedFullVersionUnlocks shows
		// is enough to unlock, so a purchase that did arrive would turn HasPurchasedFullVersion
		// true.
		Action<PurchaseArgs> onPurchased = a => { purchased++; SingletonPlayer.Instance.Track(a.m_PurchasedItem, 1, true); };
		PurchaseSystemBase.PurchaseFailed += onFailed;
		PurchaseSystemBase.ItemPurchased += onPurchased;
		try
		{
			Assert.True(PurchaseSystemMgr.GetPurchaseSystem().PurchaseItem(FullVersion, 1));
			Assert.Equal(0, failed);
			// The failure only arrives on the next frame, which is why failed is still 0 right
			// after PurchaseItem returns true.
			Engine.Run(1);
			PurchaseSystemMgr.GetPurchaseSystem().RestoreAllTransactions();
			Engine.Run(1);
		}
		finally
		{
			PurchaseSystemBase.PurchaseFailed -= onFailed;
			PurchaseSystemBase.ItemPurchased -= onPurchased;
		}
		Assert.Equal(1, failed);
		Assert.Equal(0, purchased);
		Assert.False(AppInfoService.HasPurchasedFullVersion);
		Assert.False(AppInfoService.IsFullContentAvailable());
	}

	[Fact]
	public void PurchasedFullVersionUnlocks()
	{
		Action<PurchaseArgs> onPurchased = a => SingletonPlayer.Instance.Track(a.m_PurchasedItem, 1, true);
		PurchaseSystemBase.ItemPurchased += onPurchased;
		try
		{
			PurchaseSystemBase.ItemPurchasedSuccess(FullVersion, "test", 1);
		}
		finally
		{
			PurchaseSystemBase.ItemPurchased -= onPurchased;
		}
		Assert.True(AppInfoService.HasPurchasedFullVersion);
		Assert.True(AppInfoService.IsFullContentAvailable());
	}
}
