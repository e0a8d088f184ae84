/// <summary>
/// Three values: Send 0, SendSucc 1 and AcceptReward 2.
/// </summary>
public enum SocialAction
{
    Send,
    SendSucc,
    AcceptReward
}
