/*
 * Cutscene event that, only in play mode with a current user, loads the scene of the level after
 * the user's highest one.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Utility", "Load Level", CutsceneItemGenre.GlobalItem)]
    public class LoadLevelEvent : CinemaGlobalEvent
    {
        public override void Trigger()
        {
            if (Application.isPlaying 
                && GameManager.Instance != null
                && GameManager.Instance.User != null
                && GameManager.Instance.User.CurrUser)
            {
                // With CurrMaxLevel 4 this looks up level 5's config and goes to that config's id.
                int level = GameManager.Instance.User.CurrMaxLevel + 1;
                LevelConfig levelConfig = QuabeRex.Singleton<GameConfig>.Instance.GetLevel(level);
                GameManager.Instance.GotoLevelScene(levelConfig.id);
            }
        }
    }
}
