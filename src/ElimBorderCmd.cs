/*
 * Start acts only when the border model says it can be removed. It then scans the children of the
 * Borders holder for the BorderView whose model is this border, and destroys only the first one
 * found. Update ends the command through DoneAfterRecvDelay.
 */
using UnityEngine;

/// <summary>
/// A wall that took a hit: once broken its view leaves the board.
/// </summary>
public class ElimBorderCmd : BaseCommand
{
    private BorderModel _border;

    public ElimBorderCmd(BorderModel border)
    {
        _border = border;
    }

    public override void Start()
    {
        base.Start();
        if (!_border.CanRemove)
        {
            return;
        }
        Transform holder = gridView.GetHolder(GridHolderType.Borders);
        for (int i = 0; i < holder.childCount; i++)
        {
            BorderView view = holder.GetChild(i).GetComponent<BorderView>();
            if (view != null && view.model == _border)
            {
                Object.Destroy(view.gameObject);
                return;
            }
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
