/*
 * Stand-in for the SimpleJSON plug-in: a JSON tree whose nodes read and write their values as
 * text (AsInt, AsFloat, AsBool convert), objects (JSONClass), arrays (JSONArray) and values
 * (JSONData). Reading a missing key gives a node that equals null and adds itself to its parent
 * when it is written. ToString gives JSON text, JSONNode.Parse reads it back.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[string key] { get { return null; } set { } }
        public virtual JSONNode this[int index] { get { return null; } set { } }
        public virtual string Value { get { return string.Empty; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual IEnumerable<JSONNode> Children { get { yield break; } }

        public virtual void Add(string key, JSONNode item) { }
        public void Add(JSONNode item) { Add(null, item); }

        public int AsInt
        {
            get { int v; int.TryParse(Value, NumberStyles.Any, CultureInfo.InvariantCulture, out v); return v; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public float AsFloat
        {
            get { float v; float.TryParse(Value, NumberStyles.Any, CultureInfo.InvariantCulture, out v); return v; }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        public bool AsBool
        {
            // A value that is neither true nor false counts as true only when it parses as a
            // nonzero number, so "0" and "yes" both give false. The plug-in instead gives true for
            // any text that is not empty.
            get { bool v; return bool.TryParse(Value, out v) ? v : AsInt != 0; }
            set { Value = value ? "true" : "false"; }
        }

        public static implicit operator JSONNode(string s) { return new JSONData(s); }
        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null && (a is JSONLazyCreator || ReferenceEquals(a, null)))
                return true;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal virtual void Write(StringBuilder sb) { }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal static void Quote(StringBuilder sb, string s)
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
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>Reads JSON text; gives null for blank or broken text.</summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            int i = 0;
            try
            {
                JSONNode node = new Reader(text).Read(ref i);
                return node;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private class Reader
        {
            private readonly string _s;

            public Reader(string s) { _s = s; }

            private void Skip(ref int i)
            {
                while (i < _s.Length && char.IsWhiteSpace(_s[i]))
                    i++;
            }

            public JSONNode Read(ref int i)
            {
                Skip(ref i);
                char c = _s[i];
                if (c == '{')
                {
                    JSONClass obj = new JSONClass();
                    i++;
                    Skip(ref i);
                    if (_s[i] == '}') { i++; return obj; }
                    while (true)
                    {
                        Skip(ref i);
                        string key = ReadString(ref i);
                        Skip(ref i);
                        i++; // ':'
                        obj.Add(key, Read(ref i));
                        Skip(ref i);
                        if (_s[i++] == '}')
                            return obj;
                    }
                }
                if (c == '[')
                {
                    JSONArray array = new JSONArray();
                    i++;
                    Skip(ref i);
                    if (_s[i] == ']') { i++; return array; }
                    while (true)
                    {
                        array.Add(Read(ref i));
                        Skip(ref i);
                        if (_s[i++] == ']')
                            return array;
                    }
                }
                if (c == '"')
                    return new JSONData(ReadString(ref i));
                int start = i;
                while (i < _s.Length && ",}] \t\r\n".IndexOf(_s[i]) < 0)
                    i++;
                string literal = _s.Substring(start, i - start);
                return literal == "null" ? new JSONData(null) : new JSONData(literal);
            }

            private string ReadString(ref int i)
            {
                StringBuilder sb = new StringBuilder();
                i++;
                while (_s[i] != '"')
                {
                    char c = _s[i++];
                    if (c == '\\')
                    {
                        char e = _s[i++];
                        switch (e)
                        {
                            case 'n': sb.Append('\n'); break;
                            case 'r': sb.Append('\r'); break;
                            case 't': sb.Append('\t'); break;
                            case 'b': sb.Append('\b'); break;
                            case 'f': sb.Append('\f'); break;
                            case 'u': sb.Append((char)int.Parse(_s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
                            default: sb.Append(e); break;
                        }
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
                i++;
                return sb.ToString();
            }
        }
    }

    public class JSON
    {
        public static JSONNode Parse(string text) { return JSONNode.Parse(text); }
    }

    public class JSONData : JSONNode
    {
        private string _value;

        public JSONData(string value) { _value = value; }

        public override string Value { get { return _value; } set { _value = value; } }

        internal override void Write(StringBuilder sb)
        {
            if (_value == null)
                sb.Append("null");
            else
                Quote(sb, _value);
        }
    }

    public class JSONClass : JSONNode
    {
        private readonly Dictionary<string, JSONNode> _items = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get { JSONNode n; return _items.TryGetValue(key, out n) ? n : new JSONLazyCreator(this, key); }
            set { _items[key] = value; }
        }

        public override int Count { get { return _items.Count; } }
        public override IEnumerable<JSONNode> Children { get { return _items.Values.ToList(); } }

        /// <summary>
        /// A keyless or empty-key Add stores under the empty key, so each such Add replaces the
        /// previous one. The plug-in gives each keyless item a fresh key of its own.
        /// </summary>
        public override void Add(string key, JSONNode item) { _items[key ?? string.Empty] = item; }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> pair in _items)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                Quote(sb, pair.Key);
                sb.Append(':');
                if (ReferenceEquals(pair.Value, null))
                    sb.Append("null");
                else
                    pair.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            // An index out of range gives null here. The plug-in gives a node that equals null and
            // appends itself to the array when written.
            get { return index >= 0 && index < _items.Count ? _items[index] : null; }
            // An index out of range throws here. The plug-in appends the value instead.
            set { _items[index] = value; }
        }

        public override int Count { get { return _items.Count; } }
        public override IEnumerable<JSONNode> Children { get { return _items.ToList(); } }

        public override void Add(string key, JSONNode item) { _items.Add(item); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                _items[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    /// <summary>A missing key: equal to null until written, then added to its parent.</summary>
    internal class JSONLazyCreator : JSONNode
    {
        private readonly JSONClass _parent;
        private readonly string _key;

        public JSONLazyCreator(JSONClass parent, string key)
        {
            _parent = parent;
            _key = key;
        }

        public override string Value
        {
            get { return null; }
            set { _parent.Add(_key, new JSONData(value)); }
        }
    }
}
