/*
 * Looks up the player's country through a web service and keeps the answer in the datastore as
 * GeoipDb. DetectCountry answers from the cached GeoipDb when the feature is disabled, when
 * analytics is off or the user is outside the sample, or after an earlier success; otherwise it
 * starts DetectCountryCoroutine. The coroutine sends an authenticated request, passes the parsed
 * JSON to GeoipDb.SaveToDisk, which copies the country fields and queues a datastore save, and
 * then reports through the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

#region Data Models

/// <summary>
/// Stored through OGDatastore under the name GeoipDb, so its public fields make up the stored JSON
/// or XML and must stay serializable.
/// </summary>
public class GeoipDb
{
    public bool isDetectSuccess = false;

    public CountryData country = new CountryData();

    public class CountryData
    {
        public string iso_code = string.Empty;
        public string geoname_id = string.Empty;
        public GeoipData.Names names = new GeoipData.Names();
    };

    /// <summary>
    /// Copies the country from a parsed response into this instance. A null body or an empty
    /// iso_code only marks failure and keeps the previously stored country values. In every case it
    /// queues an end-of-frame save of the cached GeoipDb, which is this same object when it came
    /// from GetModel.
    /// </summary>
    public void SaveToDisk(SimpleJSON.JSONNode body)
    {
        if (body == null)
        {
            isDetectSuccess = false;
        }
        else
        {
            var isoCode = (string)body["country"]["iso_code"];
            if(string.IsNullOrEmpty(isoCode))
            {
                isDetectSuccess = false;
            }
            else
            {
                country.iso_code = (string)body["country"]["iso_code"];
                country.geoname_id = (string)body["country"]["geoname_id"];
                country.names.ja = (string)body["country"]["names"]["ja"];
                country.names.es = (string)body["country"]["names"]["es"];
                // The response keys zh-CN and pt-BR map to the fields zh_CN and pt_BR.
                country.names.zh_CN = (string)body["country"]["names"]["zh-CN"];
                country.names.en = (string)body["country"]["names"]["en"];
                country.names.de = (string)body["country"]["names"]["de"];
                country.names.fr = (string)body["country"]["names"]["fr"];
                country.names.pt_BR = (string)body["country"]["names"]["pt-BR"];
                country.names.ru = (string)body["country"]["names"]["ru"];

                isDetectSuccess = true;
            }
        }

        TechMgr.Datastore.SaveModelToDisk<GeoipDb>();
    }
}

public class GeoipData
{
    public class Names {
        public string ja = string.Empty;
        public string es = string.Empty;
        public string zh_CN = string.Empty;
        public string en = string.Empty;
        public string de = string.Empty;
        public string fr = string.Empty;
        public string pt_BR = string.Empty;
        public string ru = string.Empty;
    };
}

#endregion

//~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-
//					OGGeoip
//~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-~-

public class OGGeoip : BasePlugin, IOGGeoip {

    /// <summary>
    /// Same instance as the datastore's cached GeoipDb, so the changes SaveToDisk makes are what
    /// the datastore writes.
    /// </summary>
    public GeoipDb m_db;

    public override void Init() {
        m_db = TechMgr.Datastore.GetModel<GeoipDb>();
    }

    public void DetectCountry(OnCountryDetect onCountryDetect) {
        // When disabled, the callback gets false, empty strings and null names, unlike the other
        // paths, which pass the cached names object.
        if(OGKey.EnableAllTech == false || OGKey.EnableOGGeoip == false) {
            Debug.Log("[OGGeoip] DetectCountry :: EnableAllTech or EnableOGGeoip false");
            onCountryDetect(false,string.Empty,string.Empty,null);
            return;
        }
		// fire rate controller
		if(OGKey.EnableOGAnalytics == false || TechMgr.Stats.db.isUserInSampleRange == false) {
			// With analytics off or the user outside the sample, no request is made, and the
			// stored result, successful or not, is reported as it is.
			onCountryDetect(m_db.isDetectSuccess, m_db.country.iso_code, m_db.country.geoname_id, m_db.country.names);
			return;
		}

		// A success is cached and reused, so requests are made only until one detection succeeds.
		if (m_db.isDetectSuccess == false) {
			StartCoroutine("DetectCountryCoroutine",onCountryDetect);
        }
        else {
			onCountryDetect(true, m_db.country.iso_code, m_db.country.geoname_id, m_db.country.names);
        }



    }

    private IEnumerator DetectCountryCoroutine(OnCountryDetect onCountryDetect) {
		var headers = new Dictionary<string, string>();
		// HTTP Basic authentication: the user id and license key joined by a colon, ASCII-encoded,
		// then Base64-encoded.
		headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(OGKey.OGGeoipUserID + ":" + OGKey.OGGeoipLicenseKey)));
		var www = new WWW(OGKey.OGGeoipUrl, null, headers);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			if (m_logEnabled) {
				Debug.LogWarning("[OGGeoip] :: DetectCountry - www.error = \n\n" + www.error + "\n");
			}
			// On a network error the stored values are passed with false, and nothing is saved.
			onCountryDetect(false, m_db.country.iso_code, m_db.country.geoname_id, m_db.country.names);

		} else {
			// Exceptions from parsing or from SaveToDisk are logged, and the callback still runs
			// with whatever isDetectSuccess holds at that point.
			try {
				m_db.SaveToDisk(SimpleJSON.JSONNode.Parse(www.text));
			} catch(Exception e) {
				Debug.LogWarning("Exception caught: " + e.ToString());
			}
			onCountryDetect(m_db.isDetectSuccess, m_db.country.iso_code, m_db.country.geoname_id, m_db.country.names);
			yield break;
		}
	}
 

    public override void _RegisterBackdoor() {
        // Buttons are registered only while both flags are on.
        if(OGKey.EnableAllTech == false || OGKey.EnableOGGeoip == false)
            return;

        TechMgr.Backdoor.AddTitle("[ OGGeoip ]");

        TechMgr.Backdoor.AddButton("Enable/Disable Logs", delegate() {
            m_logEnabled = !m_logEnabled;
            TechMgr.Backdoor.SetStatus("Geoip LogEnabled = " + m_logEnabled );
        });

        TechMgr.Backdoor.AddButton("Print GeoipDb",       delegate() {

            if(OGKey.EnableAllTech == false || OGKey.EnableOGGeoip == false) {
                Debug.Log("[OGGeoip] DetectCountry :: EnableAllTech or EnableOGGeoip false");
                return;
            }

            TechMgr.Backdoor.SetStatus("Print GeoipDb");

            Debug.Log("[OGGeoip] :: Print GeoipDb \n\n" +
                    " ==  isDetectSuccess " + m_db.isDetectSuccess +
                    "\n ==  iso_code " + m_db.country.iso_code +
                    "\n ==  geoname_id " + m_db.country.geoname_id +
                    "\n ==  names.ja " + m_db.country.names.ja +
                    "\n ==  names.es " + m_db.country.names.es +
                    "\n ==  names.zh_CN " + m_db.country.names.zh_CN +
                    "\n ==  names.en " + m_db.country.names.en +
                    "\n ==  names.de " + m_db.country.names.de +
                    "\n ==  names.fr " + m_db.country.names.fr +
                    "\n ==  names.pt_BR " + m_db.country.names.pt_BR +
                    "\n ==  names.ru " + m_db.country.names.ru +
                    "\n\n");
        });

        TechMgr.Backdoor.AddButton("Detect Country",       delegate() {
            TechMgr.Backdoor.SetStatus("Detect ...");
            DetectCountry( (bool isDetectSuccess, string iso_code, string geoname_id, GeoipData.Names names) => {
                TechMgr.Backdoor.SetStatus("Detect Done");
                Debug.Log("[OGGeoip] :: DetectCountry isDetectSuccess " + isDetectSuccess + "\n\n" +
                    " ==  iso_code " + iso_code + "\n" +
                    " ==  geoname_id " + geoname_id + "\n" +
                    " ==  names.en " + names.en + "\n" +
                    "\n\n");
            });
        });
    }
}
