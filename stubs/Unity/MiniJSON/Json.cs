// Stand-in for MiniJSON (Json.Deserialize): a working replacement that hands the parsing to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		// Parses JSON into Dictionary<string, object>, List<object>, string, long, double, bool or null; null when it is not JSON.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
				JToken token = JToken.ReadFrom(reader);
				if (reader.Read()) return null; // more than one value
				return Convert(token);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Convert(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> obj = new Dictionary<string, object>();
					foreach (JProperty p in ((JObject)token).Properties()) obj[p.Name] = Convert(p.Value);
					return obj;
				case JTokenType.Array:
					List<object> list = new List<object>();
					foreach (JToken item in (JArray)token) list.Add(Convert(item));
					return list;
				case JTokenType.Integer:
					object value = ((JValue)token).Value;
					return value is long ? value : (object)(double)token;
				case JTokenType.Float: return (double)token;
				case JTokenType.Boolean: return (bool)token;
				case JTokenType.Null: return null;
				default: return (string)token;
			}
		}
	}
}
