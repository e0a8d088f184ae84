using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// The view of a wall between two cells.
/// </summary>
public class BorderView : MonoBehaviour
{
    private BorderModel _model;

    public BorderModel model
    {
        get { return _model; }
        set { _model = value; }
    }

    public void UpdateSkin(string skinName)
    {
        gameObject.InitSpineAnim(skinName);
    }
}
