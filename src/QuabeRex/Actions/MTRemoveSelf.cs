using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Destroys the target.
    /// </summary>
    public class MTRemoveSelf : MTActionInstant
    {
        protected override void Execute()
        {
            Object.Destroy(_target);
        }
    }
}
