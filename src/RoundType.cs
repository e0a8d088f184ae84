/// <summary>
/// Mutable value struct of four public fields; an unset roundType is State, RoundType's 0.
/// </summary>
public struct RoundData
{
    public int roundId;
    public RoundType roundType;
    public long roundTime;
    public int subId;
}

public enum RoundType
{
    State,
    Operation
}
