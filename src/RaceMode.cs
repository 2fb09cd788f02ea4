/// <summary>
/// Says whether a race is played alone or against a remote player. In Multiplayer, GameManager
/// waits for the network.
/// </summary>
public enum RaceMode
{
	SinglePlayer,
	Multiplayer
}
