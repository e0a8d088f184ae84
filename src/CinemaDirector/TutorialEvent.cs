/*
 * Cutscene spring event that starts a tutorial by id and stays open until the tutorial manager
 * broadcasts the finish of finishTutorialID, which falls back to tutorialID when none is set.
 * Listening is registered in Awake and removed in OnDestroy, so any matching finish broadcast
 * while the object lives calls End.
 */
using UnityEngine;
using CinemaDirector;
using QuabeRex;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Tutorial", CutsceneItemGenre.GlobalItem)]
    public class TutorialEvent : CinemaGlobalSpringEvent
    {
        [SerializeField]
        public string tutorialID = string.Empty;

        public string finishTutorialID = string.Empty;
        
        protected override bool CanTrigger
        {
            get
            {
                return Cutscene.State == Cutscene.CutsceneState.Playing || Cutscene.State == Cutscene.CutsceneState.PreviewPlaying;
            }
        }

        private void Awake()
        {
            EventManager.RegisterEvent<string>(TutorialManager.TutorialFinishEvent, OnTutorialFinished);
        }

        private void OnDestroy()
        {
            EventManager.UnregisterEvent<string>(TutorialManager.TutorialFinishEvent, OnTutorialFinished);
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            skippable = false;
        }

        protected override void OnTrigger()
        {
            if (string.IsNullOrEmpty(finishTutorialID))
            {
                // A different finishTutorialID lets the event wait for a later tutorial, for
                // example the last one reached through readyTutorialName chaining.
                finishTutorialID = tutorialID;
            }
            TutorialManager.Current.Play(tutorialID);
        }

        protected override void OnEnd()
        {
        }

        protected override void OnReverse()
        {
        }

        private void OnTutorialFinished(string tutorialId)
        {
            // The manager broadcasts the tutorial object's name with "(Clone)" removed, so the id
            // must equal that name.
            if (finishTutorialID.CompareTo(tutorialId) == 0)
            {
                End();
            }
        }
    }
}
