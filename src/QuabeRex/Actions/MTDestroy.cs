namespace QuabeRex.Actions
{
    /// <summary>
    /// Hands the target back to the object pool, after delay seconds, so pooled effects are
    /// reused; without a pool it is destroyed.
    /// </summary>
    public class MTDestroy : MTActionInstant
    {
        private readonly float _delay;

        public MTDestroy(float delay = 0f)
        {
            _delay = delay;
        }

        protected override void Execute()
        {
            ObjectPool.PoolDestroy(_target, _delay);
        }
    }
}
