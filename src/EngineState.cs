/// <summary>
/// Destroyed is -1, so Created starts the count at 0 and RoundEnded is 3.
/// </summary>
public enum EngineState
{
	Destroyed = -1,
	Created,
	Initialized,
	RoundRunning,
	RoundEnded
}
