/// <summary>
/// A wall on the edge between two side-by-side cells. key1 is the sum of the two cells' rows and
/// key2 the sum of their columns, so a wall between columns has an odd key2 and one between rows
/// an odd key1. A steady wall (hp of 0 or less in the data) never breaks; another is removed once
/// its hp runs out.
/// </summary>
public class BorderModel
{
    public int key1;

    public int key2;

    private int _hp;

    private bool _isSteady;

    public BorderModel(int key1, int key2, int hp)
    {
        this.key1 = key1;
        this.key2 = key2;
        _hp = hp;
        _isSteady = hp <= 0;
    }

    public int Hp
    {
        get { return _hp; }
        set { _hp = value; }
    }

    public bool IsSteady
    {
        get { return _isSteady; }
    }

    public bool CanRemove
    {
        get { return !_isSteady && _hp <= 0; }
    }
}
