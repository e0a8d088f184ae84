using UnityEngine;

/// <summary>
/// Links a teleporter's view to its cell.
/// </summary>
public class PortalView : MonoBehaviour
{
    private CellModel _model;

    public CellModel model
    {
        get { return _model; }
        set { _model = value; }
    }
}
