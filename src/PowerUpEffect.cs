/// <summary>
/// Effect of a power-up (serialized on prefabs: keep the order). None is the star (invulnerability).
/// </summary>
public enum PowerUpEffect
{
	None,
	Fly,
	Chilli
}
