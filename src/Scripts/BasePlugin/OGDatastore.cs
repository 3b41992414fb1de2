/*
 * Keeps one in-memory instance of each data model type, keyed by its simple type name, and stores
 * it as JSON or XML text depending on OGKey.OGDatastoreSaveAsXml. In the editor the text lives in
 * files under the persistent data path; on devices it is a PlayerPrefs string stored under the
 * type name. GetModel loads a type on first use and caches it, and every later save writes that
 * cached object. Saves happen at once, after two ends of frame, or after a given number of
 * seconds, and buffered saves are written together by SaveBufferToDisk. While logging is enabled,
 * load and save times are measured and the slowest access is kept for the report shown on pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using LitJson;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class OGDatastore : BasePlugin, IOGDatastore
{
    /// <summary>
    /// Delegate will be called when db deserialize fails.
    /// </summary>
    public OGDatastoreDelegate OnFailedToDeserializeDB { get; set; }


    //================================================================================
    //			CONFIG
    //================================================================================

    /// <summary>
    /// Set directory to save db files.
    /// </summary>
    private string DsDirectory
    {
        // Used in editor and device builds alike: the editor keeps one file per model here, and
        // saves create this folder on devices as well.
        get { return Application.persistentDataPath + "/Datastores"; }
    }

    /// <summary>
    /// If the device cannot save Xml files, we need to replace it to Json file.
    /// </summary>
    private string DsFilepathFormat
    {
        // Composite format whose {0} is the type name, e.g. GameDb with JSON gives
        // <persistentDataPath>/Datastores/GameDb.json; reads, writes and deletes all build paths
        // from it, so after switching OGDatastoreSaveAsXml, files with the other extension are no
        // longer found.
        get
        {
            if (OGKey.OGDatastoreSaveAsXml)
            {
                return DsDirectory + "/{0}.xml";
            }
            return DsDirectory + "/{0}.json";
        }
    }

    /// <summary>
    /// Data model dictionary for program use, which contains all data models.
    /// </summary>
    private Dictionary<string, object> datamodels = new Dictionary<string, object>();

    //================================================================================
    //			DISK ACCESS STATISTICS
    //================================================================================

    /// <summary>
    /// Temp. value for storing longest disk access time in debugger.
    /// </summary>
    private double m_maxDiskAccessTimeInMs;

    /// <summary>
    /// Temp. value for storing corresponding name for longest disk access time in debugger.
    /// </summary>
    private string m_maxDiskAccessModelName;

    /// <summary>
    /// Temp. value for longest disk access is read/write.
    /// </summary>
    private bool m_maxDiskAccessIsWrite = true;

    /// <summary>
    /// Access count statistics.
    /// </summary>
    private int GameDbSaveCount;
    /// <summary>
    /// Per-type counters used only by the count log in LoadModelFromDisk and SaveModelToDisk; they
    /// grow only for the type names AnalyticsAutoDB, GameDb and OGStatsDb.
    /// </summary>
    private int GameDbLoadCount;
    private int AnalyticsAutoDbSaveCount;
    private int AnalyticsAutoDbLoadCount;
    private int StatsDbSaveCount;
    private int StatsDbLoadCount;

    /// <summary>
    /// Slowest single load or save measured while logging was enabled; it stays 0 if logging was
    /// never switched on.
    /// </summary>
    public double maxDiskAccessTimeInMs
    {
        get { return m_maxDiskAccessTimeInMs; }
    }

    public string maxDiskAccessModelName
    {
        get { return m_maxDiskAccessModelName; }
    }

    /// <summary>
    /// Set by Init to the cached GameDb instance; SaveGameDbToDiskIfOk writes whichever object this
    /// property holds.
    /// </summary>
    public GameDb GameDb { get; set; }

    protected OGDatastore()
    {
        //exist for serialization
    }

    public override void Init()
    {
        // Loads GameDb eagerly so it is cached before any other model is requested;
        // __DeleteAllModelsFromDisk calls Init again to recreate it.
        GameDb = GetModel<GameDb>();
    }

    //================================================================================
    //			UTILS
    //================================================================================

    /// <summary>
    /// Returns data model by generic type T.  If the model is not in the dictionary then it is loaded from disk.
    /// </summary>
    public T GetModel<T>() where T : class, new()
    {
        // The simple type name is the cache key and also the file name and PlayerPrefs key, so it
        // must stay stable for stored data to be found.
        var name = typeof(T).Name;

        if (datamodels.ContainsKey(name))
        {
            return (T) datamodels[name];
        }
        // Only a cache miss reaches storage; LoadModelFromDisk returns a non-null instance on
        // every path and caches it, so later calls return that same object.
        return (T) LoadModelFromDisk<T>();
    }

    private object LoadModelFromDisk<T>() where T : class, new()
    {
        var stopwatch = new Stopwatch();
        // The stopwatch runs only while logging is on, and its elapsed time is read only then.
        if (m_logEnabled)
        {
            stopwatch.Start();
        }

        var typeName = typeof(T).Name;

        #region Count Log

        // Errors in this diagnostic log are swallowed so they cannot stop the load; types other
        // than the three listed names log a count of 0.
        if (OGKey.EnableOGDatastoreCountLog)
        {
            try
            {
                var count = 0;
                switch (typeName)
                {
                    case "AnalyticsAutoDB":
                        AnalyticsAutoDbLoadCount += 1;
                        count = AnalyticsAutoDbLoadCount;
                        break;
                    case "GameDb":
                        GameDbLoadCount += 1;
                        count = GameDbLoadCount;
                        break;
                    case "OGStatsDb":
                        StatsDbLoadCount += 1;
                        count = StatsDbLoadCount;
                        break;
                }
                Debug.Log("Load Log: " + typeName + ", Count: " + count);
            }
            catch
            {
            }
        }

        #endregion

        var filepath = string.Format(DsFilepathFormat, typeName);

        object newDataModel = null;

        // Stored text is looked for in the file in the editor and in PlayerPrefs elsewhere; if
        // there is none, a default instance is created without raising OnFailedToDeserializeDB.
        if ((OGPlatform.IsEditor && File.Exists(filepath)) || (!OGPlatform.IsEditor && PlayerPrefs.HasKey(typeName)))
        {
            var fileText = string.Empty;
            try
            {
                if (!OGPlatform.IsEditor)
                {
                    fileText = PlayerPrefs.GetString(typeName);
                }
                else
                {
                    fileText = File.ReadAllText(filepath);
                }

                // The inner catch covers parsing failures such as a changed schema, and the outer
                // one covers failures to read the stored text; both leave newDataModel null.
                try
                {
                    if (!OGKey.OGDatastoreSaveAsXml)
                    {
                        newDataModel = JsonMapper.ToObject<T>(fileText);
                    }
                    else
                    {
                        var serializer = new XmlSerializer(typeof(T));
                        var reader = System.Xml.XmlReader.Create(new StringReader(fileText));
                        newDataModel = serializer.Deserialize(reader);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat(
                        "Failed to deserialize DB. Probably db XML contains type that cannot be cast to type in Model.\nCheck if you have changed your data type for your db schema. Error:\n" +
                        e.Message);
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Failed to deserialize DB. Cannot decrypt. Error:\n" + e.Message);
            }
            finally
            {
                // Runs after either failure, and also when deserialization yields null: a default
                // instance takes the place of the data and the failure delegate fires. This
                // default is cached like a loaded model, so the next save of that type writes it
                // over the unreadable stored text.
                if (newDataModel == null)
                {
                    newDataModel = Activator.CreateInstance<T>();
                    if (OnFailedToDeserializeDB != null)
                    {
                        OnFailedToDeserializeDB.Invoke();
                    }
                }
            }
        }
        else
        {
            newDataModel = Activator.CreateInstance<T>();
            // Try to serialize it to make sure can serialize successfully.
            if (OGKey.IsDevMode)
            {
                // A new model has never been saved, so in dev mode it is trial-serialized with
                // XmlSerializer, whatever the save format, to show in the log any type it cannot
                // handle. The resulting text is discarded.
                try
                {
                    var serializer = new XmlSerializer(newDataModel.GetType());
                    var textWriter = new StringWriter();
                    serializer.Serialize(textWriter, newDataModel);
                }
                catch (Exception e)
                {
                    Debug.LogError("[OGDatastore] LoadModelFromDisk() :: Unable to serialize model [ " + typeName + " ], error=" + e.Message);
                }
            }
        }

        if (newDataModel != null)
        {
            var name = typeof(T).Name;

            if (datamodels.ContainsKey(name))
            {
                datamodels[name] = newDataModel;
            }
            else
            {
                datamodels.Add(typeof(T).Name, newDataModel);
            }
        }

        if (m_logEnabled)
        {
            stopwatch.Stop();
            var milliseconds = stopwatch.Elapsed.TotalMilliseconds;

            // Keeps the slowest access seen in this run and marks it as a read, for the report on
            // pause.
            if (milliseconds > m_maxDiskAccessTimeInMs)
            {
                m_maxDiskAccessTimeInMs = milliseconds;
                m_maxDiskAccessModelName = typeName;
                m_maxDiskAccessIsWrite = false;
            }
        }

        return newDataModel;
    }

    /// <summary>
    /// Throttle for PlayerPrefs.Save on devices: SetString runs on every save, but the flush to
    /// storage happens only when more than 60 s of app time have passed since the last one. With
    /// the start value 30 the first flush comes after app time 90 s; a flush at 100 s moves the
    /// mark to 100, so the next comes after 160 s.
    /// </summary>
    private int saveDataLastTimeInSeconds = 30;
    private int saveDataIntervalTimeInSeconds = 60;

    /// <summary>
    /// Save specified data model into disk.
    /// </summary>
    /// <param name="datamodel">Data model object instance.</param>
    private void SaveModelToDisk(object datamodel)
    {
        // Null is ignored and is logged only when logging is on, e.g. GameDb before Init has run.
        if (datamodel == null)
        {
            if (m_logEnabled)
            {
                Debug.Log("[OGDatastore] SaveDataModelToDisk() - datamodel is null");
            }
            return;
        }
        var stopwatch = new Stopwatch();
        if (m_logEnabled)
        {
            stopwatch.Start();
        }
        #region Count Log

        // The runtime type's simple name is used as the key and file name; it matches the GetModel
        // key as long as the object is exactly of the requested type.
        var typeName = datamodel.GetType().Name;
        if (OGKey.EnableOGDatastoreCountLog)
        {
            try
            {
                var count = 0;
                switch (typeName)
                {
                    case "AnalyticsAutoDB":
                        AnalyticsAutoDbSaveCount += 1;
                        count = AnalyticsAutoDbSaveCount;
                        break;
                    case "GameDb":
                        GameDbSaveCount += 1;
                        count = GameDbSaveCount;
                        break;
                    case "OGStatsDb":
                        StatsDbSaveCount += 1;
                        count = StatsDbSaveCount;
                        break;
                }
                Debug.Log(
                    "Save Log: " + typeName + ", Count: " + count);
            }
            catch
            {
            }
        }

        #endregion

        // Created even on devices, where the text goes to PlayerPrefs;
        // _ReadAllModelsFromDiskAsXmlString returns null until this folder exists.
        if (!Directory.Exists(DsDirectory))
        {
            Directory.CreateDirectory(DsDirectory);
        }

        try
        {
            string str;
            if (!OGKey.OGDatastoreSaveAsXml)
            {
                str = JsonMapper.ToJson(datamodel);
            }
            else
            {
                var serializer = new XmlSerializer(datamodel.GetType());
                var textWriter = new StringWriter();
                serializer.Serialize(textWriter, datamodel);
                str = textWriter.ToString();
            }

            if (!OGPlatform.IsEditor)
            {
                PlayerPrefs.SetString(typeName, str);
                // Unity writes PlayerPrefs to storage on Save or at quit, so strings set between
                // flushes stay in memory until the next throttled flush, a zero-second save or a
                // pause.
                if (TechMgr.Stats.AppTimeInSeconds - this.saveDataLastTimeInSeconds > this.saveDataIntervalTimeInSeconds)
                {
                    this.saveDataLastTimeInSeconds = (int)TechMgr.Stats.AppTimeInSeconds;
                    PlayerPrefs.Save();
                }

                if (m_logEnabled)
                {
                    Debug.Log("--- SetString Succed ---  StringLength = " + str.Length);
                }
            }
            else
            {
                File.WriteAllText(string.Format(DsFilepathFormat, typeName), str);
            }

            // Counts successful writes only; a failure is logged below and leaves the stored text
            // unchanged.
            m_writeToDiskCount += 1;
        }
        catch (Exception e)
        {
            Debug.LogError("[OGDatastore] SaveModelToDisk() :: Unable to serialize model [ " + typeName + " ], error=" + e.Message);
        }

        if (m_logEnabled)
        {
            stopwatch.Stop();
            var milliseconds = stopwatch.Elapsed.TotalMilliseconds;

            if (milliseconds > m_maxDiskAccessTimeInMs)
            {
                m_maxDiskAccessTimeInMs = milliseconds;
                m_maxDiskAccessModelName = typeName;
                m_maxDiskAccessIsWrite = true;
            }
        }
    }

    /// <summary>
    /// Chooses how soon a model is written: 0 writes and flushes at once, a negative value waits
    /// two ends of frame, and a positive value waits that many seconds. Delayed saves go through
    /// waitToSaveDataModels, so several models saved before the timer fires are written together.
    /// </summary>
    private void SaveModelToDisk(object datamodel, float waitSecond)
    {
        if (datamodel == null)
        {
            if (m_logEnabled)
            {
                Debug.Log("[OGDatastore] SaveDataModelToDisk() - datamodel is null");
            }
            return;
        }

        if (waitSecond == 0)
        {
            //一定要存檔 直接存
			SaveModelToDisk(datamodel);
            // Forces the PlayerPrefs flush regardless of the 60-second throttle.
            PlayerPrefs.Save();
            return;
        }

        SaveModelToBuffer(datamodel);

        // A negative request restarts the pending coroutine, so repeated calls within a frame
        // collapse into one write two frames after the last call. A positive request starts a
        // coroutine only if none is pending: e.g. a 5 s save at t=0 and a 2 s save at t=1 are both
        // written at t=5.
        if (waitSecond < 0)
        {
            // Stopping and starting by the method name string go together, since StopCoroutine
            // with a name finds only coroutines started by that name; renaming
            // _SaveModelToDiskDelay means changing both strings.
            StopCoroutine("_SaveModelToDiskDelay");
            StartCoroutine("_SaveModelToDiskDelay", waitSecond);
        }
        else if (isStartSave == false)
            StartCoroutine("_SaveModelToDiskDelay", waitSecond);
    }

    /// <summary>
    /// True from the start of _SaveModelToDiskDelay until it has written the buffer; while it is
    /// set, positive-delay saves start no further coroutine.
    /// </summary>
    private bool isStartSave = false;

    private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

    /// <summary>
    /// Models waiting for a delayed write, keyed by full type name with one entry per type; a later
    /// save of the same type replaces the pending object.
    /// </summary>
    private Dictionary<string, object> waitToSaveDataModels = new Dictionary<string, object>();

    private IEnumerator _SaveModelToDiskDelay(float waitSecond)
    {
        isStartSave = true;
        if (m_logEnabled && OGKey.EnableOGDatastoreCountLog)
        {
            Debug.Log("Start waiting to save: " + waitSecond + " second");
        }

        if (waitSecond < 0)
        {
            // Two end-of-frame waits let the rest of this frame and the next add further saves
            // that the same write then includes.
            yield return waitForEndOfFrame;
            yield return waitForEndOfFrame;
        }
        else
        {
            yield return new WaitForSeconds(waitSecond);
        }
        // Delayed writes only call SetString through SaveModelToDisk; the text reaches storage at
        // the next throttled flush or on pause.
        SaveBufferToDisk();
        isStartSave = false;
    }

    /// <summary>
    /// Saves specified data model to buffer for save it to disk safely later.
    /// </summary>
    /// <param name="datamodel">Data model object instance.</param>
    public void SaveModelToBuffer(object datamodel)
    {
        if (!waitToSaveDataModels.ContainsKey(datamodel.GetType().ToString()))
        {
            if (m_logEnabled && OGKey.EnableOGDatastoreCountLog)
            {
                Debug.Log("WaitingSaveArea add: " + datamodel);
            }

            waitToSaveDataModels.Add(datamodel.GetType().ToString(), datamodel);
        }
        else
        {
            if (m_logEnabled && OGKey.EnableOGDatastoreCountLog)
            {
                Debug.Log("Already exist model: " + datamodel + " in WaitingSaveArea");
            }
            waitToSaveDataModels[datamodel.GetType().ToString()] = datamodel;
        }
    }

    /// <summary>
    /// Saves all data model in buffer to disk.
    /// </summary>
    public void SaveBufferToDisk()
    {
        foreach (var key in waitToSaveDataModels.Keys)
        {
            // Only objects still held in the cache are written, so a model dropped by
            // __DeleteModelFromDisk or __DeleteAllModelsFromDisk before the timer fired is not
            // written back.
            if (datamodels.ContainsValue(waitToSaveDataModels[key]))
                SaveModelToDisk(waitToSaveDataModels[key]);
        }

        // Cleared only after the loop, because the buffer must not change while its keys are being
        // enumerated.
        waitToSaveDataModels.Clear();
    }

    /// <summary>
    /// Saves game database to disk if this data model has been changed.
    /// </summary>
    public void SaveGameDbToDiskIfOk()
    {
        // Writes GameDb at once and flushes PlayerPrefs; no change check is made.
        SaveModelToDisk(GameDb,0);
    }

    /// <summary>
    /// Saves all data model to disk immediately.
    /// </summary>
    public void SaveAllModelsToDisk()
    {
        // Writes each cached model at once without flushing PlayerPrefs; _OnApplicationPause adds
        // the flush itself.
        foreach (var key in datamodels.Keys)
        {
            SaveModelToDisk(datamodels[key]);
        }
    }

    /// <summary>
    /// Saves all data model to disk with given time in seconds.
    /// </summary>
    public void SaveAllModelsToDisk(float second)
    {
        // Each model goes through the delay rules of SaveModelToDisk(object, float); with 0, every
        // model is written and PlayerPrefs is flushed once per model.
        foreach (var key in datamodels.Keys)
        {
            SaveModelToDisk(datamodels[key], second);
        }
    }

    /// <summary>
    /// Overwrite specified data model with given data. This is useful if you intend to restore data model to its
    /// previous state (such as an archive restore). 
    /// </summary>
    /// <param name="newDataModel">New data model.</param>
    /// <typeparam name="T">Data model object generic type.</typeparam>
    public void OverwriteModelToDisk<T>(object newDataModel)
    {
        // Only a type already in the cache is replaced; if T was never loaded, nothing is stored.
        // The new object is written and flushed at once, and leaving the loop right after the
        // assignment keeps the enumerator from advancing over the changed dictionary.
        foreach (var key in datamodels.Keys)
        {
            if (key.Equals(typeof(T).Name))
            {
                datamodels[key] = newDataModel;
                SaveModelToDisk(newDataModel,0);

                break;
            }
        }
    }

    /// <summary>
    /// Saves specified data model type to disk, waiting until the end of the frame before doing so.  Using this allows
    /// us multiple attempts to save data model without causing disk saves on every frame.
    /// ATTENTION: This will save to disk always. Use SaveModelToDisk(float second) if you want it to be called later.
    /// </summary>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public void SaveModelToDisk<T>()
    {
        // Uses the negative delay, so the write happens two ends of frame after the last such call
        // and is not flushed to storage right away. An uncached T is skipped.
        foreach (var key in datamodels.Keys)
        {
            if (key.Equals(typeof(T).Name))
            {
                SaveModelToDisk(datamodels[key],-1);
                break;
            }
        }
    }

    /// <summary>
    /// Same lookup with a caller-chosen delay; 0 means write and flush now.
    /// </summary>
    public void SaveModelToDisk<T>(float second)
    {
        foreach (var key in datamodels.Keys)
        {
            if (key.Equals(typeof(T).Name))
            {
                SaveModelToDisk(datamodels[key], second);
                break;
            }
        }
    }

    public string __ReadModelFromDiskAsXmlString<T>() where T : class
    {
        // Reads only the file form, so on devices, where models live in PlayerPrefs, it returns
        // null unless a file exists at that path.
        var filepath = string.Format(DsFilepathFormat, typeof(T).Name);

        if (File.Exists(filepath))
        {
            return File.ReadAllText(filepath);
        }
        return null;
    }

    public string _ReadAllModelsFromDiskAsXmlString()
    {
        // Returns null while the folder is missing, on devices as well.
        if (!Directory.Exists(DsDirectory))
        {
            return null;
        }

        var files = Directory.GetFiles(DsDirectory);
        string fileTexts = null;

        if (!OGPlatform.IsEditor)
        {
            // On devices only cached models are included, each followed by three newlines; types
            // that are stored but not cached are left out.
            foreach (var key in datamodels.Keys)
            {
                fileTexts += PlayerPrefs.GetString(key) + "\n\n\n";
            }
        }
        else if (files != null)
        {
            // In the editor every file in the folder is joined, with three newlines between files
            // and none after the last.
            foreach (var filepath in files)
            {
                if (fileTexts == null)
                {
                    fileTexts = File.ReadAllText(filepath);
                }
                else
                {
                    var text = File.ReadAllText(filepath);
                    fileTexts = fileTexts + "\n\n\n" + text;
                }
            }
        }
        return fileTexts;
    }

    /// <summary>
    /// PlayerPrefs.DeleteAll removes every key, not only the datastore ones. Init then recreates
    /// GameDb as a fresh default, while objects that other code got from GetModel earlier remain
    /// the old instances and are no longer cached.
    /// </summary>
    public void __DeleteAllModelsFromDisk()
    {
        if (Directory.Exists(DsDirectory))
        {
            Directory.Delete(DsDirectory, true);
        }
        datamodels.Clear();
        PlayerPrefs.DeleteAll();
        Init();
    }

    public void __DeleteModelFromDisk<T>() where T : class
    {
        if (Directory.Exists(DsDirectory))
        {
            var filepath = string.Format(DsFilepathFormat, typeof(T).Name);
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
        }
        // The PlayerPrefs key and the cache entry are removed in every build, so the next
        // GetModel<T> returns a new default instance.
        PlayerPrefs.DeleteKey(typeof(T).Name);
        datamodels.Remove(typeof(T).Name);
    }

    public void _PrintModelFromCache<T>()
    {
        // Prints nothing when T is not cached.
        foreach (var key in datamodels.Keys)
        {
            if (key.Equals(typeof(T).Name))
            {
                var model = datamodels[key];
                OGTechUtil.ConvertObjectToXmlString<T>(model, key, true);
                break;
            }
        }
    }

    #region BACKDOOR

    public void _PrintAllData()
    {
        Debug.Log("[OGDatastore] All Data on disk:\n\n" + _ReadAllModelsFromDiskAsXmlString() + "\n\n");
        TechMgr.Backdoor.SetStatus("Data printed on log. See log.");
    }

    public void _DeleteAllData()
    {
        __DeleteAllModelsFromDisk();
        TechMgr.Backdoor.SetStatus("[OGDatastore] All data reset. Please restart app.");
    }

    public void _DeleteAllDataAndInitGameMgr()
    {
        __DeleteAllModelsFromDisk();
        GameMgr.Instance.Init();
        TechMgr.Backdoor.SetStatus("[OGDatastore] All data reset. Init GameMgr.");
    }

    /// <summary>
    /// The reset button is wired to the variant that also calls GameMgr.Instance.Init, not to
    /// _DeleteAllData.
    /// </summary>
    public override void _RegisterBackdoor()
    {
        TechMgr.Backdoor.AddTitle("[ OGDatastore ]");

        TechMgr.Backdoor.AddButton("Enable/Disable Logs",
            delegate
            {
                m_logEnabled = !m_logEnabled;
                TechMgr.Backdoor.SetStatus("Datastore Log Enabled = " + m_logEnabled);
            });

        TechMgr.Backdoor.AddButton("Save all models to disk", SaveAllModelsToDisk);
        TechMgr.Backdoor.AddButton("Print all Db", _PrintAllData);
        TechMgr.Backdoor.AddSpacing();
        TechMgr.Backdoor.AddButton("Reset all Data", _DeleteAllDataAndInitGameMgr);
    }

    #endregion

    #region Counter

    /// <summary>
    /// Session counter for number of times writing to disk.
    /// </summary>
    private int m_writeToDiskCount;

    #endregion

    /// <summary>
    /// Pausing writes all cached models and flushes PlayerPrefs, bypassing the throttle. The
    /// statistics report appears only above 50 writes, and the counter resets only while logging is
    /// enabled, so with logging off it keeps counting across pauses.
    /// </summary>
    public override void _OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveAllModelsToDisk();
            PlayerPrefs.Save();

            if (m_logEnabled)
            {
                if (m_writeToDiskCount > 50)
                {
                    Debug.LogFormat(
                        "[OGDatastore] Session WriteToDiskCount = [ {0} ] times\n" +
                        "(If this number is too large, write to disk might be called too many times.)\n" +
                        "\nLongest disk Access: Time=[ {1:0}ms ], Model=[ {2} ], Access=[ {3} ]\n"
                        , m_writeToDiskCount, m_maxDiskAccessTimeInMs, m_maxDiskAccessModelName, m_maxDiskAccessIsWrite == false ? "read" : "write");
                }
                m_writeToDiskCount = 0;
            }
        }
    }
}
