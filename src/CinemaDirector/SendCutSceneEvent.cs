using QuabeRex;

namespace CinemaDirector
{
    /// <summary>
    /// Sends its event to the map through EventManager, the member's name as the event.
    /// </summary>
    [CutsceneItem("Utility", "Send Event", CutsceneItemGenre.GlobalItem)]
    public class SendCutSceneEvent : CinemaGlobalEvent
    {
        public CutSceneSendEvent sendEvent;

        public override void Trigger()
        {
            EventManager.ExecuteEvent(sendEvent.ToString());
        }
    }
}
