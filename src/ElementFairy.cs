/// <summary>
/// The fairy's ship on the board. It cheers when a blocker on its road is cleared and plays its
/// idle after each round the player swapped in.
/// </summary>
public class ElementFairy : Element
{
    public void OnRoadCleaned()
    {
        ShowAnim("cheer");
        AddAnim("still", true);
    }

    public void OnRoundEnded()
    {
        ShowIdleAnim();
        AddAnim("still", true);
    }
}
