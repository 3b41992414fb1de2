/*
 * Tracks usage statistics in an OGStatsDb model from the Datastore. Init updates days installed,
 * the list of app versions opened, the session count and a persistent user GUID, then starts a
 * per-frame timer. The timer adds unscaled frame time to the stored total and the session, and
 * fires the per-second and per-minute delegates when the whole-number totals pass the last values
 * recorded, saving the model each new minute. Pause and resume update days active and reset the
 * session clock. A one-time remote config handler decides whether this user falls in the analytics
 * sample.
 */
using System.Collections;
using System.Collections.Generic;
using Firebase;
using Firebase.Extensions;
using Firebase.Analytics;
using Facebook.Unity;
using UnityEngine;
using System.Linq;
using System;

public class OGStats : BasePlugin, IOGStats
{
    bool m_isInit;

    OGStatsDb _db; 

    //Keep Track of this because we need to reset it if it expires
    float sessionTimeInSeconds; // Hold the last time it was counted
    bool isAppPaused;

    public bool canShowMemory;
    public bool canShowFps;

    public OnEveryMinuteDelegate onEveryMinuteDelegate { get; set; }
    public OnEverySecondDelegate onEverySecondDelegate { get; set; }

    //*************************
    public override void Init()
    {
        // Days installed counts UTC calendar dates, so a first activity late on one day and a
        // launch early the next gives 1.
        _db = TechMgr.Datastore.GetModel<OGStatsDb>();

        // ************ Days Installed ************
        _db.numOfDaysInstalled = (DateTime.UtcNow.Date - _db.dateTimeFirstActive.Date).Days;

        // ************ Days Active ************
        if (_db.numOfDaysActive < 0)
            _db.numOfDaysActive = 0;

        //*We get the app versions opened
        if (String.IsNullOrEmpty(_db.appVersionsOpened))
        {
            // The versions list is one comma-separated string.
            _db.appVersionsOpened = OGKey.AppVersion;
        }
        else
        {
            // This is a substring search over the whole string, so a version contained inside an
            // entry already listed is not appended.
            if (!_db.appVersionsOpened.Contains(OGKey.AppVersion))
                _db.appVersionsOpened += "," + OGKey.AppVersion;
        }

        //Session count
        _db.numOfSessions += 1;

        //****************
        if (String.IsNullOrEmpty(_db.userGuid))
            _db.userGuid = Guid.NewGuid().ToString();

        // Start Timer
        m_isInit = true;
        // Starting by name lets StopCoroutine("TimerEnumerator") end the loop; otherwise it runs
        // until the object is disabled or destroyed.
        StartCoroutine("TimerEnumerator");

        Application.targetFrameRate = OGKey.GameFps;

        if (gameObject.GetComponent<OGStatsOnGUI>() == null)
        {
            gameObject.AddComponent(typeof(OGStatsOnGUI));
        }
        // The overlay component is added if absent and starts disabled, and ShowFPS and ShowMemory
        // turn it on.
        gameObject.GetComponent<OGStatsOnGUI>().enabled = false;

        // ************* Remote Config Update ***************
        TechMgr.Remote.onRemoteConfigRefreshedDelegate -= OGStats_onRemoteConfigRefreshedDelegate;
        // Removing first keeps a single subscription if Init runs more than once, and the handler
        // also detaches itself after its first call.
        TechMgr.Remote.onRemoteConfigRefreshedDelegate += OGStats_onRemoteConfigRefreshedDelegate;
    }

    IEnumerator TimerEnumerator()
    {
        while(true)
        {
            if(_db != null)
            {
               
                // Unscaled delta time keeps counting while Time.timeScale is 0, so slowed or
                // paused gameplay still adds time.
                _db.appTimeInSeconds += Time.unscaledDeltaTime;
                sessionTimeInSeconds += Time.unscaledDeltaTime;

                // ******* Send Callback every second ********
                if(AccumAppTimeInSeconds > TechMgr.Stats.db.lastCallbackSecond)
                {
                    // Whole seconds are compared with the value stored in TechMgr.Stats.db, so a
                    // frame gives at most one callback. For example, a frame going from 10.9 to
                    // 13.1 seconds reports 13 once, and 11 and 12 get no callback.
                    TechMgr.Stats.db.lastCallbackSecond = AccumAppTimeInSeconds;

                    if (onEverySecondDelegate != null)
                        onEverySecondDelegate(AccumAppTimeInSeconds);
                }

                // ******* Send Callback every minute ********
                if(AccumAppTimeInMinutes > TechMgr.Stats.db.lastCallbackMinute)
                {
                    TechMgr.Stats.db.lastCallbackMinute = AccumAppTimeInMinutes;

                    if (onEveryMinuteDelegate != null)
                        onEveryMinuteDelegate(AccumAppTimeInMinutes);
                    
                    
                    
                    // Saving only when the minute changes limits disk writes to about one a
                    // minute.
                    TechMgr.Datastore.SaveModelToDisk<OGStatsDb>();
                }
            }

            yield return null;
        }
    }

    public void PrintStats()
    {
        Debug.LogFormat("Printing OGStats...\n\n" +
            "========== OGSTATS - APP STATS ==========\n\n" +
            "accumAppTimeInSeconds=[ {0} seconds ]\n" +
            "accumAppTimeInMinutes=[ {1} minutes ]\n" +
            "numOfDaysInstalled=[ {2} days ]\n" +
            "numOfDaysActive=[ {3} days ]\n\n" +
            
            "========== OGSTATS - Game Stats ========== \n\n" +
            "{4}\n\n\n", Mathf.FloorToInt(_db.appTimeInSeconds), _db.accumAppTimeInMinutes, _db.numOfDaysInstalled, _db.numOfDaysActive, OGTechUtil.ConvertObjectToXmlString<OGStatsDb>(_db));

        //Done
        TechMgr.Backdoor.SetStatus("OGStats printed on log. See log.");
    }

    // *********** getters **********
    public OGStatsDb db { get { return _db; } }

    //Time
    //Session Time
    public float AppTimeInSeconds
    {
        get { return _db.appTimeInSeconds; }
    }
    public int CurrentSessionTimeInSeconds
    {
        // Values are floored, so 119.9 seconds reads as 119 here and as 1 in
        // CurrentSessionTimeInMinutes.
        get { return Mathf.FloorToInt(sessionTimeInSeconds); }
    }
    public int CurrentSessionTimeInMinutes
    {
        get { return Mathf.FloorToInt(sessionTimeInSeconds / 60f); }
    }

    //Accumulated for all sessions
    public int AccumAppTimeInSeconds
    {
        get { return Mathf.FloorToInt(_db.appTimeInSeconds); }
    }

    public int AccumAppTimeInMinutes
    {
        get { return Mathf.FloorToInt(_db.appTimeInSeconds / 60f); }
    }

    //*************************


    public override void _OnApplicationPause(bool pauseStatus)
    {
        // Pause events that arrive before Init are ignored, since _db is not loaded yet.
        if (m_isInit == false)
            return;

        isAppPaused = pauseStatus;

        // Returning from application
        if (isAppPaused == false)
        {
            // Reset the session time
            sessionTimeInSeconds = 0f;
            if (_db != null)
            {
                // A day counts as active when the resume falls on a later UTC date than the last
                // pause. dateTimeLastActive is written only on pause.
                var isNewActiveDay = System.DateTime.UtcNow.Date > _db.dateTimeLastActive.Date;
                if (isNewActiveDay)
                    _db.numOfDaysActive++;
            }
        }
        else
        {
            if (_db != null)
                _db.dateTimeLastActive = System.DateTime.UtcNow;
        }
    }

    public void _PrintOGkey()
    {
        Debug.Log(OGKeyUtil.PrintOGKey());

        //Done
        TechMgr.Backdoor.SetStatus("OG Constants printed on log. See log.");
    }

    public override void _RegisterBackdoor()
    {
        TechMgr.Backdoor.AddTitle("[ OGStats ]");
        TechMgr.Backdoor.AddButton("Enable/Disable Logs", () =>
        {
            m_logEnabled = !m_logEnabled;
            TechMgr.Backdoor.SetStatus("Stats Log Enabled = " + m_logEnabled);
        });

        TechMgr.Backdoor.AddButton("Print OGKey", _PrintOGkey);
        TechMgr.Backdoor.AddButton("Print OGStats", PrintStats);
        TechMgr.Backdoor.AddSpacing();
        TechMgr.Backdoor.AddButton("Show/Hide FPS", ShowFPS);
        TechMgr.Backdoor.AddButton("Show/Hide Memory", ShowMemory);
        TechMgr.Backdoor.AddButton("Change Color", ChangeColor);
    }
    public void ShowFPS()
    {
        // Resets the overlay's update timestamp, and the overlay stays enabled while either the
        // FPS or the memory display is on.
        OGStatsOnGUI.m_LastUpdateShowTime = Time.realtimeSinceStartup;
        canShowFps = !canShowFps;
        gameObject.GetComponent<OGStatsOnGUI>().enabled = canShowFps || canShowMemory;

    }

    public void ShowMemory()
    {
        if (!OGPlatform.IsEditor && OGPlatform.IsAndroid)
        {
            // On Android outside the editor, this also starts or stops a once-per-second Refresh
            // call. It reads the flag before the flag flips, so Refresh starts when memory display
            // is turned on.
            if (!canShowMemory)
                GetComponent<OGStatsOnGUI>().InvokeRepeating("Refresh", 0, 1);
            else
                GetComponent<OGStatsOnGUI>().CancelInvoke("Refresh");
        }
        canShowMemory = !canShowMemory;

        gameObject.GetComponent<OGStatsOnGUI>().enabled = canShowFps || canShowMemory;
    }

    public void ChangeColor()
    {
        // Any colour other than black is switched to black.
        if (OGStatsOnGUI.guiStyle.normal.textColor == Color.black)
            OGStatsOnGUI.guiStyle.normal.textColor = Color.white;
        else
            OGStatsOnGUI.guiStyle.normal.textColor = Color.black;
    }


    public void OGStats_onRemoteConfigRefreshedDelegate(bool isNewVersion)
    {
        // Float Random.Range can return both 0 and 100, so a probability of 100 always samples,
        // and 10 takes roughly one user in ten.
        float samplingNumber = UnityEngine.Random.Range(0f, 100f);

        if (!_db.isUserAlreadyBeSampled && samplingNumber <= TechMgr.Remote.Config.OGAnalyticsSamplingProbability)
        {
            _db.isUserInSampleRange = true;
        }

        if (OGKey.EnableTechLogs)
        {
            Debug.Log("samplingNumber : " + samplingNumber
                + "\nOGAnalyticsSamplingProbability : " + TechMgr.Remote.Config.OGAnalyticsSamplingProbability
                + "\nisSamplingUserWhenFullLaunch : " + _db.isUserInSampleRange);
        }
        // The user is marked as sampled whether or not the draw succeeded, so each user draws at
        // most once across launches and keeps the first result.
        _db.isUserAlreadyBeSampled = true;

        // Saving right away makes the one-time draw persist even if the app closes before the next
        // minute save.
        TechMgr.Datastore.SaveModelToDisk<OGStatsDb>();

        //Remove anyway it is already heavy sampled us
        TechMgr.Remote.onRemoteConfigRefreshedDelegate -= OGStats_onRemoteConfigRefreshedDelegate;
    }
}
