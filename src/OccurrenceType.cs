/// <summary>
/// Three values; Possible is 0 and so the default.
/// </summary>
public enum OccurrenceType
{
	Possible,
	Inevitable,
	Impossible
}
