/// <summary>
/// Billing implementations.
/// </summary>
enum AvailablePurchaseSystems
{
	Android
}
