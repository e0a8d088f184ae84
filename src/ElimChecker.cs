using System.Collections.Generic;

/// <summary>
/// Keeps a piece that covers several cells from losing more than one layer to one wave of hits.
/// Hits of one kind of source share a track until the board next settles (Refresh); within a
/// track an item takes hits only at the cell it was first hit at, so a blast or a line crossing
/// several of its cells counts once, while repeated hits on one cell still count.
/// </summary>
public class ElimChecker
{
    private Dictionary<int, Dictionary<ItemModel, GridPosition>> _hits = new Dictionary<int, Dictionary<ItemModel, GridPosition>>();

    public void Refresh()
    {
        _hits.Clear();
    }

    public int GetElimTrack(ElimSource source)
    {
        return (int)source;
    }

    public bool PassMultipleHit(int track, ItemModel item, GridPosition pos)
    {
        Dictionary<ItemModel, GridPosition> hits;
        if (!_hits.TryGetValue(track, out hits))
        {
            hits = new Dictionary<ItemModel, GridPosition>();
            _hits.Add(track, hits);
        }
        GridPosition firstPos;
        if (hits.TryGetValue(item, out firstPos))
        {
            return firstPos == pos;
        }
        hits.Add(item, pos);
        return true;
    }
}
