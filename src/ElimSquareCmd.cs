/// <summary>
/// A square bomb that goes off twice: its first blast, then it waits with its view still showing
/// until the engine, once the board has nothing left to match, starts the second blast at the
/// same place (StartSecondBomb).
/// </summary>
public class ElimSquareCmd : ElimSquareNoColorCmd
{
    private int _bombCount;
    private bool _isSecondBombStart;
    private float _time;

    public ElimSquareCmd(ElementModel element, int power) : base(element, power)
    {
    }

    public int bombCount
    {
        get { return _bombCount; }
    }

    public bool isSecondBombStart
    {
        get { return _isSecondBombStart; }
    }

    public override void Update(float deltaTime)
    {
        _time += deltaTime;
        if (_bombCount == 0 && _time >= BLAST_DELAY)
        {
            _bombCount = 1;
            Blast();
            Element view = gridView.GetElement(_element);
            if (view != null)
            {
                view.ShowSecondrySquare();
            }
        }
        else if (_isSecondBombStart && _time >= RECV_DELAY)
        {
            Done();
        }
    }

    public bool StartSecondBomb()
    {
        if (_isSecondBombStart || _bombCount != 1)
        {
            return false;
        }
        _isSecondBombStart = true;
        _bombCount = 2;
        _time = 0f;
        Blast();
        ClearDeadPiece(_element);
        EffectController.Current.ShowSBombEffect(_color, _row, _col);
        return true;
    }

    protected override void ShowStart()
    {
        EffectController.Current.ShowSBombEffect(_color, _row, _col);
    }
}
