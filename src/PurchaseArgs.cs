/// <summary>
/// A purchased item as reported by PurchaseSystemBase.ItemPurchased.
/// </summary>
public class PurchaseArgs
{
	public string m_PurchasedItem;
	public string m_TransactionId;
	public int m_Quantity;

	public PurchaseArgs(string purchasedItem, string transactionId, int quantity)
	{
		m_PurchasedItem = purchasedItem;
		m_TransactionId = transactionId;
		m_Quantity = quantity;
	}
}
