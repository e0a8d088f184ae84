// Stand-in for Cinema Director's CutsceneEventArgs: the (empty) arguments of a cutscene's CutsceneFinished event.
using System;

namespace CinemaDirector
{
    public class CutsceneEventArgs : EventArgs
    {
    }
}
