// Stand-in for the rest of SimpleJSON (old API: JSONNode, JSONArray, JSONClass, JSONData); parsing is handed to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return new JSONLazyCreator(this); } set { } }

		public virtual JSONNode this[string aKey] { get { return new JSONLazyCreator(this, aKey); } set { } }

		public virtual string Value { get { return ""; } set { } }

		public virtual int Count { get { return 0; } }

		public virtual void Add(string aKey, JSONNode aItem) { }

		public void Add(JSONNode aItem) { Add("", aItem); }

		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		public int AsInt
		{
			get
			{
				int v;
				return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
			}
		}

		public override string ToString() { return "JSONNode"; }

		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONLazyCreator) return true;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }

		public override bool Equals(object obj) { return ReferenceEquals(this, obj); }

		public override int GetHashCode() { return base.GetHashCode(); }

		internal static string Escape(string aText)
		{
			StringBuilder result = new StringBuilder();
			foreach (char c in aText)
			{
				switch (c)
				{
					case '\\': result.Append("\\\\"); break;
					case '\"': result.Append("\\\""); break;
					case '\n': result.Append("\\n"); break;
					case '\r': result.Append("\\r"); break;
					case '\t': result.Append("\\t"); break;
					case '\b': result.Append("\\b"); break;
					case '\f': result.Append("\\f"); break;
					default:
						if (c < ' ') result.Append("\\u").Append(((int)c).ToString("x4"));
						else result.Append(c);
						break;
				}
			}
			return result.ToString();
		}

		// Parses JSON text; null for empty text or text that is not JSON. Values are kept as their text, as the old SimpleJSON did.
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON)) return null;
			try
			{
				JsonTextReader reader = new JsonTextReader(new StringReader(aJSON))
				{
					DateParseHandling = DateParseHandling.None,
					FloatParseHandling = FloatParseHandling.Decimal,
				};
				return Wrap(JToken.ReadFrom(reader));
			}
			catch (JsonException)
			{
				// Old SimpleJSON throws on some broken text, such as unbalanced quotes, instead of
				// returning null.
				return null;
			}
		}

		static JSONNode Wrap(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					JSONClass obj = new JSONClass();
					foreach (JProperty p in ((JObject)token).Properties()) obj.Add(p.Name, Wrap(p.Value));
					return obj;
				case JTokenType.Array:
					JSONArray array = new JSONArray();
					foreach (JToken item in (JArray)token) array.Add(Wrap(item));
					return array;
				case JTokenType.Null: return new JSONData("null");
				case JTokenType.Boolean: return new JSONData((bool)token ? "true" : "false");
				case JTokenType.Integer:
				case JTokenType.Float:
					return new JSONData(Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture));
				default: return new JSONData((string)token);
			}
		}
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= m_List.Count ? new JSONLazyCreator(this) : m_List[aIndex]; }
			set
			{
				if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value);
				else m_List[aIndex] = value;
			}
		}

		public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this); } set { m_List.Add(value); } }

		public override int Count { get { return m_List.Count; } }

		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }

		public override string ToString()
		{
			StringBuilder result = new StringBuilder("[ ");
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0) result.Append(", ");
				result.Append(m_List[i] == null ? "null" : m_List[i].ToString());
			}
			return result.Append(" ]").ToString();
		}
	}

	public class JSONClass : JSONNode
	{
		readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();
		readonly List<string> m_Keys = new List<string>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				return aKey != null && m_Dict.TryGetValue(aKey, out node) ? node : new JSONLazyCreator(this, aKey);
			}
			set { Add(aKey, value); }
		}

		public override JSONNode this[int aIndex]
		{
			// Out of range gives a lazy creator here, which still compares == null and reads as
			// empty; old SimpleJSON gives null itself.
			get { return aIndex < 0 || aIndex >= m_Keys.Count ? new JSONLazyCreator(this) : m_Dict[m_Keys[aIndex]]; }
			set { if (aIndex >= 0 && aIndex < m_Keys.Count) m_Dict[m_Keys[aIndex]] = value; }
		}

		public override int Count { get { return m_Keys.Count; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			if (string.IsNullOrEmpty(aKey)) aKey = Guid.NewGuid().ToString();
			if (!m_Dict.ContainsKey(aKey)) m_Keys.Add(aKey);
			m_Dict[aKey] = aItem;
		}

		public override string ToString()
		{
			StringBuilder result = new StringBuilder("{");
			for (int i = 0; i < m_Keys.Count; i++)
			{
				if (i > 0) result.Append(", ");
				JSONNode value = m_Dict[m_Keys[i]];
				result.Append('"').Append(Escape(m_Keys[i])).Append("\":").Append(value == null ? "null" : value.ToString());
			}
			return result.Append('}').ToString();
		}
	}

	public class JSONData : JSONNode
	{
		string m_Data;

		public JSONData(string aData) { m_Data = aData; }

		public override string Value { get { return m_Data; } set { m_Data = value; } }

		public override string ToString() { return "\"" + Escape(m_Data ?? "") + "\""; }
	}

	// What reading a missing key or index gives: == null, reads as empty, can be indexed further; writing to it creates the node.
	class JSONLazyCreator : JSONNode
	{
		JSONNode m_Node;
		readonly string m_Key;

		public JSONLazyCreator(JSONNode aNode) { m_Node = aNode; }

		public JSONLazyCreator(JSONNode aNode, string aKey) { m_Node = aNode; m_Key = aKey; }

		void Set(JSONNode aVal)
		{
			if (m_Node == null) return;
			if (m_Key == null) m_Node.Add(aVal);
			else m_Node.Add(m_Key, aVal);
			m_Node = null;
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this); }
			set
			{
				JSONArray tmp = new JSONArray();
				tmp.Add(value);
				Set(tmp);
			}
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set
			{
				JSONClass tmp = new JSONClass();
				tmp.Add(aKey, value);
				Set(tmp);
			}
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (string.IsNullOrEmpty(aKey))
			{
				JSONArray tmp = new JSONArray();
				tmp.Add(aItem);
				Set(tmp);
			}
			else
			{
				JSONClass tmp = new JSONClass();
				tmp.Add(aKey, aItem);
				Set(tmp);
			}
		}

		public override JSONArray AsArray
		{
			get
			{
				JSONArray tmp = new JSONArray();
				Set(tmp);
				return tmp;
			}
		}

		public override string ToString() { return ""; }
	}
}
