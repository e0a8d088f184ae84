/*
 * A cutscene global event that, when triggered, sends a "storyboard" tracking event with Page as
 * its one string argument.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItemAttribute("Utility", "Storyboard", CutsceneItemGenre.GlobalItem)]
    public class StoryboardEvent : CinemaGlobalEvent
    {
        public int Page;

        public StoryboardEvent()
        {
           
        }

        public override void Trigger()
        {
            Tracker.Instance.Track("storyboard", new string[] { Page.ToString() });
        }
    }
}
