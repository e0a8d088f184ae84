using UnityEngine;

/// <summary>
/// Moves the camera on through the given points to the next part of the board, and ends when the
/// camera has stopped there.
/// </summary>
public class CameraMoveCmd : BaseCommand
{
    private GridCameraPointConfig[] _points;
    private bool _isArrived;

    public CameraMoveCmd(GridCameraPointConfig[] points)
    {
        _points = points;
    }

    public override void Start()
    {
        base.Start();
        GridCamera.current.MoveCompleteEvent += OnMoveComplete;
        GridCamera.current.LookAtSequence(_points);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        if (_isArrived)
        {
            Done();
        }
    }

    private void OnMoveComplete(Vector3 position)
    {
        GridCamera.current.MoveCompleteEvent -= OnMoveComplete;
        _isArrived = true;
    }
}
