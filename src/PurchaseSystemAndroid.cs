using UnityEngine;

/// <summary>
/// Billing through the Android store plugin. Before the store view opens it records the screen
/// size, which PurchasePopup restores after a purchase. Restored purchases count as purchased.
/// </summary>
internal class PurchaseSystemAndroid : PurchaseSystemBase
{
	internal PurchaseSystemAndroid()
	{
		AndroidBilling.purchaseFailed += AndroidBilling_purchaseFailed;
	}

	internal override bool PurchaseItem(string itemId, int quantity)
	{
		PurchasePopup.m_OldRes = new Vector2(Screen.width, Screen.height);
		return AndroidBilling.requestPurchase(itemId, quantity);
	}

	internal override void RestoreAllTransactions()
	{
		foreach (string item in AndroidBilling.restoreTransactions())
		{
			ItemPurchasedSuccess(item, item, 1);
		}
	}

	private void AndroidBilling_purchaseFailed(string itemId)
	{
		Debug.Log("purchase failed: " + itemId);
		ItemPurchaseFailed();
	}
}
