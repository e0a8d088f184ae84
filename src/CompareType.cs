/// <summary>
/// How a condition compares the user's value with its own.
/// </summary>
public enum CompareType
{
    Equal,
    NotEqual,
    Less,
    LessEqual,
    Greater,
    GreaterEqual
}
