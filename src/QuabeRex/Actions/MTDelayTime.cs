namespace QuabeRex.Actions
{
    /// <summary>
    /// Waits for its duration; in a sequence it holds back the actions after it.
    /// </summary>
    public class MTDelayTime : MTFiniteTimeAction
    {
        public MTDelayTime(float duration) : base(duration)
        {
        }

        public override void Update(float progress)
        {
        }
    }
}
