/// <summary>
/// None is 0 and Count is 5, one past Add5Moves at 4.
/// </summary>
public enum PropsType {
    None,
    Spoon,
    Cross,
    ColorBomb,
    Add5Moves,
    Count
}
