/// <summary>
/// Store products of the game.
/// </summary>
internal class PurchaseSystemConfig
{
	/// <summary>
	/// The product that unlocks the full version; also the statistic recording the purchase.
	/// </summary>
	internal string GetFullVersionContentUnlockItemId()
	{
		return "full_version";
	}
}
