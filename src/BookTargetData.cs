/// <summary>
/// Holds one book target's colour and its required and collected counts, all set to none or zero at
/// the start.
/// </summary>
public class BookTargetData
{
    public bool beCollected;
    public ElementColor color;
    public int numRequire;
    public int numCollected;
    public ElementModel model;

    public BookTargetData()
    {
        beCollected = false;
        color = ElementColor.None;
        numRequire = 0;
        numCollected = 0;
    }
}
