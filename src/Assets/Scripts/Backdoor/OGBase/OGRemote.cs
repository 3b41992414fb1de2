/*
 * Keeps the app's current RemoteConfig, loading it from an XML file under the persistent data path
 * at Init, or using a new default instance when the file is missing or cannot be read. The file's
 * last write time serves as the time of the last download. Init, and each resume from pause,
 * compare that time with a refresh interval and start the DownloadAndLoadConfig coroutine when a
 * download is due. Init must run first, since both download paths refuse to start until
 * m_initCompleted is set. The underscore methods are debug actions that _RegisterBackdoor puts on
 * backdoor buttons: load a default config, download staging or live, print, or wipe the stored
 * data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Firebase.Analytics;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Networking;

public partial class OGRemote : BasePlugin, IOGRemote
{
    //*******************
    public delegate void OnRemoteConfigRefreshedDelegate(bool isNewVersion);
    /// <summary>
    /// Other plugins attach handlers here with += and detach them with -=. It is a plain settable
    /// property, so assigning with = replaces every handler already attached.
    /// </summary>
    public OnRemoteConfigRefreshedDelegate onRemoteConfigRefreshedDelegate { get; set; }
    //*******************

    public const string ConfigSourceLocal = "local";
    public const string ConfigSourceStaging = "staging";
    public const string ConfigSourceLive = "live";

    /// <summary>
    /// Init sets this to a non-null config, and Config, _PrintConfig and the refresh-rate read in
    /// Init all dereference it.
    /// </summary>
    private RemoteConfig m_config;
    private string m_key;
    private string m_serverApiPath;
    /// <summary>
    /// DownloadLiveConfigIfNeeded and _DownloadConfig both check this flag, which stays false until
    /// Init has loaded m_config and chosen the refresh interval.
    /// </summary>
    private bool m_initCompleted;
    private bool m_isDownloading;

    private string RemoteConfigKeyPrefix = "cc_";

    // Disk Based Config
    // Will download server config only after ? hours
    int m_downloadConfigOnlyAfterXHours = 4; 


    private string PersistentPath
    {
        // The directory holds this plugin's files, and _ClearData deletes it recursively, which
        // removes the config file with it.
        get { return Application.persistentDataPath + "/" + "OGRemote"; }
    }

    private string ConfigFilePath
    {
        // The last write time of this file also stands for the time of the last download; see
        // IsConfigTooOld.
        get { return PersistentPath + "/" + "RemoteConfig.xml"; }
    }

    public RemoteConfig Config
    {
        get { return m_config; }
    }

    //*******************
    // Called by the TechMgr when initialized
    public override void Init()
    {
        m_key = OGKey.OGRemoteSku;
        m_serverApiPath = OGKey.OGRemoteServerPath;
        m_initCompleted = false;

        // Loading must come first because the next line reads the refresh interval from the loaded
        // config.
        m_config = LoadConfigFromDiskOrCreateNew();

        // Dev mode uses a 0-hour interval, so any existing file already counts as stale and every
        // check downloads again.
        m_downloadConfigOnlyAfterXHours = OGKey.IsDevMode ? 0 : m_config.OGRemoteConfigRefreshRateInHours;
        // The flag is set before the call below, which returns false without downloading while it
        // is still false.
        m_initCompleted = true;

        DownloadLiveConfigIfNeeded();
    }

    //*******************
    // Called by the TechMgr
    public bool DownloadLiveConfigIfNeeded()
    {
        // Returns true only when a download coroutine was started. It returns false when tech is
        // disabled, Init has not run, the config is still fresh or the age check threw.
        if (OGKey.EnableAllTech == false)
            return false;

        if (m_initCompleted == false)
        {
            Debug.LogWarning("[OGRemote] :: Please call TechMgr.Remote.init() first before using.");
            return false;
        }

        try
        {
            if (IsConfigTooOld())
            {
                // The coroutine runs over later frames, so this returns before the new config has
                // been loaded.
                StartCoroutine(DownloadAndLoadConfig(true));
                return true;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("[OGRemote] :: Exception caught: " + ex);
        }

        return false;
    }

    // ********* Private *************

    //========== Disk Access Start ==============
    private RemoteConfig LoadConfigFromDiskOrCreateNew()
    {
        RemoteConfig config = null; // <-- Attempt to Load from Disk

        // Deserialize from disk
        string xmlStr = null;

        // A missing file and XML that fails to deserialize both leave config null, and the block
        // below then replaces it with a default RemoteConfig, so callers never get null.
        if (File.Exists(ConfigFilePath))
        {
            xmlStr = File.ReadAllText(ConfigFilePath);
            config = DeserializeXmlToConfig(xmlStr);
        }

        // Create = make sure we do not have a null object
        if (config == null)
        {
            config = new RemoteConfig();

            if (m_logEnabled)
                Debug.LogFormat("[OGRemote] :: Config not downloaded yet.\n" + "SKU: [ {0} ], " + "VERSION: [ {1}-v{2} ], InReview=[ " + config.InReview + " ]\n\n", m_key, config.ConfigSource, config.ConfigVersion);
        }

        return config;
    }

    /// <summary>
    /// Returns null for null input or when XmlSerializer throws; the error log includes the stack
    /// trace and the full XML text.
    /// </summary>
    private RemoteConfig DeserializeXmlToConfig(string xmlStr)
    {
        RemoteConfig config = null;

        if (xmlStr != null)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(RemoteConfig));
                var reader = System.Xml.XmlReader.Create(new StringReader(xmlStr));
                config = (RemoteConfig)serializer.Deserialize(reader);
            }
            catch (Exception ex)
            {
                Debug.LogError("[OGRemote] :: DeserializeXmlToObject() - exception: " + ex.StackTrace + "\n\nFailed to serialize this xml:\n==========\n" + xmlStr + "\n==========\n");
            }
        }

        return config;
    }
    //========== Disk Access End ==============


    private bool IsConfigTooOld()
    {
        // With no file the start time stays DateTime.MinValue, so the check is true and a download
        // is due. Otherwise, a file last written at 10:00 with a 4-hour interval becomes stale
        // from 14:00 on, with both sides in local time.
        DateTime downloadDateTime = DateTime.MinValue;
        
        if(File.Exists(ConfigFilePath))
        {
            downloadDateTime = File.GetLastWriteTime(ConfigFilePath);
        }
        
        if (DateTime.Now >= downloadDateTime.AddHours(m_downloadConfigOnlyAfterXHours))
            return true;

        return false;
    }

    // Used internally (not part of interface)
    public void _LoadLocalConfig()
    {
        try
        {
            // Replaces the current config with a new default RemoteConfig instance and leaves the
            // file on disk untouched.
            m_config = new RemoteConfig();
        
            if (m_logEnabled)
                Debug.LogFormat("[OGRemote] :: Local Remote Config read from disk: " + "Version: [ {0}-v{1}" + " ], InReview=[ " + m_config.InReview + " ]\n", m_config.ConfigSource, m_config.ConfigVersion);

            // ************ Update Backdoor int or string ************ 
            TechMgr.Backdoor.SetStatus("Config loaded from disk.");
        }
        catch (Exception ex)
        {
            Debug.LogError("[OGRemote] :: Exception caught: " + ex);
        }

    }

    // Backdoor method to clear out data on file system
    public void _ClearData()
    {
        // Deleting the directory also removes the file that IsConfigTooOld dates from, so the next
        // DownloadLiveConfigIfNeeded call treats the config as stale.
        if (Directory.Exists(PersistentPath))
            Directory.Delete(PersistentPath, true);

        // Load From Local
        _LoadLocalConfig();

        if (m_logEnabled)
            Debug.Log("[OGRemote] :: ClearData() :: Completed!");

        TechMgr.Backdoor.SetStatus("OGRemote Data Reset!");
    }

    public void _DownloadLiveConfig()
    {
        try
        {
            // Perform correct download config transaction
            _DownloadConfig(true);
        }
        catch (Exception ex)
        {
            Debug.LogError("[OGRemote] :: Exception caught: " + ex);
        }
    }

    public void _DownloadStagingConfig()
    {
        try
        {
            // Passing false asks for the staging config, and true asks for the live one.
            _DownloadConfig(false);
        }
        catch (Exception ex)
        {
            Debug.LogError("[OGRemote] :: Exception caught: " + ex);
        }
    }

    public void _PrintConfig()
    {
        try
        {
            // Serializes the in-memory config, which can differ from the file on disk.
            string xml = OGTechUtil.ConvertObjectToXmlString<RemoteConfig>(m_config);
            Debug.LogFormat("[OGRemote] :: Current Config: server=[ {0} ], version=[ {1}-{2} ], inReview=[ {3} ]\nCONFIG FROM [ {1} ]:{4}", m_serverApiPath, Config.ConfigSource, Config.ConfigVersion, Config.InReview, xml);

            TechMgr.Backdoor.SetStatus("See log for remote config.");
        }
        catch (Exception ex)
        {
            Debug.LogError("[OGRemote] :: Exception caught: " + ex);
        }
    }

    public void _PrintDiskConfig()
    {
        try
        {
            // Serializes a new default RemoteConfig instead of m_config, so the log shows the
            // default values as XML for upload.
            RemoteConfig config = new RemoteConfig();
            string xml = OGTechUtil.ConvertObjectToXmlString<RemoteConfig>(config);

            Debug.LogFormat("[OGRemote] Copy and Paste following Remote Config XML to OGServer AddConfig:\n==================================\n{0}\n\n==================================\n\n", xml);

            TechMgr.Backdoor.SetStatus("Copy and Paste to OGServer.");
        }
        catch (Exception ex)
        {
            Debug.LogError("[OGRemote] :: Exception caught: " + ex);
        }
    }

    // Allow transaction to download and load but give backdoor time to complete 
    void _DownloadConfig(bool isLive)
    {
        // Uses the same init guard as DownloadLiveConfigIfNeeded but skips its age check and the
        // EnableAllTech switch, so once Init has run a backdoor download always starts.
        if (m_initCompleted == false)
        {
            Debug.LogWarning("[OGRemote] :: Please call TechMgr.Remote.init() first before using.");
            return;
        }

        StartCoroutine(_DownloadConfigCoroutine(isLive));
    }

    IEnumerator _DownloadConfigCoroutine(bool isLive)
    {
        // Waiting on the nested coroutine makes the status message appear only after the download
        // coroutine has finished.
        yield return StartCoroutine(DownloadAndLoadConfig(isLive));

        // ************ Update Backdoor int or string ************ 
        TechMgr.Backdoor.SetStatus("[OGRemote] :: Config downloaded.");
    }

    /// <summary>
    /// Nothing happens in the editor. Elsewhere, resuming reruns the age check, so a long time in
    /// the background can trigger a new download, and pausing does nothing.
    /// </summary>
    public override void _OnApplicationPause(bool pauseStatus)
    {
        // We don't want to process in editor
        if (Application.isEditor == true)
            return;

        // Only when resuming
        if (pauseStatus == false) // false = resuming
        {
            DownloadLiveConfigIfNeeded();
        }
    }

    public override void _RegisterBackdoor()
    {
        TechMgr.Backdoor.AddTitle("[ OGRemoteConfig ]");
        TechMgr.Backdoor.AddButton("Enable/Disable Logs", () =>
        {
            TechMgr.Remote.LogEnabled = !TechMgr.Remote.LogEnabled;
            TechMgr.Backdoor.SetStatus("Remote Log Enabled = " + TechMgr.Remote.LogEnabled);
        });
        // The buttons are bound to methods on TechMgr.Remote, so they act on whichever instance
        // that property returns.
        TechMgr.Backdoor.AddButton("Load Local", TechMgr.Remote._LoadLocalConfig);
        TechMgr.Backdoor.AddButton("Download Staging", TechMgr.Remote._DownloadStagingConfig);
        TechMgr.Backdoor.AddButton("Download Live", TechMgr.Remote._DownloadLiveConfig);
        TechMgr.Backdoor.AddSpacing();

        TechMgr.Backdoor.AddButton("Copy Remote Config for Upload", TechMgr.Remote._PrintDiskConfig);
        TechMgr.Backdoor.AddButton("Print Current Remote Config", TechMgr.Remote._PrintConfig);
        TechMgr.Backdoor.AddSpacing();

        TechMgr.Backdoor.AddButton("Reset Data", TechMgr.Remote._ClearData);
        TechMgr.Backdoor.AddSpacing();
    }
}
