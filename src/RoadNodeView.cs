using UnityEngine;

/// <summary>
/// Links a road piece's view to its model.
/// </summary>
public class RoadNodeView : MonoBehaviour
{
    private RoadNodeModel _model;

    public RoadNodeModel model
    {
        get { return _model; }
        set { _model = value; }
    }
}
