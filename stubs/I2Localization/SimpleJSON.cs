// Stand-in for the I2 Localization library's SimpleJSON: JSON text parsed into nodes (values kept as text), nodes read,
// built and written back as JSON text. A missing key reads as a node equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace I2.Loc.SimpleJSON
{
	public static class JSON
	{
		/// Null for text holding no object or array; malformed JSON throws.
		public static JSONNode Parse(string aJSON)
		{
			int i = 0;
			SkipSpaces(aJSON, ref i);
			// Null text returns null in this stub, whereas SimpleJSON's parser reads the text's
			// length and throws.
			if (aJSON == null || i >= aJSON.Length || (aJSON[i] != '{' && aJSON[i] != '['))
				return null;
			return ParseValue(aJSON, ref i);
		}

		private static JSONNode ParseValue(string s, ref int i)
		{
			SkipSpaces(s, ref i);
			if (i >= s.Length) throw new FormatException("JSON Parse: unexpected end");
			char c = s[i];
			if (c == '"') return new JSONData(ParseString(s, ref i));
			if (c == '{' || c == '[')
			{
				JSONNode lNode = c == '{' ? new JSONClass() : new JSONArray();
				char lClose = c == '{' ? '}' : ']';
				i++;
				SkipSpaces(s, ref i);
				if (i < s.Length && s[i] == lClose) { i++; return lNode; }
				while (true)
				{
					string lKey = null;
					if (c == '{')
					{
						SkipSpaces(s, ref i);
						lKey = ParseString(s, ref i);
						SkipSpaces(s, ref i);
						Expect(s, ref i, ':');
					}
					lNode.Add(lKey, ParseValue(s, ref i));
					SkipSpaces(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					Expect(s, ref i, lClose);
					return lNode;
				}
			}
			int lStart = i;
			while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
			return new JSONData(s.Substring(lStart, i - lStart));
		}

		private static string ParseString(string s, ref int i)
		{
			Expect(s, ref i, '"');
			StringBuilder lText = new StringBuilder();
			while (true)
			{
				if (i >= s.Length) throw new FormatException("JSON Parse: unterminated string");
				char c = s[i++];
				if (c == '"') return lText.ToString();
				if (c != '\\') { lText.Append(c); continue; }
				char e = s[i++];
				switch (e)
				{
					case 'n': lText.Append('\n'); break;
					case 'r': lText.Append('\r'); break;
					case 't': lText.Append('\t'); break;
					case 'b': lText.Append('\b'); break;
					case 'f': lText.Append('\f'); break;
					case 'u': lText.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
					default: lText.Append(e); break;
				}
			}
		}

		private static void Expect(string s, ref int i, char c)
		{
			if (i >= s.Length || s[i] != c) throw new FormatException("JSON Parse: '" + c + "' expected at " + i);
			i++;
		}

		private static void SkipSpaces(string s, ref int i)
		{
			while (s != null && i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		internal static string Escape(string aText)
		{
			StringBuilder lText = new StringBuilder();
			foreach (char c in aText)
			{
				switch (c)
				{
					case '\\': lText.Append("\\\\"); break;
					case '"': lText.Append("\\\""); break;
					case '\n': lText.Append("\\n"); break;
					case '\r': lText.Append("\\r"); break;
					case '\t': lText.Append("\\t"); break;
					case '\b': lText.Append("\\b"); break;
					case '\f': lText.Append("\\f"); break;
					default: lText.Append(c); break;
				}
			}
			return lText.ToString();
		}
	}

	public class JSONNode : IEnumerable
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual string Value { get { return string.Empty; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<string> Keys { get { return Enumerable.Empty<string>(); } }

		public virtual void Add(string aKey, JSONNode aItem) { }
		public void Add(JSONNode aItem) { Add(null, aItem); }
		public virtual IEnumerator GetEnumerator() { yield break; }

		public int AsInt { get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; } }
		public double AsDouble { get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; } }
		public bool AsBool { get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); } }
		public JSONArray AsArray { get { return this as JSONArray; } }
		public JSONClass AsObject { get { return this as JSONClass; } }

		public static implicit operator JSONNode(string aValue) { return new JSONData(aValue); }
		public static implicit operator string(JSONNode aNode) { return aNode == null ? null : aNode.Value; }
		public static bool operator ==(JSONNode a, object b) { return (b == null && a is JSONLazyCreator) || ReferenceEquals(a, b); }
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class JSONData : JSONNode
	{
		private string m_Data;

		public JSONData(string aData) { m_Data = aData; }

		public override string Value { get { return m_Data; } set { m_Data = value; } }
		public override string ToString() { return "\"" + JSON.Escape(m_Data) + "\""; }
	}

	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONLazyCreator(); }
			set { if (aIndex >= 0 && aIndex < m_List.Count) m_List[aIndex] = value; else m_List.Add(value); }
		}
		public override int Count { get { return m_List.Count; } }

		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }
		public override IEnumerator GetEnumerator() { return m_List.GetEnumerator(); }
		public override string ToString() { return "[" + string.Join(", ", m_List.Select(n => n.ToString()).ToArray()) + "]"; }
	}

	public class JSONClass : JSONNode
	{
		private readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get { JSONNode lNode; return m_Dict.TryGetValue(aKey, out lNode) ? lNode : new JSONLazyCreator(); }
			set { m_Dict[aKey] = value; }
		}
		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < m_Dict.Count ? m_Dict.ElementAt(aIndex).Value : new JSONLazyCreator(); }
			set { if (aIndex >= 0 && aIndex < m_Dict.Count) m_Dict[m_Dict.ElementAt(aIndex).Key] = value; }
		}
		public override int Count { get { return m_Dict.Count; } }
		public override IEnumerable<string> Keys { get { return m_Dict.Keys; } }

		public override void Add(string aKey, JSONNode aItem) { m_Dict[aKey ?? Guid.NewGuid().ToString()] = aItem; }
		public override IEnumerator GetEnumerator() { return m_Dict.GetEnumerator(); }
		public override string ToString() { return "{" + string.Join(", ", m_Dict.Select(p => "\"" + JSON.Escape(p.Key) + "\":" + p.Value.ToString()).ToArray()) + "}"; }
	}

	/// What a missing key or index reads as: equal to null, empty, and its own keys read the same way.
	internal class JSONLazyCreator : JSONNode
	{
		/// <summary>
		/// Assigning through a missing key or index is dropped here. In SimpleJSON, the lazy
		/// creator instead builds the node and adds it to its parent, so chained writes such as
		/// node["a"]["b"] = "x" create the missing levels there but change nothing here.
		/// </summary>
		public override JSONNode this[string aKey] { get { return new JSONLazyCreator(); } set { } }
		public override JSONNode this[int aIndex] { get { return new JSONLazyCreator(); } set { } }
		public override string ToString() { return string.Empty; }
	}
}
