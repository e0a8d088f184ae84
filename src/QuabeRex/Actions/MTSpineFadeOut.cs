namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the Spine skeletons under the target from their alpha to transparent.
    /// </summary>
    public class MTSpineFadeOut : MTSpineFadeTo
    {
        public MTSpineFadeOut(float duration) : base(duration, 0f)
        {
        }
    }
}
