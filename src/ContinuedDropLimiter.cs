/// <summary>
/// Watches the colours dropped at one position: once a colour has come LIMIT times running, it has
/// reached the limit until another colour comes.
/// </summary>
public class ContinuedDropLimiter
{
    private const int LIMIT = 2;

    private ElementColor _lastColor;

    private int _count;

    public void CountColor(ElementColor color)
    {
        if (color == _lastColor)
        {
            _count++;
        }
        else
        {
            _lastColor = color;
            _count = 1;
        }
    }

    public bool ReachLimit(ElementColor color)
    {
        return color != ElementColor.None && color == _lastColor && _count >= LIMIT;
    }
}
