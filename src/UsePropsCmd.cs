/// <summary>
/// A booster other than the spoon used on a cell: the engine sets off its bomb there (a colour
/// bomb or a cross blast).
/// </summary>
public class UsePropsCmd : BaseCommand
{
    private CellModel _cell;
    private PropsType _propType;

    public UsePropsCmd(CellModel cell, PropsType propType)
    {
        _cell = cell;
        _propType = propType;
    }

    public override void Start()
    {
        base.Start();
        Engine.Instance.TriggerProp(_cell, _propType, null, 0f);
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        Done();
    }
}
