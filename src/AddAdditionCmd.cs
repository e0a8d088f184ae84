using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// A layer put on a cell in play (honey splashed on it): the new layer gets its view, replacing the
/// view of the different layer it took the place of; more of the same layer keeps its view.
/// </summary>
public class AddAdditionCmd : BaseCommand
{
    private AdditionModel _addition;
    private AdditionModel _originAddition;

    public AddAdditionCmd(AdditionModel addition, int hp, AdditionModel originAddition)
    {
        _addition = addition;
        _originAddition = originAddition;
    }

    public override void Start()
    {
        base.Start();
        if (_originAddition == _addition)
        {
            return;
        }
        if (_originAddition != null)
        {
            Addition oldView = FindView(_originAddition);
            if (oldView != null)
            {
                Object.Destroy(oldView.gameObject);
            }
        }
        Addition view = AssetUtility.CreateAddition(_addition, !gridModel.IsActiveCell(_addition.row, _addition.col));
        gridView.GetHolder(GridHolderType.Addition).AddChild(view.transform);
        EffectController.Current.PlayAddAdditionEffect(view);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }

    /// <summary>
    /// The view of a layer: the grid's own, or one added in play under the grid's layer holder.
    /// </summary>
    public static Addition FindView(AdditionModel addition)
    {
        Addition view = gridView.GetAddition(addition);
        if (view != null)
        {
            return view;
        }
        Transform holder = gridView.GetHolder(GridHolderType.Addition);
        for (int i = 0; i < holder.childCount; i++)
        {
            Addition child = holder.GetChild(i).GetComponent<Addition>();
            if (child != null && child.model == addition)
            {
                return child;
            }
        }
        return null;
    }
}
