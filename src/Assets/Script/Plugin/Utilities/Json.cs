/*
 * Converts between JSON text and plain .NET values with a recursive reader and a recursive writer.
 * Deserialize walks the string with one index that ReadValue and ReadString move past each token,
 * and turns any parse failure into a null result. Serialize fills one StringBuilder through Write,
 * which picks an output form from the runtime type, and WriteString, which quotes and escapes
 * text. Reading and writing share no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Assets.Script.Plugin.Utilities
{
    /// <summary>
    /// Small JSON reader and writer. Deserialize gives Dictionary&lt;string,object&gt;, List&lt;object&gt;, long, double,
    /// string, bool or null. Serialize writes maps, lists, numbers (also enums and boxed value wrappers), bools and text.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            int i = 0;
            // A text that ends too early, such as "[1,", surfaces as IndexOutOfRangeException, and
            // a bad token as FormatException; both become a null result instead of reaching the
            // caller.
            try
            {
                object value = ReadValue(json, ref i);
                SkipSpace(json, ref i);
                // Anything other than white space after the value, as in "1 2", makes the whole
                // input invalid and gives null.
                return i == json.Length ? value : null;
            }
            catch (FormatException) { return null; }
            catch (IndexOutOfRangeException) { return null; }
        }

        static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        static object ReadValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            // Every branch reads s[i] without a bound check and relies on Deserialize catching the
            // out-of-range read at the end of the text.
            char c = s[i];
            if (c == '{')
            {
                var map = new Dictionary<string, object>();
                i++;
                SkipSpace(s, ref i);
                // An empty object "{}" returns here; otherwise each entry must start with a quoted
                // key, or ReadString throws.
                if (s[i] == '}') { i++; return map; }
                while (true)
                {
                    SkipSpace(s, ref i);
                    string key = ReadString(s, ref i);
                    SkipSpace(s, ref i);
                    if (s[i++] != ':') throw new FormatException();
                    // A repeated key overwrites the earlier value, so {"a":1,"a":2} gives a = 2.
                    map[key] = ReadValue(s, ref i);
                    SkipSpace(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    if (s[i++] == '}') return map;
                    throw new FormatException();
                }
            }
            if (c == '[')
            {
                var list = new List<object>();
                i++;
                SkipSpace(s, ref i);
                if (s[i] == ']') { i++; return list; }
                while (true)
                {
                    list.Add(ReadValue(s, ref i));
                    SkipSpace(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    if (s[i++] == ']') return list;
                    throw new FormatException();
                }
            }
            if (c == '"') return ReadString(s, ref i);
            // CompareOrdinal checks only the next four or five characters, so "trueish" reads true
            // and leaves "ish", which the caller then rejects.
            if (string.CompareOrdinal(s, i, "true", 0, 4) == 0) { i += 4; return true; }
            if (string.CompareOrdinal(s, i, "false", 0, 5) == 0) { i += 5; return false; }
            if (string.CompareOrdinal(s, i, "null", 0, 4) == 0) { i += 4; return null; }
            // A number is the longest run of sign, digit, dot and exponent characters; an empty
            // run, as for an unknown word, makes double.Parse throw FormatException.
            int start = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
            string number = s.Substring(start, i - start);
            long l;
            // An integer that fits a long stays a long ("42" gives 42L); a dot or exponent, or an
            // integer too big for long such as twenty nines, falls through to double.
            if (number.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
            return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        static string ReadString(string s, ref int i)
        {
            // ReadString starts on the opening quote and leaves i just past the closing one.
            if (s[i++] != '"') throw new FormatException();
            var sb = new StringBuilder();
            while (true)
            {
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                c = s[i++];
                switch (c)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u': sb.Append((char)Convert.ToInt32(s.Substring(i, 4), 16)); i += 4; break;
                    // Any other escaped character, such as \" or \\ or \/, is kept as itself.
                    default: sb.Append(c); break;
                }
            }
        }

        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object value)
        {
            if (value == null) { sb.Append("null"); return; }
            // Strings are checked before the IEnumerable branch, since a string is itself
            // enumerable and would otherwise be written as a list of characters.
            if (value is string || value is char) { WriteString(sb, value.ToString()); return; }
            if (value is bool) { sb.Append((bool)value ? "true" : "false"); return; }
            var map = value as IDictionary;
            // IDictionary comes before IEnumerable because dictionaries are enumerable too; each
            // key is written as quoted text through ToString, so the key 5 becomes "5".
            if (map != null)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in map)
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
            var list = value as IEnumerable;
            if (list != null)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in list)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
                return;
            }
            var convertible = value as IConvertible;
            if (convertible != null)
            {
                // An enum reports the type code of its underlying type, so an Int32-based enum
                // value reaches the default branch and is written as its number.
                switch (convertible.GetTypeCode())
                {
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        // Float and decimal are widened to double, and the round-trip "R" format
                        // writes enough digits to reproduce that double.
                        sb.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
                        return;
                    // UInt64 has its own case because values above long.MaxValue would overflow
                    // Convert.ToInt64 in the default branch.
                    case TypeCode.UInt64:
                        sb.Append(Convert.ToUInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                        return;
                    case TypeCode.Boolean:
                        sb.Append(Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? "true" : "false");
                        return;
                    case TypeCode.String:
                    case TypeCode.Char:
                    case TypeCode.DateTime:
                    // DateTime and other IConvertible objects are written as quoted invariant
                    // text.
                    case TypeCode.Object:
                        WriteString(sb, convertible.ToString(CultureInfo.InvariantCulture));
                        return;
                    default:
                        sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                        return;
                }
            }
            // A value wrapper (e.g. an obscured number) is written as the primitive it converts to.
            var toPrimitive = value.GetType().GetMethods().FirstOrDefault(m => m.Name == "op_Implicit" && m.IsStatic
                && (m.ReturnType.IsPrimitive || m.ReturnType == typeof(string)) && m.GetParameters()[0].ParameterType == value.GetType());
            // The wrapper is converted through its own implicit operator and the result is written
            // again, so a wrapper of an int comes out as a bare number.
            if (toPrimitive != null) { Write(sb, toPrimitive.Invoke(null, new[] { value })); return; }
            // A value with no such operator falls back to its ToString, written as quoted text.
            WriteString(sb, value.ToString());
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
