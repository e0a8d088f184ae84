/// <summary>
/// Foursquare is set to 4, so 3 has no name.
/// </summary>
public enum MatchType
{
	None,
	Horizontal,
	Vertical,
	Foursquare = 4
}
