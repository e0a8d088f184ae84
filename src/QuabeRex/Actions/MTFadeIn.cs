namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the target from transparent to opaque.
    /// </summary>
    public class MTFadeIn : MTFadeTo
    {
        public MTFadeIn(float duration) : base(duration, 1f)
        {
        }

        protected override float StartAlpha()
        {
            return 0f;
        }
    }
}
