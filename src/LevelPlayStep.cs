/// <summary>
/// Five steps numbered 0 to 4, None through Ended in declared order.
/// </summary>
public enum LevelPlayStep
{
	None,
	Start,
	Playing,
	JammingTime,
	Ended
}
