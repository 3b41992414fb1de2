/*
 * Each instance is a throwaway child object that posts one form to the server and removes itself
 * when the reply arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NOGCloudData {
	public class Request : MonoBehaviour {
		/// <summary>
		/// This shared counter is used only for naming; for example, the third request is named
		/// Request00003.
		/// </summary>
		static int idx = 0;
		WWWForm form;
		OnRequestComplete onRequestComplete;

		static Request Create ()
		{
			GameObject gObj = new GameObject ();
			gObj.name = typeof(Request).Name + string.Format ("{0:D5}", ++idx);
			gObj.transform.parent = TechMgr.CloudData.gameObject.transform;

			Request ret = gObj.AddComponent<Request> ();
			ret.form = new WWWForm ();

			return ret;
		}

		public static Request Create (string key, string value)
		{
			Request ret = Create ();
			ret.form.AddField ("key", key);
			ret.form.AddField ("value", value);

			return ret;
		}

		public static Request Create (string jsonStr)
		{
			Request ret = Create ();
			ret.form.AddField ("json_str", jsonStr);

			return ret;
		}

		public void Post (string api, OnRequestComplete onRequestComplete) {
			this.onRequestComplete = onRequestComplete;
			// The coroutine is started by name, so this string must stay in step with
			// ServerCoroutine.
			StartCoroutine ("ServerCoroutine", api);
		}

		IEnumerator ServerCoroutine(string api) {

			// The form's headers are copied into a new dictionary, so adding the API key leaves
			// the WWWForm unchanged.
			Dictionary<string, string> headers = new Dictionary<string, string> (form.headers);
			headers.Add ("api_key", OGKey.OGServerApiKey);

			WWW www = new WWW (OGKey.OGServerApiPath + api, form.data, headers);

			yield return www;

			if (onRequestComplete != null) {
				onRequestComplete (www.error, www.text);
			}

			if (TechMgr.CloudData.LogEnabled) {
				Debug.LogFormat ("[OGCloudData] {0}: error:{1} text:{2}", gameObject.name, www.error, www.text);
			}
			www.Dispose ();

			// The callback and the log both run before the object is destroyed, so each Request
			// serves one call.
			Destroy (gameObject);
		}
	}
}
