/// <summary>
/// Kind of battle a BattleControllerBase runs.
/// </summary>
public enum BattleMode
{
	Online,
	Replay
}
