/*
 * Extension helpers that turn string lists and string dictionaries into JSON array text with
 * SimpleJSON, map an error message to one of two fixed codes, and flag over-long strings.
 */
using SimpleJSON;
using System.Collections.Generic;

namespace NOGCloudData {
	internal static class Util {
		/// <summary>
		/// A null or empty list yields "[]"; otherwise each string becomes one array element.
		/// </summary>
		public static string ToJson(this List<string> keys){
			string ret = "[]";
			if(keys != null && keys.Count > 0){
				JSONArray array = new JSONArray();
				foreach(string item in keys){
					array.Add(new JSONData(item));
				}
				return array.ToString();
			}
			return ret;
		}

		/// <summary>
		/// Each entry becomes an object with "key" and "value" fields, so {a:1} yields
		/// [{"key":"a","value":"1"}]; null or empty gives "[]".
		/// </summary>
		public static string ToJson(this Dictionary<string, string> data){
			string ret = "[]";
			if(data != null && data.Keys.Count > 0){
				JSONArray array = new JSONArray();
				foreach(KeyValuePair<string, string> item in data){
					JSONNode node = new JSONClass();
					node.Add ("key", new JSONData (item.Key));
					node.Add ("value", new JSONData (item.Value));
					
					array.Add (node);
				}
				ret = array.ToString ();
			}
			return ret;
		}
		
		/// <summary>
		/// The receiver's text is ignored; only value decides, and null or empty value gives
		/// "HttpFail".
		/// </summary>
		public static string ToCapitalError(this string str, string value) {
				if(!string.IsNullOrEmpty(value) && value.Contains("Data could not be found.")){
						str = "DataNotFound";
				}else{
						str = "HttpFail";
				}
				return str;
			}

		/// <summary>
		/// 此 value 是否過長
		/// 目前監測字元為 string 的長度
		/// </summary>
		/// <returns><c>true</c>, if value too large was ised, <c>false</c> otherwise.</returns>
		/// <param name="value">Value.</param>
			public static bool IsValueTooLarge(this string value) {
			// Counts UTF-16 chars, not bytes; exactly 1,000,000 passes.
			if(value.Length > 1000000){
				return true;
			}
			return false;
		}
	}
}
