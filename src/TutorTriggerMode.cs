/// <summary>
/// When a level tutorial may start, as the "trigger" of its tutoConf row; the start box asks with
/// trigger 1 when it shows.
/// </summary>
public enum TutorTriggerMode
{
    OnRoundEnd = 0
}
