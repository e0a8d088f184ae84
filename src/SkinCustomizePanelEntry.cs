/// <summary>
/// Three values: Task 0, Edit 1 and LongPress 2.
/// </summary>
public enum SkinCustomizePanelEntry
{
    Task,
    Edit,
    LongPress
}
