/// <summary>
/// Events a cutscene sends to the map by name (EventManager, the member's name as the event).
/// </summary>
public enum CutSceneSendEvent
{
    CutSceneEvent_RefreshWishingTree
}
