/// <summary>
/// Two values, Default as 0 and BonusLevel as 1.
/// </summary>
public enum MapAnimalGenerateSource
{
	Default,
	BonusLevel
}
