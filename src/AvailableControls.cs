/// <summary>
/// Control schemes. Names are stored in PlayerPrefs "TakenControl"; the number builds the loca keys
/// "left_control_n"/"right_control_n", so keep the order.
/// </summary>
enum AvailableControls
{
	SingleHandedOne,
	SingleHandedTwo,
	TwoHanded
}
