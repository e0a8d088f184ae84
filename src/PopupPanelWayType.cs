/// <summary>
/// Normal and DEFAULT both equal 0, and the slide values run 2 to 5.
/// </summary>
public enum PopupPanelWayType
{
            Normal = 0,
            DEFAULT = 0,
            Recover = 1,
            SLIDE_UP = 2,
            SLIDE_DOWN = 3,
            SLIDE_LEFT = 4,
            SLIDE_RIGHT = 5
}
