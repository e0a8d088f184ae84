namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the Spine skeletons under the target from transparent to opaque.
    /// </summary>
    public class MTSpineFadeIn : MTSpineFadeTo
    {
        public MTSpineFadeIn(float duration) : base(duration, 1f)
        {
        }

        protected override float StartAlpha()
        {
            return 0f;
        }
    }
}
