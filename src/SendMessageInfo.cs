/// <summary>
/// 发送消息界面
/// </summary>
public class SendMessageInfo
{
    //退出事件 返回是否需要恢复
    public delegate bool OnExitEvent(object parameter);
    /// <summary>
    /// EnergyBox passes null for this handler, so a null value is expected here.
    /// </summary>
    public OnExitEvent exitEvent;

    //返回回调类型
    public System.Type backType;
    //与类型相关的辅助数据
    public object data;
    //动作类型
    public FriendActionType actionType;
    //类型字符串
    public string type;
    /// <summary>
    /// Stores the arguments exactly as given, with no checks.
    /// </summary>
    public SendMessageInfo(System.Type backType_, object data_, FriendActionType actionType_, string type_,
        OnExitEvent eEvent)
    {
        backType = backType_;
        data = data_;
        actionType = actionType_;
        type = type_;
        exitEvent = eEvent;
    }
}
