using UnityEngine;

/// <summary>
/// Holds the active billing implementation (Android on this build), created on first need.
/// </summary>
internal static class PurchaseSystemMgr
{
	private static PurchaseSystemBase m_PurchaseSystem = null;

	internal static AvailablePurchaseSystems m_ActivePurchaseWrapperType { get; private set; }

	internal static void Init()
	{
		if (m_PurchaseSystem == null)
		{
			m_ActivePurchaseWrapperType = AvailablePurchaseSystems.Android;
			m_PurchaseSystem = new PurchaseSystemAndroid();
			Debug.Log("purchase system: " + m_ActivePurchaseWrapperType);
		}
	}

	internal static PurchaseSystemBase GetPurchaseSystem()
	{
		Init();
		return m_PurchaseSystem;
	}
}
