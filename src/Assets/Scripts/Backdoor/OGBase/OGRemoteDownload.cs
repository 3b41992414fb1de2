/*
 * Downloads the remote config with a form POST that carries the prefixed key and the live or
 * staging environment. If the reply parses, it writes the XML to the persistent config file and
 * makes it the current config. It then resets the refresh interval, reports the version to the
 * backdoor and tells listeners whether the source or version changed. m_isDownloading keeps a
 * second run from starting while a request is in flight. A failed request leaves xmlStr null, and
 * the coroutine ends quietly if DeserializeXmlToConfig yields no config for it.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public partial class OGRemote
{
    // Downloads the live/staging config from the OGServer, keeps it on disk and loads it.
    IEnumerator DownloadAndLoadConfig(bool isLive)
    {
        if (m_isDownloading)
            yield break;

        if (string.IsNullOrEmpty(m_serverApiPath))
        {
            Debug.LogWarning("[OGRemote] :: DownloadAndLoadConfig() :: Server path is not set.");
            yield break;
        }

        m_isDownloading = true;

        string environment = isLive ? ConfigSourceLive : ConfigSourceStaging;
        string url = m_serverApiPath + "/config";

        WWWForm form = new WWWForm();
        form.AddField("key", RemoteConfigKeyPrefix + m_key);
        form.AddField("environment", environment);

        if (m_logEnabled)
            Debug.Log("[OGRemote] :: Downloading config.\nURL=[ " + url + " ], key=[ " + RemoteConfigKeyPrefix + m_key + " ], environment=[ " + environment + " ]\n");

        string xmlStr = null;

        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            request.SetRequestHeader("api_key", OGKey.OGServerApiKey);

            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
                Debug.LogWarning("[OGRemote] :: DownloadAndLoadConfig() :: error=[ " + request.error + " ] " + request.downloadHandler.text);
            else
                xmlStr = request.downloadHandler.text;
        }

        // The flag is cleared before parsing, so a reply that fails to parse does not block the
        // next download.
        m_isDownloading = false;

        RemoteConfig config = DeserializeXmlToConfig(xmlStr);
        if (config == null)
            yield break;

        // The new config is compared against the one it replaces. A live v7 replacing a live v7
        // gives false; a staging v7 replacing a live v7 gives true.
        bool isNewVersion = config.ConfigSource != m_config.ConfigSource || config.ConfigVersion != m_config.ConfigVersion;

        try
        {
            if (!Directory.Exists(PersistentPath))
                Directory.CreateDirectory(PersistentPath);

            // A failed save is only logged, and the downloaded config is still applied below.
            File.WriteAllText(ConfigFilePath, xmlStr);
        }
        catch (Exception ex)
        {
            Debug.LogError("[OGRemote] :: Unable to save config: " + ex);
        }

        m_config = config;
        // In dev mode the interval is 0 instead of the config's refresh rate in hours.
        m_downloadConfigOnlyAfterXHours = OGKey.IsDevMode ? 0 : m_config.OGRemoteConfigRefreshRateInHours;

        TechMgr.Backdoor.SetRemoteConfigVersion(m_config.ConfigSource, m_config.ConfigVersion);

        if (m_logEnabled)
            Debug.LogFormat("[OGRemote] :: Config downloaded. VERSION: [ {0}-v{1} ], new version=[ {2} ], InReview=[ {3} ]\n", m_config.ConfigSource, m_config.ConfigVersion, isNewVersion, m_config.InReview);

        if (onRemoteConfigRefreshedDelegate != null)
            onRemoteConfigRefreshedDelegate(isNewVersion);
    }
}
