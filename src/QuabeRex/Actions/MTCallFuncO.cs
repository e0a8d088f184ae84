using System;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Calls the function with the object given when the action was made.
    /// </summary>
    public class MTCallFuncO : MTActionInstant
    {
        private readonly Action<object> _func;
        private readonly object _param;

        public MTCallFuncO(Action<object> func, object param)
        {
            _func = func;
            _param = param;
        }

        protected override void Execute()
        {
            if (_func != null)
            {
                _func(_param);
            }
        }
    }
}
