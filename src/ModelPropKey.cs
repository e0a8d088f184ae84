/// <summary>
/// Twenty-five keys numbered 0 to 24, from UserMusic to OnExitElement; the User keys are not
/// contiguous, since UserUnlimitedEnergy is 10 but UserFriends is 17.
/// </summary>
public enum ModelPropKey
{
    UserMusic,
    UserSound,
    UserCash,
    UserEnergy,
    UserStar,
    UserLevel,
    UserProps,
    UserStartProps,
    UserLevelInfo,
    UserTask,
    UserUnlimitedEnergy,
    LevelMoves,
    LevelStars,
    LevelScore,
    LevelTargets,
    LevelTargetsInstantly,
    FacebookLoginLogout,
    UserFriends,
    FriendMaxLevel,
    FriendsAction,
    FriendsLevelInfo,
    Picture,
    SuccessfulSwitch,
    LevelTargetSatisfied,
    OnExitElement
}
