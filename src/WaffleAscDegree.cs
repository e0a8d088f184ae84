/// <summary>
/// The sub-type of a waffle hiding treasure; First is one not yet raised.
/// </summary>
public enum WaffleAscDegree
{
    First
}
