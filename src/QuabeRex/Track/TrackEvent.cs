using System;
using System.Collections.Generic;
using System.Globalization;

namespace QuabeRex.Track
{
    /// <summary>
    /// One analytics event: its action name and its values in order, sent as v1, v2, ... Enums are
    /// sent by name and numbers in invariant form.
    /// </summary>
    public class TrackEvent
    {
        private readonly string _action;
        private readonly List<string> _values = new List<string>();

        public TrackEvent(string action, params object[] values)
        {
            _action = action;
            if (values == null)
            {
                return;
            }
            foreach (object value in values)
            {
                _values.Add(value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["action"] = _action;
            for (int i = 0; i < _values.Count; i++)
            {
                data["v" + (i + 1)] = _values[i];
            }
            return data;
        }
    }
}
