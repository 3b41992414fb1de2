/*
 * Stores and fetches per-user string values on a remote server, either one key at a time or up to
 * 100 keys per call. Each public method checks the OGKey switches, validates its input, and
 * prefixes every key with OGKey.Sku and a colon. It then hands the form to a one-shot Request.
 * That request's completion is turned into an error string for the caller, which is empty on
 * success. The backdoor section wires debug buttons to these same methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace NOGCloudData {
	/// <summary>
	/// Callbacks may be null, and every path checks before calling. Every early exit still reports
	/// a code such as TechNotEnable, DataTooLarge or TooMuchData.
	/// </summary>
	public class OGCloudData : BasePlugin, IOGCloudData {
		const string PutUserDataApi = "/clound-data/put-user-data";
		const string GetUserDataApi = "/clound-data/get-user-data";
		const string PutMultipleUserDataApi = "/clound-data/put-multiple-user-data";
		const string GetMultipleUserDataApi = "/clound-data/get-multiple-user-data";

		public OGCloudData() {
		}
			
		public override void Init() {
		}
			
		public void PutUserData(string key, string data, PutUserDataDelegate onPutUserDataComplete) {
			if (!(OGKey.EnableAllTech && OGKey.EnableOGCloudData)) {
				if (onPutUserDataComplete != null) {
					onPutUserDataComplete("TechNotEnable");
				}
				return;
			}

			// The size check runs locally, so an oversize value never produces a request.
			if(data.IsValueTooLarge()){
				if (onPutUserDataComplete != null) {
					onPutUserDataComplete("DataTooLarge");
				}
				return;
			}
				
			// Keys are namespaced by SKU, so key score under SKU g1 is sent as g1:score.
			// GetMultipleUserData strips this prefix off again.
			Request.Create(string.Format("{0}:{1}", OGKey.Sku, key), data).Post (PutUserDataApi, delegate (string error, string value) {
				if (onPutUserDataComplete == null)
					return;

				if (string.IsNullOrEmpty (error)) {
					onPutUserDataComplete (string.Empty);
				} else {
					// Server failures go through ToCapitalError, which also receives the response
					// text, so the caller gets one string rather than the raw error.
					onPutUserDataComplete(error.ToCapitalError(value));
				}
			});
		}
		
		public void GetUserData(string key, GetUserDataDelegate onGetUserDataComplete)
		{
			if (!(OGKey.EnableAllTech && OGKey.EnableOGCloudData)) {
				if (onGetUserDataComplete != null) {
					onGetUserDataComplete("TechNotEnable", string.Empty);
				}
				return;
			}

			// The get call reuses the key/value form with an empty value. Only the API path
			// differs from a put.
			Request.Create(string.Format("{0}:{1}", OGKey.Sku, key), string.Empty).Post (GetUserDataApi, delegate(string error, string value) {
				if (onGetUserDataComplete == null)
					return;

				// On failure the data argument is an empty string, whereas GetMultipleUserData
				// passes null.
				if (string.IsNullOrEmpty (error))
					onGetUserDataComplete(string.Empty, value);
				else
					onGetUserDataComplete(error.ToCapitalError(value), string.Empty);
			});
		}

		public void PutMultipleUserData (Dictionary<string,string> data, PutMultipleUserDataDelegate onPutMultipleUserDataComplete) {
			if (!(OGKey.EnableAllTech && OGKey.EnableOGCloudData)) {
				if (onPutMultipleUserDataComplete != null){
					onPutMultipleUserDataComplete("TechNotEnable");
				}
				return;
			}

			Dictionary<string,string> postData = new Dictionary<string, string>();

			// Each value is size-checked while the prefixed copy is built. The first oversize
			// value aborts the whole batch, and nothing is posted.
			foreach(KeyValuePair<string, string> kp in data){
				if(kp.Value.IsValueTooLarge()){
					if (onPutMultipleUserDataComplete != null) {
						onPutMultipleUserDataComplete("DataTooLarge");
					}
					return;
				}
				postData.Add(string.Format("{0}:{1}", OGKey.Sku, kp.Key), kp.Value);
			}

			// This count check runs after the loop, so a batch of 101 entries that also holds an
			// oversize value reports DataTooLarge rather than TooMuchData.
			if(data.Count > 100){
				if (onPutMultipleUserDataComplete != null) {
					onPutMultipleUserDataComplete("TooMuchData");
				}
				return;
			}

			Request.Create(postData.ToJson()).Post (PutMultipleUserDataApi, delegate(string error, string value) {
				if (onPutMultipleUserDataComplete == null)
						return;
			
				if(string.IsNullOrEmpty(error)){
						onPutMultipleUserDataComplete(string.Empty);
				}else{
						onPutMultipleUserDataComplete(error.ToCapitalError(value));
				}
			});
		}
		
		public void GetMultipleUserData (List<string> keys, GetMultipleUserDataDelegate onGetMultipleUserDataComplete) {
			if (!(OGKey.EnableAllTech && OGKey.EnableOGCloudData)) {
				if(m_logEnabled)
					Debug.Log("OGCloudData.GetMultipleUserData() OGKey.EnableAllTech or OGKey.EnableOGCloudData false");
				if (onGetMultipleUserDataComplete != null) {
					onGetMultipleUserDataComplete("TechNotEnable", null);
				}
				return;
			}
			
			// This is the same 100-key limit as the batch put. An empty list passes and is still
			// posted.
			if(keys.Count > 100){
				if (onGetMultipleUserDataComplete != null) {
					onGetMultipleUserDataComplete("TooMuchData", null);
				}
				return;
			}

			List<string> tmpKeys = new List<string>();

			for(int i=0; i<keys.Count; i++){
				tmpKeys.Add(string.Format("{0}:{1}", OGKey.Sku, keys[i]));
			}
			
			Request.Create(tmpKeys.ToJson()).Post (GetMultipleUserDataApi, delegate(string error, string value) {
				if (onGetMultipleUserDataComplete == null)
						return;
			
				if(string.IsNullOrEmpty(error)){
						
						Dictionary<string,string> ret =  new Dictionary<string, string>();
						
						// The response is read as result_set, an array of objects with key and
						// value fields. A missing or empty array yields an empty dictionary, not
						// null.
						JSONNode node = JSON.Parse(value);
						if(node != null){
							JSONArray resultSet = node["result_set"].AsArray;
							if(resultSet != null && resultSet.Count > 0){

								for(int i=0; i<resultSet.Count; i++){
									JSONNode data = resultSet[i];
									// Entries with an empty key are dropped. Replace removes every
									// occurrence of the SKU prefix, so with SKU g1 the stored key
									// g1:score comes back as score. A repeated key in the response
									// makes Add throw inside the callback.
									if(data["key"].Value.Length > 0)
										ret.Add(data["key"].Value.Replace(OGKey.Sku + ":", string.Empty), data["value"].Value);
								}
							}
						}

						// Only keys present in the response are added, so requested keys the
						// server leaves out are absent from the dictionary.
						onGetMultipleUserDataComplete(string.Empty, ret);
				}else{
						onGetMultipleUserDataComplete(error.ToCapitalError(value), null);
				}
			});
		}

		#region Backdoor
		/// <summary>
		/// Nothing is registered when the feature switches are off, so the debug buttons appear
		/// only when the methods can reach the server.
		/// </summary>
		public override void _RegisterBackdoor () {
			if (!(OGKey.EnableAllTech && OGKey.EnableOGCloudData)) {
				return;
			}

			// These locals are captured by the button closures below. A key typed for a put
			// therefore becomes the default text when Get is pressed later.
			string tmpKey = "key";
			string tmpValue = "value";
			TechMgr.Backdoor.AddTitle ("[ OGCloudData ]");

			TechMgr.Backdoor.AddButton ("Enable/Disable Logs",
				delegate () {
					m_logEnabled = !m_logEnabled;
					TechMgr.Backdoor.SetStatus ("OGCloudData Log Enabled = " + m_logEnabled);
				});

			TechMgr.Backdoor.AddButton ("Put Data to Server", delegate () {
				TechMgr.NativeHelper.OpenKeyboard (tmpKey, delegate (string text) {
					tmpKey = text;

					// The value keyboard opens half a second after the key keyboard returns. The
					// put runs only after both entries are made.
					LeanTween.delayedCall (0.5f, delegate () {
						TechMgr.NativeHelper.OpenKeyboard (tmpValue, delegate (string text2) {
							tmpValue = text2;

							PutUserData (tmpKey, tmpValue, delegate (string error) {
								if (string.IsNullOrEmpty (error))
									Debug.Log ("[OGCloudData] Put Data to Server Complete");
								else
									Debug.Log ("[OGCloudData] Put Data to Server error : " + error);
							});
						}, TouchScreenKeyboardType.Default, true, false, false, false, string.Empty);
					});
				}, TouchScreenKeyboardType.Default, true, false, false, false, string.Empty);
			});
			
			TechMgr.Backdoor.AddButton ("Get Data from Server", delegate () {
				TechMgr.NativeHelper.OpenKeyboard (tmpKey, delegate (string text) {
					tmpKey = text;
					
					GetUserData (tmpKey, delegate (string error, string data) {
						if (string.IsNullOrEmpty (error))
							Debug.Log ("[OGCloudData] Get Data From Server : " + data);
						else
							Debug.Log ("[OGCloudData] Get Data From Server error : " + error);
					});
				}, TouchScreenKeyboardType.Default, true, false, false, false, string.Empty);
			});

			TechMgr.Backdoor.AddButton("Get Data from Server (not find)", delegate(){
				GetUserData( "9547", delegate(string error, string data) {
						if(string.IsNullOrEmpty(error))
								Debug.Log("[OGCloudData] Get Data From Server : " + data);
						else
								Debug.Log("[OGCloudData] Get Data From Server error : " + error);
				});
			});
			
			TechMgr.Backdoor.AddButton ("Put Multiple Data from Server", delegate () {
				Dictionary<string, string> tmpMultipleData = new Dictionary<string, string> {
						{
								"key2",
								"319"
						},
						{
								"key",
								"Hello Alex !!"
						}
				};

				PutMultipleUserData (tmpMultipleData, delegate (string error) {
						if (string.IsNullOrEmpty (error))
								Debug.Log ("[OGCloudData] Put Multiple Data to Server Complete");
						else
								Debug.Log ("[OGCloudData] Put Multiple Data to Server error: " + error);
				});

			});

			// The put button above writes only key2 and key, so the log shows what comes back for
			// the other two keys.
			TechMgr.Backdoor.AddButton ("Get Multiple Data from Server", delegate () {
				List<string> tmpKeys = new List<string> {
					"key4",
					"key2",
					"key3",
					"key"
				};
				
				GetMultipleUserData (tmpKeys, delegate(string error, Dictionary<string,string> data) {
						if (string.IsNullOrEmpty (error)){
								// success
								Debug.Log("[OGCloudData] Get Multiple Data From Server Complete");	
								
								if(data != null && data.Count > 0){
									foreach(KeyValuePair<string, string> item in data){
										Debug.Log("[OGCloudData] G.M.D. key: "+item.Key + " data: "+item.Value);
									}
								}else{
									Debug.Log("data null");
								}
						}else{
								Debug.Log("[OGCloudData] Get Multiple Data From Server error : " + error);
						}
				});
			});

		}
		#endregion
	}
}
