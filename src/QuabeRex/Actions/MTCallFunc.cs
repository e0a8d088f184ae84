/*
 * Runs a stored parameterless delegate as an instant action; a null delegate makes Execute do
 * nothing.
 */
using System;

namespace QuabeRex.Actions
{
    public class MTCallFunc : MTActionInstant
    {
        private readonly Action _func;

        public MTCallFunc(Action func)
        {
            _func = func;
        }

        protected override void Execute()
        {
            if (_func != null)
            {
                _func();
            }
        }
    }
}
