/*
 * Callback signatures for cloud-data requests; each passes an error string, and the get calls also
 * pass the value or a key-to-value map.
 */
using System.Collections.Generic;

namespace NOGCloudData {
	public delegate void OnRequestComplete(string error, string value);
	public delegate void PutUserDataDelegate(string error);
	public delegate void GetUserDataDelegate(string error, string data);
	public delegate void PutMultipleUserDataDelegate(string error);
	public delegate void GetMultipleUserDataDelegate(string error, Dictionary<string, string> data);
}
