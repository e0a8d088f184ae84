using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// The view of the jam spread on a cell.
/// </summary>
public class JamView : MonoBehaviour
{
    private CellModel _model;

    public CellModel model
    {
        get { return _model; }
        set { _model = value; }
    }

    public void UpdateSkin(string skinName)
    {
        gameObject.InitSpineAnim(skinName);
    }
}
