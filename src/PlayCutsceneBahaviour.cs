/*
 * Queue step that plays a cutscene and reports done once the cutscene's finish event fires.
 * Interrupting it stops the cutscene.
 */
using CinemaDirector;

public class PlayCutsceneBahaviour : IBehaviour
{
    Cutscene _cutscene;
    bool _isDone;

    public PlayCutsceneBahaviour(Cutscene cutscene)
    {
        _cutscene = cutscene;
    }

    public void Execute()
    {
        _cutscene.Play();
        // Reset on each Execute, so a replayed step waits for the new finish event.
        _isDone = false;
        _cutscene.CutsceneFinished += CutsceneFinishedHandler;
    }

    public void Interrupt()
    {
        _cutscene.Stop();
    }

    public bool IsDone()
    {
        return _isDone;
    }
    
    void CutsceneFinishedHandler(System.Object sender, CutsceneEventArgs e)
    {
        _isDone = true;
    }
}
