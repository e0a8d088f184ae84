using System;

namespace CinemaDirector
{
    /// <summary>
    /// Shows a piece of UI from a cutscene and holds the cutscene until the UI hides. Ended
    /// otherwise (a skip), it hides the UI that still shows.
    /// </summary>
    public abstract class UIEvent<T> : CinemaGlobalSpringEvent where T : ContentUIBase<T>
    {
        protected override void OnTrigger()
        {
            ContentUIBase<T>.Current.Hided += OnHided;
        }

        protected override void OnEnd()
        {
            T ui = ContentUIBase<T>.Current;
            ui.Hided -= OnHided;
            if (ui.gameObject.activeSelf)
            {
                ui.Hide();
            }
        }

        protected override void OnReverse()
        {
        }

        private void OnHided(object sender, EventArgs e)
        {
            End();
        }
    }
}
