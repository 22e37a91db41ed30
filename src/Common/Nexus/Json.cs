using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Common.Nexus.MiniJSON
{
    /// <summary>Reads and writes JSON text: an object is a Dictionary&lt;string, object&gt;, an array a List&lt;object&gt;,
    /// a number a long (or a double when it has a fraction or exponent), then string, bool and null.</summary>
    public static class Json
    {
        /// <summary>The value the text holds; null when the text is null or not JSON.</summary>
        public static object Deserialize(string json)
        {
            // A null text, malformed text or trailing content (as in "1 2") all give null. Parse
            // errors surface as FormatException and are caught.
            if (json == null) return null;
            var parser = new Parser(json);
            try
            {
                var value = parser.ReadValue();
                parser.SkipSpace();
                return parser.AtEnd ? value : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        private sealed class Parser
        {
            private readonly string _s;
            private int _i;

            public Parser(string s) { _s = s; }

            public bool AtEnd => _i >= _s.Length;

            public void SkipSpace()
            {
                while (_i < _s.Length && char.IsWhiteSpace(_s[_i])) ++_i;
            }

            private char Next()
            {
                if (_i >= _s.Length) throw new FormatException("unexpected end of json");
                return _s[_i++];
            }

            private void Expect(string word)
            {
                // Near the end of the text the compared part is shorter, so it mismatches instead
                // of reading past the end.
                if (string.CompareOrdinal(_s, _i, word, 0, word.Length) != 0) throw new FormatException("bad json at " + _i);
                _i += word.Length;
            }

            public object ReadValue()
            {
                SkipSpace();
                if (AtEnd) throw new FormatException("unexpected end of json");
                // Any other character goes to ReadNumber, which throws when no number characters
                // follow.
                switch (_s[_i])
                {
                    case '{': return ReadObject();
                    case '[': return ReadArray();
                    case '"': return ReadString();
                    case 't': Expect("true"); return true;
                    case 'f': Expect("false"); return false;
                    case 'n': Expect("null"); return null;
                    default: return ReadNumber();
                }
            }

            private Dictionary<string, object> ReadObject()
            {
                var dict = new Dictionary<string, object>();
                ++_i;
                SkipSpace();
                // An empty object is handled before the loop because the loop requires a key.
                // "{\"a\":1,}" throws at the missing key.
                if (!AtEnd && _s[_i] == '}') { ++_i; return dict; }
                while (true)
                {
                    SkipSpace();
                    if (AtEnd || _s[_i] != '"') throw new FormatException("bad json key at " + _i);
                    var key = ReadString();
                    SkipSpace();
                    if (Next() != ':') throw new FormatException("expected ':' at " + _i);
                    // A repeated key keeps its last value.
                    dict[key] = ReadValue();
                    SkipSpace();
                    var c = Next();
                    if (c == '}') return dict;
                    if (c != ',') throw new FormatException("expected ',' at " + _i);
                }
            }

            private List<object> ReadArray()
            {
                var list = new List<object>();
                ++_i;
                SkipSpace();
                // "[1,]" throws, because ReadValue then meets ']' and ReadNumber finds nothing.
                if (!AtEnd && _s[_i] == ']') { ++_i; return list; }
                while (true)
                {
                    list.Add(ReadValue());
                    SkipSpace();
                    var c = Next();
                    if (c == ']') return list;
                    if (c != ',') throw new FormatException("expected ',' at " + _i);
                }
            }

            private string ReadString()
            {
                var sb = new StringBuilder();
                ++_i;
                while (true)
                {
                    var c = Next();
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    c = Next();
                    switch (c)
                    {
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            // Exactly four hex digits are read; characters outside the basic plane
                            // arrive as two escaped halves. Unlisted escapes such as \/ and \"
                            // yield the character itself.
                            if (_i + 4 > _s.Length) throw new FormatException("bad \\u escape");
                            sb.Append((char)int.Parse(_s.Substring(_i, 4), NumberStyles.HexNumber));
                            _i += 4;
                            break;
                        default: sb.Append(c); break;
                    }
                }
            }

            private object ReadNumber()
            {
                // The scan takes a loose run of number characters and leaves validity to TryParse:
                // "42" gives long 42, "1e3" gives double 1000, and "1-2" throws.
                int start = _i;
                while (_i < _s.Length && "+-0123456789.eE".IndexOf(_s[_i]) >= 0) ++_i;
                var text = _s.Substring(start, _i - start);
                long l;
                // An integer beyond long's range falls through to double, so "9223372036854775808"
                // gives 9.223372036854776E+18.
                if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                    return l;
                double d;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return d;
                throw new FormatException("bad json value at " + start);
            }
        }

        private static void Write(StringBuilder sb, object obj)
        {
            if (obj == null) { sb.Append("null"); return; }
            // The order matters. A string is itself enumerable and would be written as an array,
            // and a dictionary must be caught before the list branch.
            if (obj is string s) { WriteString(sb, s); return; }
            if (obj is bool b) { sb.Append(b ? "true" : "false"); return; }
            if (obj is char ch) { WriteString(sb, ch.ToString()); return; }
            if (obj is IDictionary dict)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in dict)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(sb, e.Key.ToString());
                    sb.Append(':');
                    Write(sb, e.Value);
                }
                sb.Append('}');
                return;
            }
            if (obj is IEnumerable list)
            {
                sb.Append('[');
                bool first = true;
                foreach (var item in list)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
                return;
            }
            // "R" keeps the value round-trippable, and the invariant culture keeps '.' as the
            // decimal separator.
            if (obj is float f) { sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); return; }
            if (obj is double d) { sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); return; }
            if (obj.GetType().IsPrimitive || obj is decimal)
            {
                sb.Append(Convert.ToString(obj, CultureInfo.InvariantCulture));
                return;
            }
            // Other values, enums included, since they are not primitive, are written as their
            // ToString text in quotes.
            WriteString(sb, obj.ToString());
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
