using System;
using System.Globalization;
using System.Text;

namespace QuabeRex.Utils
{
    /// <summary>
    /// JSON text to and from MTJSONObject trees.
    /// </summary>
    public static class MTJSON
    {
        /// <summary>
        /// Plain values, lists and dictionaries are converted as MTJSONObject.Set converts them.
        /// </summary>
        public static string Serialize(object obj)
        {
            // FromObject returns an MTJSONObject as it is, so passing one just writes its text.
            return MTJSONObject.FromObject(obj).ToString();
        }

        /// <summary>
        /// With safe set, empty or malformed text gives null and an error log instead of an
        /// exception.
        /// </summary>
        public static MTJSONObject Deserialize(string json, bool safe)
        {
            try
            {
                // Empty text is raised as a FormatException so that safe handling covers it the
                // same way as malformed text.
                if (string.IsNullOrEmpty(json))
                {
                    throw new FormatException("empty JSON text");
                }
                Parser parser = new Parser(json);
                return parser.ParseDocument();
            }
            catch (FormatException e)
            {
                if (!safe)
                {
                    throw;
                }
                MTDebug.LogError("MTJSON.Deserialize: " + e.Message);
                return null;
            }
        }

        private class Parser
        {
            private readonly string _text;
            private int _pos;

            public Parser(string text)
            {
                _text = text;
            }

            public MTJSONObject ParseDocument()
            {
                // A leading byte order mark is skipped, so text whose reader kept the mark still
                // parses.
                if (_text.Length > 0 && _text[0] == '\uFEFF')
                {
                    _pos = 1;
                }
                MTJSONObject value = ParseValue();
                SkipWhitespace();
                // Anything but whitespace after the value is an error, so "1 2" fails rather than
                // giving 1.
                if (_pos < _text.Length)
                {
                    throw Error("unexpected text after the value");
                }
                return value;
            }

            private MTJSONObject ParseValue()
            {
                SkipWhitespace();
                if (_pos >= _text.Length)
                {
                    throw Error("unexpected end");
                }
                char c = _text[_pos];
                switch (c)
                {
                    case '{':
                        return ParseDict();
                    case '[':
                        return ParseList();
                    case '"':
                        return MTJSONObject.CreateString(ParseString());
                    case 't':
                        ExpectWord("true");
                        return MTJSONObject.CreateBool(true);
                    case 'f':
                        ExpectWord("false");
                        return MTJSONObject.CreateBool(false);
                    case 'n':
                        ExpectWord("null");
                        return MTJSONObject.CreateNull();
                    default:
                        if (c == '-' || (c >= '0' && c <= '9'))
                        {
                            return ParseNumber();
                        }
                        throw Error("unexpected character '" + c + "'");
                }
            }

            private MTJSONObject ParseDict()
            {
                MTJSONObject dict = MTJSONObject.CreateDict();
                // Steps past the '{' that ParseValue saw.
                _pos++;
                SkipWhitespace();
                if (Peek() == '}')
                {
                    _pos++;
                    return dict;
                }
                while (true)
                {
                    // After a comma a key is required, so a trailing comma such as {"a":1,} fails
                    // here.
                    SkipWhitespace();
                    if (Peek() != '"')
                    {
                        throw Error("expected a key");
                    }
                    string key = ParseString();
                    SkipWhitespace();
                    if (Peek() != ':')
                    {
                        throw Error("expected ':'");
                    }
                    _pos++;
                    // A duplicate key keeps its last value.
                    dict.dict[key] = ParseValue();
                    SkipWhitespace();
                    char c = Peek();
                    // The separator is consumed before it is checked. Peek throws at the end of
                    // text, so {"a":1 is an error, not a partial dict.
                    _pos++;
                    if (c == '}')
                    {
                        return dict;
                    }
                    if (c != ',')
                    {
                        throw Error("expected ',' or '}'");
                    }
                }
            }

            private MTJSONObject ParseList()
            {
                MTJSONObject list = MTJSONObject.CreateList();
                // Steps past the '['.
                _pos++;
                SkipWhitespace();
                if (Peek() == ']')
                {
                    _pos++;
                    return list;
                }
                while (true)
                {
                    // After a comma a value is required, so [1,] fails in ParseValue on the ']'.
                    list.list.Add(ParseValue());
                    SkipWhitespace();
                    char c = Peek();
                    _pos++;
                    if (c == ']')
                    {
                        return list;
                    }
                    if (c != ',')
                    {
                        throw Error("expected ',' or ']'");
                    }
                }
            }

            private string ParseString()
            {
                StringBuilder sb = new StringBuilder();
                // Steps past the opening quote.
                _pos++;
                while (true)
                {
                    if (_pos >= _text.Length)
                    {
                        throw Error("unterminated string");
                    }
                    char c = _text[_pos++];
                    if (c == '"')
                    {
                        return sb.ToString();
                    }
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (_pos >= _text.Length)
                    {
                        throw Error("unterminated escape");
                    }
                    char e = _text[_pos++];
                    switch (e)
                    {
                        case '"':
                        case '\\':
                        case '/':
                            sb.Append(e);
                            break;
                        case 'b':
                            sb.Append('\b');
                            break;
                        case 'f':
                            sb.Append('\f');
                            break;
                        case 'n':
                            sb.Append('\n');
                            break;
                        case 'r':
                            sb.Append('\r');
                            break;
                        case 't':
                            sb.Append('\t');
                            break;
                        case 'u':
                            // Exactly four hex digits must follow the u.
                            if (_pos + 4 > _text.Length)
                            {
                                throw Error("short \\u escape");
                            }
                            int code;
                            if (!int.TryParse(_text.Substring(_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            {
                                throw Error("bad \\u escape");
                            }
                            // Four hex digits fit in a char. A surrogate pair arrives as two
                            // escapes and is rebuilt by appending them in turn.
                            sb.Append((char)code);
                            _pos += 4;
                            break;
                        default:
                            throw Error("bad escape '\\" + e + "'");
                    }
                }
            }

            private MTJSONObject ParseNumber()
            {
                int start = _pos;
                bool isInteger = true;
                // The scan takes any run of digits, signs, dots and exponent letters. Validity is
                // left to TryParse below, so "1-2" is collected and then rejected.
                while (_pos < _text.Length)
                {
                    char c = _text[_pos];
                    if (c == '.' || c == 'e' || c == 'E')
                    {
                        isInteger = false;
                    }
                    else if (!(c == '-' || c == '+' || (c >= '0' && c <= '9')))
                    {
                        break;
                    }
                    _pos++;
                }
                string token = _text.Substring(start, _pos - start);
                long integer;
                // Integers outside the long range fall through to double. For example,
                // 9223372036854775808 is read as a double.
                if (isInteger && long.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out integer))
                {
                    return MTJSONObject.CreateInteger(integer);
                }
                double number;
                if (!double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    throw Error("bad number '" + token + "'");
                }
                // CreateNumber turns whole values below 9e15 back into integers, so 2.0 and 1e3
                // read as the integers 2 and 1000.
                return MTJSONObject.CreateNumber(number);
            }

            private void ExpectWord(string word)
            {
                // Only the word itself is compared; the caller judges what follows, so "truex"
                // fails as unexpected text after the value.
                if (string.CompareOrdinal(_text, _pos, word, 0, word.Length) != 0)
                {
                    throw Error("unexpected token");
                }
                _pos += word.Length;
            }

            private char Peek()
            {
                if (_pos >= _text.Length)
                {
                    throw Error("unexpected end");
                }
                return _text[_pos];
            }

            private void SkipWhitespace()
            {
                // char.IsWhiteSpace also accepts characters JSON does not count as whitespace,
                // such as a non-breaking space.
                while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                {
                    _pos++;
                }
            }

            private FormatException Error(string message)
            {
                // The position in the message is the index in the text where parsing stood.
                return new FormatException(message + " at " + _pos);
            }
        }
    }
}
