/// <summary>
/// The game events a map tutorial can start or complete on; None never fires.
/// </summary>
public enum TutorialManagerTiggerEventType
{
    None,
    TutorialStart,
    TutorialFinishd,
    CutsceneFinished,
    UIViewShowStart,
    UIViewShowDone,
    HopEvnControllerUpdated,
    HopEnvControllerInitFinish,
}
