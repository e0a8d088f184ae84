/// <summary>
/// Starts at Exchange 1, then UseProp 2 and Shuffle 3; 0 is unnamed.
/// </summary>
public enum OperationType
{
    Exchange = 1,
    UseProp,
    Shuffle
}
