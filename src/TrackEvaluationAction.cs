/// <summary>
/// The steps of the rating box that are tracked.
/// </summary>
public enum TrackEvaluationAction
{
    VisitEvaluationBox,
    QuitEvaluationBox,
    GoToEvaluationPage
}
