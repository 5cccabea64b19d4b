/// <summary>
/// Side a city button's stage buttons unfold to (serialized on CityButtonScript: keep the order).
/// </summary>
public enum AnimOrientation
{
	Lower,
	Upper
}
