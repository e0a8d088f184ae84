using System;

/// <summary>
/// One piece of the board's play that runs over several frames. The engine's Commander starts it
/// once (when added, after its delay, or on the frame after when held back) and then updates it
/// each frame until it is done; a command run on its own ends by itself. Done marks it finished
/// and tells whoever listens to DoneEvent.
/// </summary>
public class BaseCommand
{
    /// <summary>
    /// How long a cleared cell waits before it takes a new piece; the eliminations' effects end
    /// with it.
    /// </summary>
    protected const float RECV_DELAY = 0.334f;

    private bool _isDone;
    private float _elapsed;

    public event Action<BaseCommand> DoneEvent;

    public bool isDone
    {
        get { return _isDone; }
    }

    public virtual void Start()
    {
    }

    public virtual void Update(float deltaTime)
    {
    }

    protected virtual void Done()
    {
        _isDone = true;
        if (DoneEvent != null)
        {
            DoneEvent(this);
        }
    }

    /// <summary>
    /// Ends the command once the cleared cells' wait before refilling has passed since it started.
    /// </summary>
    protected void DoneAfterRecvDelay(float deltaTime)
    {
        _elapsed += deltaTime;
        if (_elapsed >= RECV_DELAY)
        {
            Done();
        }
    }

    /// <summary>
    /// Shows the piece's view as its model now stands, where the piece has one.
    /// </summary>
    protected static void RefreshView(ElementModel element)
    {
        Element view = gridView.GetElement(element);
        if (view != null)
        {
            view.UpdateView();
        }
    }

    protected static Grid gridView
    {
        get { return LevelController.Current.currGridView; }
    }

    protected static GridModel gridModel
    {
        get { return LevelController.Current.level.currentGrid; }
    }

    /// <summary>
    /// Takes a special piece that has gone off off the board: its view leaves and its cells wait
    /// to refill. A piece still alive stays.
    /// </summary>
    protected static void ClearDeadPiece(ElementModel element)
    {
        if (element == null || !element.isDead)
        {
            return;
        }
        Engine.Instance.SetCellRecvDelayTime(element.range, RECV_DELAY);
        gridView.DestroyItem(gridView.GetElement(element), true);
    }

    /// <summary>
    /// Hits one cell the way a blast does: the cell takes the hit, waits before refilling, and its
    /// score shows in the colour it had.
    /// </summary>
    protected static int HitCell(CellModel cell, ElimSource source, CellModel jamSourceCell = null)
    {
        ElementColor color = cell.showedColor;
        int score = Engine.Instance.EliminateCell(cell, source, false, jamSourceCell);
        Engine.Instance.SetCellRecvDelayTime(cell, RECV_DELAY);
        EffectController.Current.ShowElimScore(cell.row, cell.col, score, color, 1);
        return score;
    }
}
