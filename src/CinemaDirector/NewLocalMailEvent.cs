/*
 * Cutscene spring event that adds a local mail by its ID when triggered, then ends itself after
 * StayTime seconds through a coroutine. By default it cannot be skipped and stays for half a
 * second.
 */
using UnityEngine;
using System.Collections;

namespace CinemaDirector {
    [CutsceneItem("UI", "NewLocalMail", CutsceneItemGenre.GlobalItem)]
    public class NewLocalMailEvent : CinemaGlobalSpringEvent {
        [SerializeField]
        public string localMailID;

        public float StayTime;

        public override void SetDefaults() {
            base.SetDefaults();
            skippable = false;
            StayTime = 0.5f;
        }

        protected override void OnTrigger() {
            MailManager.current.AddLocalMail(localMailID);

            StartCoroutine(IPauseCutsSkip());
        }

        protected override void OnEnd() {
        }

        protected override void OnReverse() {
        }

        IEnumerator IPauseCutsSkip() {
            yield return new WaitForSeconds(StayTime);
            End();
        }
    }
}
