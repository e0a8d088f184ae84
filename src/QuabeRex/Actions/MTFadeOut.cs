namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the target from its current alpha to transparent.
    /// </summary>
    public class MTFadeOut : MTFadeTo
    {
        public MTFadeOut(float duration) : base(duration, 0f)
        {
        }
    }
}
