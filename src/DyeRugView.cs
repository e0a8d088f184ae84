using UnityEngine;

/// <summary>
/// Links a dye rug's view to its model.
/// </summary>
public class DyeRugView : MonoBehaviour
{
    private DyeRug _model;

    public DyeRug model
    {
        get { return _model; }
        set { _model = value; }
    }
}
