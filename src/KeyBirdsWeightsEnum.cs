/// <summary>
/// Two keys, BirdsName as 0 and Weights as 1.
/// </summary>
public enum KeyBirdsWeightsEnum
{
    BirdsName,
    Weights
}
