/// <summary>
/// None is 0; Horizontal is 1 and Vertical is 2.
/// </summary>
public enum HoneyJarType
{
    None,
    Horizontal,
    Vertical
}
