/// <summary>
/// What LevelTopBar is told when a collected item reaches a target's counter: the target, the
/// change to the shown number and whether the counter plays its collect animation.
/// </summary>
public class TargetModelChangeInfo
{
    public TargetModel targetModel;

    public int changeValue;

    public bool showAnim;

    public TargetModelChangeInfo(TargetModel targetModel, int changeValue, bool showAnim)
    {
        this.targetModel = targetModel;
        this.changeValue = changeValue;
        this.showAnim = showAnim;
    }
}
