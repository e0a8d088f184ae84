/// <summary>
/// A moves piece: once it is broken the level gains as many moves as its sub-type says, and its
/// view flies to the moves counter.
/// </summary>
public class ElimAddStepElemCmd : ElimElementCmd
{
    public ElimAddStepElemCmd(ElementModel element) : base(element)
    {
    }

    public override void Start()
    {
        if (!_element.isDead)
        {
            base.Start();
            return;
        }
        LevelController.Current.level.moves += _element.subType;
        Element view = gridView.GetElement(_element);
        if (view != null)
        {
            gridView.RemoveFromMap(view);
            EffectController.Current.PlayElimElementEffect(view);
            EffectController.Current.ItemFlyToTargetByAnimCurve(view.gameObject, 0, true, 0f, EffectController.CURVE_ITEM_FLY, null, false);
        }
    }
}
