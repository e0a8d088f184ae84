/// <summary>
/// The sub-type of an umbrella element; it picks the colours beyond the four every umbrella has.
/// </summary>
public enum UmbrellaType
{
    Default,
    TypeA,
    TypeB,
    TypeC,
    TypeD
}
