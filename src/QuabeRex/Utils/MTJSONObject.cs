/*
 * Holds one JSON value as a tagged object whose private Kind picks which of the backing fields is
 * meaningful, and writes it back out as compact JSON text. Values enter through the Create
 * factories or through FromObject, which wraps plain .NET values recursively; Set and Add route
 * everything through FromObject. Reads go through Get and the indexers, then the typed readers,
 * which share TryGetLong, TryGetDouble and TryGetBool so that strings, numbers and bools convert
 * into one another. ToString, and so s for non-strings, walks the tree through Write, WriteValue
 * and WriteString.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace QuabeRex.Utils
{
    /// <summary>
    /// One JSON value: a dict, a list, a string, a number, a bool or null. Lookups of missing keys
    /// or indexes give null, and the typed readers (s, i, l, f, b) convert between strings,
    /// numbers and bools, so values written as strings read back as numbers.
    /// </summary>
    public class MTJSONObject
    {
        private enum Kind
        {
            Null,
            Bool,
            Number,
            String,
            List,
            Dict
        }

        /// <summary>
        /// Decides which fields below hold the value; the constructor is private, so only the
        /// factories set it and fill the matching field.
        /// </summary>
        private Kind _kind;
        private bool _bool;
        /// <summary>
        /// Numbers keep both _long and _double filled; this flag says which one is exact, and
        /// Write, TryGetDouble and TryGetBool read it.
        /// </summary>
        private bool _isInteger;
        private long _long;
        private double _double;
        private string _string;
        private List<MTJSONObject> _list;
        private Dictionary<string, MTJSONObject> _dict;

        private MTJSONObject(Kind kind)
        {
            _kind = kind;
        }

        public static MTJSONObject CreateDict()
        {
            MTJSONObject obj = new MTJSONObject(Kind.Dict);
            obj._dict = new Dictionary<string, MTJSONObject>();
            return obj;
        }

        public static MTJSONObject CreateList()
        {
            MTJSONObject obj = new MTJSONObject(Kind.List);
            obj._list = new List<MTJSONObject>();
            return obj;
        }

        internal static MTJSONObject CreateNull()
        {
            return new MTJSONObject(Kind.Null);
        }

        internal static MTJSONObject CreateBool(bool value)
        {
            MTJSONObject obj = new MTJSONObject(Kind.Bool);
            obj._bool = value;
            return obj;
        }

        /// <summary>
        /// Mapping null to a Null value keeps _string non-null for every String value, so the
        /// TryGet helpers can call Trim on it.
        /// </summary>
        internal static MTJSONObject CreateString(string value)
        {
            if (value == null)
            {
                return CreateNull();
            }
            MTJSONObject obj = new MTJSONObject(Kind.String);
            obj._string = value;
            return obj;
        }

        internal static MTJSONObject CreateInteger(long value)
        {
            MTJSONObject obj = new MTJSONObject(Kind.Number);
            obj._isInteger = true;
            obj._long = value;
            // Filling _double as well keeps the two number fields in step, whichever one a reader
            // uses.
            obj._double = value;
            return obj;
        }

        internal static MTJSONObject CreateNumber(double value)
        {
            // Whole doubles below 9e15 in magnitude are exactly representable as long (2^53 is
            // about 9.007e15), so 3.0 is stored and written as the integer 3. NaN never equals its
            // floor, so it goes down the double path.
            if (value == Math.Floor(value) && Math.Abs(value) < 9.0e15)
            {
                return CreateInteger((long)value);
            }
            MTJSONObject obj = new MTJSONObject(Kind.Number);
            obj._double = value;
            // Truncates for TryGetLong, so 2.5 reads back through l as 2; NaN is given 0.
            obj._long = double.IsNaN(value) ? 0 : (long)value;
            return obj;
        }

        /// <summary>
        /// Wraps a plain value: strings, bools, numbers, enums (by their number), lists,
        /// dictionaries (keys by ToString) and other MTJSONObjects, which are kept as they are.
        /// </summary>
        internal static MTJSONObject FromObject(object value)
        {
            if (value == null)
            {
                return CreateNull();
            }
            // An MTJSONObject is returned as the same instance, so it ends up shared by every
            // container it is added to.
            MTJSONObject json = value as MTJSONObject;
            if (json != null)
            {
                return json;
            }
            string str = value as string;
            if (str != null)
            {
                return CreateString(str);
            }
            // Bool, float, double, decimal and ulong are all IConvertible, so they must be tested
            // before the Convert.ToInt64 branch below: otherwise true would become 1 and 2.5 would
            // be rounded.
            if (value is bool)
            {
                return CreateBool((bool)value);
            }
            if (value is float)
            {
                // Round-tripping through the float's shortest "R" text keeps its decimal form:
                // 0.1f becomes 0.1 rather than 0.100000001490116.
                return CreateNumber(double.Parse(((float)value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
            }
            if (value is double || value is decimal)
            {
                return CreateNumber(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            if (value is ulong)
            {
                return CreateNumber((ulong)value);
            }
            // Catches enums and integer types; char is left out, so 'A' falls through to the
            // ToString case as the string "A" rather than the number 65.
            if (value is Enum || value is IConvertible && !(value is char))
            {
                try
                {
                    return CreateInteger(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                catch (FormatException)
                {
                    // Convert.ToInt64 throws for IConvertible values that are not numbers, for
                    // example a DateTime, so these are kept as their ToString text.
                    return CreateString(value.ToString());
                }
                catch (InvalidCastException)
                {
                    return CreateString(value.ToString());
                }
            }
            // Dictionaries are enumerable, so this test has to come before the IEnumerable one.
            // Keys that give the same ToString text collapse into one entry, and the last one
            // enumerated wins.
            IDictionary map = value as IDictionary;
            if (map != null)
            {
                MTJSONObject dict = CreateDict();
                foreach (DictionaryEntry entry in map)
                {
                    dict._dict[entry.Key.ToString()] = FromObject(entry.Value);
                }
                return dict;
            }
            IEnumerable items = value as IEnumerable;
            if (items != null)
            {
                MTJSONObject list = CreateList();
                foreach (object item in items)
                {
                    list._list.Add(FromObject(item));
                }
                return list;
            }
            return CreateString(value.ToString());
        }

        public bool isDict
        {
            get { return _kind == Kind.Dict; }
        }

        /// <summary>
        /// Null unless the value is a dict; the same holds for list and lists.
        /// </summary>
        public Dictionary<string, MTJSONObject> dict
        {
            get { return _dict; }
        }

        public List<MTJSONObject> list
        {
            get { return _list; }
        }

        /// <summary>
        /// 0 for every scalar kind, including strings.
        /// </summary>
        public int count
        {
            get
            {
                if (_kind == Kind.Dict)
                {
                    return _dict.Count;
                }
                if (_kind == Kind.List)
                {
                    return _list.Count;
                }
                return 0;
            }
        }

        public MTJSONObject this[string key]
        {
            get { return Get(key); }
            set { Set(key, value); }
        }

        public MTJSONObject this[int index]
        {
            get { return Get(index); }
        }

        /// <summary>
        /// Strings come back raw, without quotes; numbers, bools, lists and dicts come back as
        /// their JSON text (5 gives "5", a list gives "[1,2]"); Null gives null.
        /// </summary>
        public string s
        {
            get
            {
                switch (_kind)
                {
                    case Kind.String:
                        return _string;
                    case Kind.Number:
                    case Kind.Bool:
                    case Kind.List:
                    case Kind.Dict:
                        return ToString();
                    default:
                        return null;
                }
            }
        }

        public long l
        {
            get
            {
                long value;
                // Returns 0 both for a value that cannot be converted and for a real 0, so the two
                // cannot be told apart here.
                return TryGetLong(out value) ? value : 0;
            }
        }

        public int i
        {
            // Narrows l to int with a plain cast.
            get { return (int)l; }
        }

        public float f
        {
            get
            {
                double value;
                return TryGetDouble(out value) ? (float)value : 0f;
            }
        }

        public bool b
        {
            get
            {
                bool value;
                // False both for a value that cannot be converted and for a real false.
                return TryGetBool(out value) && value;
            }
        }

        /// <summary>
        /// Gives null for a non-dict, a null key or a missing key, so chained lookups such as
        /// a["x"]["y"] do not throw when the outer key is missing.
        /// </summary>
        public MTJSONObject Get(string key)
        {
            MTJSONObject value;
            if (_kind == Kind.Dict && key != null && _dict.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        public MTJSONObject Get(int index)
        {
            if (_kind == Kind.List && index >= 0 && index < _list.Count)
            {
                return _list[index];
            }
            return null;
        }

        /// <summary>
        /// Unlike s, a JSON null here gives defaultValue; a non-string value gives its JSON text,
        /// e.g. "5".
        /// </summary>
        public string GetString(string key, string defaultValue = null)
        {
            MTJSONObject value = Get(key);
            if (value == null || value._kind == Kind.Null)
            {
                return defaultValue;
            }
            return value.s;
        }

        /// <summary>
        /// The default is used for a missing key, a JSON null, a list or a dict, and an unparsable
        /// string. "12.7" gives 12.
        /// </summary>
        public int GetInt(string key, int defaultValue = 0)
        {
            long value;
            MTJSONObject json = Get(key);
            return json != null && json.TryGetLong(out value) ? (int)value : defaultValue;
        }

        public long GetLong(string key, long defaultValue = 0)
        {
            long value;
            MTJSONObject json = Get(key);
            return json != null && json.TryGetLong(out value) ? value : defaultValue;
        }

        public float GetFloat(string key, float defaultValue = 0f)
        {
            double value;
            MTJSONObject json = Get(key);
            return json != null && json.TryGetDouble(out value) ? (float)value : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            bool value;
            MTJSONObject json = Get(key);
            return json != null && json.TryGetBool(out value) ? value : defaultValue;
        }

        /// <summary>
        /// Stores the value under the key, replacing any value already there.
        /// </summary>
        public void Set(string key, object value)
        {
            // Writing to a non-dict logs an error and stores nothing.
            if (_kind != Kind.Dict)
            {
                MTDebug.LogError("MTJSONObject.Set: not a dict, key = " + key);
                return;
            }
            _dict[key] = FromObject(value);
        }

        /// <summary>
        /// Same as Set, so a repeated key replaces the earlier value rather than adding a second
        /// one.
        /// </summary>
        public void Add(string key, object value)
        {
            Set(key, value);
        }

        public void Add(object value)
        {
            if (_kind != Kind.List)
            {
                MTDebug.LogError("MTJSONObject.Add: not a list");
                return;
            }
            _list.Add(FromObject(value));
        }

        public bool Remove(string key)
        {
            // False for a non-dict, a null key or a key that is not present.
            return _kind == Kind.Dict && key != null && _dict.Remove(key);
        }

        /// <summary>
        /// Moves the value of oldKey to newKey, replacing whatever newKey held; nothing happens if
        /// oldKey is missing.
        /// </summary>
        public void ChangeKeyName(string oldKey, string newKey)
        {
            // Get returns null for a non-dict, so a non-dict returns here before _dict is touched.
            MTJSONObject value = Get(oldKey);
            if (value == null || oldKey == newKey)
            {
                return;
            }
            _dict.Remove(oldKey);
            _dict[newKey] = value;
        }

        private bool TryGetLong(out long value)
        {
            value = 0;
            switch (_kind)
            {
                case Kind.Number:
                    value = _long;
                    return true;
                case Kind.Bool:
                    value = _bool ? 1 : 0;
                    return true;
                case Kind.String:
                    // Integer text parses directly; otherwise float text is accepted and truncated
                    // toward zero, so "12.7" gives 12 and "-3.9" gives -3. Bools map to 1 and 0.
                    if (long.TryParse(_string.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    {
                        return true;
                    }
                    double d;
                    if (double.TryParse(_string.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    {
                        value = (long)d;
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        private bool TryGetDouble(out double value)
        {
            value = 0;
            switch (_kind)
            {
                case Kind.Number:
                    // Uses _long for integers and _double otherwise; for integers both fields hold
                    // the same number.
                    value = _isInteger ? _long : _double;
                    return true;
                case Kind.Bool:
                    value = _bool ? 1 : 0;
                    return true;
                case Kind.String:
                    return double.TryParse(_string.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                default:
                    return false;
            }
        }

        private bool TryGetBool(out bool value)
        {
            value = false;
            switch (_kind)
            {
                case Kind.Bool:
                    value = _bool;
                    return true;
                case Kind.Number:
                    value = _isInteger ? _long != 0 : _double != 0;
                    return true;
                case Kind.String:
                    // bool.TryParse accepts "true" and "false" in any case. After that, numeric
                    // text counts as true when it is nonzero, so "0" gives false and "2" gives
                    // true. Text such as "yes" fails.
                    if (bool.TryParse(_string.Trim(), out value))
                    {
                        return true;
                    }
                    double d;
                    if (double.TryParse(_string.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    {
                        value = d != 0;
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        private void Write(StringBuilder sb)
        {
            switch (_kind)
            {
                case Kind.Bool:
                    sb.Append(_bool ? "true" : "false");
                    break;
                case Kind.Number:
                    if (_isInteger)
                    {
                        sb.Append(_long.ToString(CultureInfo.InvariantCulture));
                    }
                    else if (double.IsNaN(_double) || double.IsInfinity(_double))
                    {
                        // JSON has no literal for NaN or infinity, so those are written as 0.
                        sb.Append('0');
                    }
                    else
                    {
                        // "R" writes the shortest text that parses back to the same double, using
                        // the invariant culture, so the decimal point is always '.'.
                        sb.Append(_double.ToString("R", CultureInfo.InvariantCulture));
                    }
                    break;
                case Kind.String:
                    WriteString(sb, _string);
                    break;
                case Kind.List:
                    sb.Append('[');
                    for (int index = 0; index < _list.Count; index++)
                    {
                        if (index > 0)
                        {
                            sb.Append(',');
                        }
                        WriteValue(sb, _list[index]);
                    }
                    sb.Append(']');
                    break;
                case Kind.Dict:
                    sb.Append('{');
                    bool first = true;
                    // Keys come out in the Dictionary's enumeration order, which is not sorted.
                    foreach (KeyValuePair<string, MTJSONObject> pair in _dict)
                    {
                        if (!first)
                        {
                            sb.Append(',');
                        }
                        first = false;
                        WriteString(sb, pair.Key);
                        sb.Append(':');
                        WriteValue(sb, pair.Value);
                    }
                    sb.Append('}');
                    break;
                default:
                    sb.Append("null");
                    break;
            }
        }

        private static void WriteValue(StringBuilder sb, MTJSONObject value)
        {
            // Handles null entries in _list or _dict, for instance a null stored directly through
            // the dict property.
            if (value == null)
            {
                sb.Append("null");
            }
            else
            {
                value.Write(sb);
            }
        }

        private static void WriteString(StringBuilder sb, string str)
        {
            sb.Append('"');
            foreach (char c in str)
            {
                switch (c)
                {
                    case '"':
                        sb.Append("\\\"");
                        break;
                    case '\\':
                        sb.Append("\\\\");
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    case '\b':
                        sb.Append("\\b");
                        break;
                    case '\f':
                        sb.Append("\\f");
                        break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
