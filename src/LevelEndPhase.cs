/// <summary>
/// Steps of the level end animation. ZillaController advances by adding one, so the order is the sequence.
/// </summary>
enum LevelEndPhase
{
	Waiting,
	Tail1,
	Tail2,
	Tail3,
	ResolveDone,
	RespawnTail3,
	RespawnTail2,
	RespawnTail1
}
