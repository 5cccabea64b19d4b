using System;
using UnityEngine;

/// <summary>
/// In-app billing. The store implementation reports a bought (or restored) item through
/// ItemPurchasedSuccess, which raises ItemPurchased; a failed or cancelled purchase raises PurchaseFailed.
/// </summary>
internal abstract class PurchaseSystemBase
{
	internal static event Action<PurchaseArgs> ItemPurchased;
	internal static event Action PurchaseFailed;

	private PurchaseSystemConfig m_Config = new PurchaseSystemConfig();

	internal PurchaseSystemConfig GetConfig()
	{
		return m_Config;
	}

	/// <summary>
	/// Opens the store for the item; false when billing is not available.
	/// </summary>
	internal abstract bool PurchaseItem(string itemId, int quantity);

	internal abstract void RestoreAllTransactions();

	internal static void ItemPurchasedSuccess(string item, string transaction, int quantity)
	{
		Debug.Log("item purchased: " + item);
		if (ItemPurchased != null)
		{
			ItemPurchased(new PurchaseArgs(item, transaction, quantity));
		}
	}

	protected static void ItemPurchaseFailed()
	{
		if (PurchaseFailed != null)
		{
			PurchaseFailed();
		}
	}
}
