// A small replacement for the classic single-file SimpleJSON library, written from this project's
// callers. It has only the members the project calls (classic names: JSONClass, JSONData, Childs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    internal enum JSONDataKind { String, Number, Bool, Null }

    public abstract class JSONNode
    {
        // Set on an empty array or object handed out by a missing key; the first write attaches it.
        internal JSONLazyCreator pendingParent;

        public virtual JSONNode this[string key] { get { return new JSONLazyCreator(this, key); } set { } }
        public virtual JSONNode this[int index] { get { return new JSONLazyCreator(this, null); } set { } }
        public virtual int Count { get { return 0; } }
        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
        public virtual string Value { get { return ""; } set { } }
        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONClass AsObject { get { return this as JSONClass; } }

        public virtual void Add(string key, JSONNode item) { }
        public virtual void Add(JSONNode item) { Add(null, item); }
        public virtual JSONNode Remove(string key) { return null; }
        public virtual JSONNode Remove(int index) { return null; }

        public int AsInt
        {
            // Decimal text such as "7.9" gives 7 here, because ParseInteger falls back to its
            // double branch and truncates. Classic SimpleJSON's AsInt uses int.TryParse, which
            // gives 0 for that text. Text that is out of range also gives 0.
            get { return (int)ParseInteger(Value, int.MinValue, int.MaxValue); }
            set { SetScalar(value.ToString(CultureInfo.InvariantCulture), JSONDataKind.Number); }
        }

        public long AsLong
        {
            get { return ParseInteger(Value, long.MinValue, long.MaxValue); }
            set { SetScalar(value.ToString(CultureInfo.InvariantCulture), JSONDataKind.Number); }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
            set { SetScalar(value.ToString("R", CultureInfo.InvariantCulture), JSONDataKind.Number); }
        }

        public double AsDouble
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
            }
            set { SetScalar(value.ToString("R", CultureInfo.InvariantCulture), JSONDataKind.Number); }
        }

        // True for "true" (any case) or a nonzero number.
        public bool AsBool
        {
            get
            {
                bool b;
                // "0", an empty value and non-numeric text such as "no" all give false here.
                // Classic SimpleJSON treats any non-empty text that is not "true" or "false" as
                // true, so "0" is true there.
                return bool.TryParse(Value, out b) ? b : AsDouble != 0.0;
            }
            set { SetScalar(value ? "true" : "false", JSONDataKind.Bool); }
        }

        internal virtual void SetScalar(string text, JSONDataKind kind) { Value = text; }

        internal abstract void Write(StringBuilder sb);

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        public static JSONNode Parse(string text) { return JSONParser.Parse(text); }

        public static implicit operator JSONNode(string s) { return new JSONData(s); }
        public static implicit operator string(JSONNode node) { return IsNullLike(node) ? null : node.Value; }

        // A missing-key (lazy) node counts as null.
        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = IsNullLike(a);
            bool bNull = b == null || b is JSONLazyCreator;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal static bool IsNullLike(JSONNode node) { return ReferenceEquals(node, null) || node is JSONLazyCreator; }

        // What a container stores: null references and lazy nodes become JSON null.
        internal static JSONNode Stored(JSONNode node)
        {
            if (IsNullLike(node))
                return new JSONData("null", JSONDataKind.Null);
            node.pendingParent = null;
            return node;
        }

        internal void AttachIfPending()
        {
            JSONLazyCreator lazy = pendingParent;
            pendingParent = null;
            if (!ReferenceEquals(lazy, null))
                lazy.Set(this);
        }

        private static long ParseInteger(string text, long min, long max)
        {
            long l;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                return l >= min && l <= max ? l : 0;
            double d;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d >= min && d <= max)
                return (long)d;
            return 0;
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            if (s == null)
                throw new NullReferenceException("SimpleJSON: cannot write a null string value.");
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
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    // A JSON object; keys keep their insertion order.
    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                return key != null && values.TryGetValue(key, out node) ? node : new JSONLazyCreator(this, key);
            }
            set { Add(key, value); }
        }

        public override JSONNode this[int index]
        {
            get { return InRange(index) ? values[keys[index]] : new JSONLazyCreator(this, null); }
            set { Add(InRange(index) ? keys[index] : null, value); }
        }

        public override int Count { get { return keys.Count; } }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                foreach (string key in keys)
                    yield return values[key];
            }
        }

        // Adds, or replaces in place when the key is already there. A null key gets a unique one.
        public override void Add(string key, JSONNode item)
        {
            // Only a null key gets a generated Guid key here, and an empty string is kept as a
            // real key. Classic SimpleJSON also gives a Guid key to an empty-string key.
            if (key == null)
                key = Guid.NewGuid().ToString();
            if (!values.ContainsKey(key))
                keys.Add(key);
            values[key] = Stored(item);
            AttachIfPending();
        }

        public override JSONNode Remove(string key)
        {
            JSONNode node;
            if (key == null || !values.TryGetValue(key, out node))
                return null;
            values.Remove(key);
            keys.Remove(key);
            return node;
        }

        public override JSONNode Remove(int index) { return InRange(index) ? Remove(keys[index]) : null; }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (string key in keys)
                yield return new KeyValuePair<string, JSONNode>(key, values[key]);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        private bool InRange(int index) { return index >= 0 && index < keys.Count; }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                WriteString(sb, keys[i]);
                sb.Append(':');
                values[keys[i]].Write(sb);
            }
            sb.Append('}');
        }
    }

    // A JSON array; setting an index past the end appends.
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return InRange(index) ? items[index] : new JSONLazyCreator(this, null); }
            set
            {
                if (InRange(index))
                    items[index] = Stored(value);
                else
                    items.Add(Stored(value));
                AttachIfPending();
            }
        }

        public override JSONNode this[string key] { get { return new JSONLazyCreator(this, null); } set { Add(value); } }
        public override int Count { get { return items.Count; } }
        public override IEnumerable<JSONNode> Childs { get { return items.ToArray(); } }

        public override void Add(string key, JSONNode item)
        {
            items.Add(Stored(item));
            AttachIfPending();
        }

        public override JSONNode Remove(int index)
        {
            if (!InRange(index))
                return null;
            JSONNode node = items[index];
            items.RemoveAt(index);
            return node;
        }

        public IEnumerator<JSONNode> GetEnumerator() { return Childs.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        private bool InRange(int index) { return index >= 0 && index < items.Count; }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                items[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    // A scalar: its text, and whether it is written as a string or as a bare number/bool/null.
    public class JSONData : JSONNode
    {
        private string data;
        private JSONDataKind kind;

        public JSONData(string value) : this(value, JSONDataKind.String) { }
        public JSONData(int value) { AsInt = value; }
        public JSONData(long value) { AsLong = value; }
        public JSONData(float value) { AsFloat = value; }
        public JSONData(double value) { AsDouble = value; }
        public JSONData(bool value) { AsBool = value; }

        internal JSONData(string text, JSONDataKind kind) { SetScalar(text, kind); }

        public override string Value { get { return data; } set { SetScalar(value, JSONDataKind.String); } }

        internal override void SetScalar(string text, JSONDataKind newKind)
        {
            data = text;
            kind = newKind;
        }

        internal override void Write(StringBuilder sb)
        {
            // Numbers, bools and null are written bare, so AsInt = 5 writes 5. Classic
            // SimpleJSON's JSONData always writes its value as a quoted string, so the same value
            // would appear as "5" there.
            if (kind == JSONDataKind.String)
                WriteString(sb, data);
            else
                sb.Append(data);
        }
    }

    // Stands for a missing key or index. It equals null; writing to it creates the node in its parent.
    public class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key;
        private JSONNode created;

        // A null key means "append to the parent".
        public JSONLazyCreator(JSONNode parent, string key)
        {
            this.parent = parent;
            this.key = key;
        }

        internal void Set(JSONNode value)
        {
            if (key != null)
                parent[key] = value;
            else
                parent.Add(value);
        }

        public override JSONNode this[string name]
        {
            get { return ReferenceEquals(created, null) ? new JSONLazyCreator(this, name) : created[name]; }
            set { AsObject[name] = value; }
        }

        public override JSONNode this[int index]
        {
            get { return ReferenceEquals(created, null) ? new JSONLazyCreator(this, null) : created[index]; }
            set { AsArray[index] = value; }
        }

        public override string Value { get { return ""; } set { Set(new JSONData(value)); } }

        internal override void SetScalar(string text, JSONDataKind kind) { Set(new JSONData(text, kind)); }

        // An empty array (or object) that joins the parent only once something is written into it.
        public override JSONArray AsArray
        {
            get
            {
                // Reading AsArray or AsObject on a missing key leaves the parent unchanged until
                // something is written into the node. Repeated reads return the same node. Classic
                // SimpleJSON's lazy creator attaches a new empty array or object to the parent at
                // the first read.
                if (ReferenceEquals(created, null))
                    created = new JSONArray { pendingParent = this };
                return created as JSONArray;
            }
        }

        public override JSONClass AsObject
        {
            get
            {
                if (ReferenceEquals(created, null))
                    created = new JSONClass { pendingParent = this };
                return created as JSONClass;
            }
        }

        public override void Add(string name, JSONNode item)
        {
            if (name == null)
                AsArray.Add(item);
            else
                AsObject.Add(name, item);
        }

        public override int GetHashCode() { return 0; }

        internal override void Write(StringBuilder sb) { sb.Append("null"); }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) { return JSONParser.Parse(text); }
    }

    // Strict JSON reader; any error gives null instead of an exception.
    internal class JSONParser
    {
        private const int MaxDepth = 512;
        private readonly string text;
        private int pos;

        private JSONParser(string text) { this.text = text; }

        public static JSONNode Parse(string text)
        {
            // Null text gives null here, where classic SimpleJSON's parser throws on it. Text that
            // is not strict JSON also gives null, including single-quoted strings, unquoted keys,
            // trailing text and nesting deeper than MaxDepth. Classic SimpleJSON's lenient reader
            // accepts several of these forms.
            if (text == null)
                return null;
            var parser = new JSONParser(text);
            try
            {
                JSONNode result = parser.ReadValue(0);
                parser.SkipSpace();
                return parser.pos == text.Length ? result : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private void SkipSpace()
        {
            while (pos < text.Length && (text[pos] == ' ' || text[pos] == '\t' || text[pos] == '\n' || text[pos] == '\r'))
                pos++;
        }

        private char Peek()
        {
            SkipSpace();
            if (pos >= text.Length)
                throw new FormatException("Unexpected end of JSON text.");
            return text[pos];
        }

        private void Expect(char c)
        {
            if (Peek() != c)
                throw new FormatException("Expected '" + c + "' at " + pos + ".");
            pos++;
        }

        // Consumes c if it is next.
        private bool Skip(char c)
        {
            if (Peek() != c)
                return false;
            pos++;
            return true;
        }

        private bool SkipWord(string word)
        {
            if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0)
                return false;
            pos += word.Length;
            return true;
        }

        private JSONNode ReadValue(int depth)
        {
            if (depth > MaxDepth)
                throw new FormatException("JSON nested too deeply.");
            char c = Peek();
            if (c == '{')
                return ReadObject(depth);
            if (c == '[')
                return ReadArray(depth);
            if (c == '"')
                return new JSONData(ReadString());
            if (c == '-' || (c >= '0' && c <= '9'))
                return new JSONData(ReadNumber(), JSONDataKind.Number);
            foreach (string word in new[] { "true", "false", "null" })
            {
                if (SkipWord(word))
                    return new JSONData(word, word == "null" ? JSONDataKind.Null : JSONDataKind.Bool);
            }
            throw new FormatException("Unexpected character at " + pos + ".");
        }

        private JSONClass ReadObject(int depth)
        {
            var obj = new JSONClass();
            Expect('{');
            if (Skip('}'))
                return obj;
            do
            {
                if (Peek() != '"')
                    throw new FormatException("Expected a key at " + pos + ".");
                string key = ReadString();
                Expect(':');
                obj.Add(key, ReadValue(depth + 1));
            } while (Skip(','));
            Expect('}');
            return obj;
        }

        private JSONArray ReadArray(int depth)
        {
            var array = new JSONArray();
            Expect('[');
            if (Skip(']'))
                return array;
            do
            {
                array.Add(ReadValue(depth + 1));
            } while (Skip(','));
            Expect(']');
            return array;
        }

        private string ReadString()
        {
            var sb = new StringBuilder();
            pos++;
            while (true)
            {
                if (pos >= text.Length)
                    throw new FormatException("Unterminated string.");
                char c = text[pos++];
                if (c == '"')
                    return sb.ToString();
                if (c < ' ')
                    throw new FormatException("Control character in string.");
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                char e = pos < text.Length ? text[pos++] : '\0';
                switch (e)
                {
                    case '"': case '\\': case '/': sb.Append(e); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > text.Length || !int.TryParse(text.Substring(pos, 4), NumberStyles.AllowHexSpecifier,
                                CultureInfo.InvariantCulture, out code))
                            throw new FormatException("Bad \\u escape.");
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default:
                        throw new FormatException("Bad escape at " + pos + ".");
                }
            }
        }

        private string ReadNumber()
        {
            int start = pos;
            if (text[pos] == '-')
                pos++;
            bool ok = ReadDigits();
            if (ok && pos < text.Length && text[pos] == '.')
            {
                pos++;
                ok = ReadDigits();
            }
            if (ok && pos < text.Length && (text[pos] == 'e' || text[pos] == 'E'))
            {
                pos++;
                if (pos < text.Length && (text[pos] == '+' || text[pos] == '-'))
                    pos++;
                ok = ReadDigits();
            }
            if (!ok)
                throw new FormatException("Bad number at " + start + ".");
            return text.Substring(start, pos - start);
        }

        // Reads one or more digits.
        private bool ReadDigits()
        {
            int start = pos;
            while (pos < text.Length && text[pos] >= '0' && text[pos] <= '9')
                pos++;
            return pos > start;
        }
    }
}
