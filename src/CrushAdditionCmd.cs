using UnityEngine;

/// <summary>
/// A cell layer that lost a hit point: its view shows the crush, and once the layer is gone the
/// view flies to the level target it counted for, or leaves.
/// </summary>
public class CrushAdditionCmd : BaseCommand
{
    private AdditionModel _addition;
    private int _targetIndex;

    public CrushAdditionCmd(AdditionModel addition, int targetIndex)
    {
        _addition = addition;
        _targetIndex = targetIndex;
    }

    public override void Start()
    {
        base.Start();
        Addition view = AddAdditionCmd.FindView(_addition);
        if (view == null)
        {
            return;
        }
        EffectController.Current.PlayCrushAdditionEffect(view);
        if (!_addition.isDead)
        {
            return;
        }
        if (_targetIndex >= 0)
        {
            EffectController.Current.ItemFlyToTargetByAnimCurve(view.gameObject, _targetIndex);
        }
        else
        {
            Object.Destroy(view.gameObject);
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
