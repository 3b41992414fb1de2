/*
 * Builds every engine plug-in as a component on its own child object, then starts them from Init:
 * core plug-ins unconditionally, the others only when OGKey enables all tech and that plug-in's
 * own flag. Each plug-in is kept both in the Plugins list, which drives log setup, backdoor
 * buttons and pause forwarding, and in a static field behind a static property. Those properties
 * therefore stay null until Init has run, and OGRoot calls Init ahead of GameMgr's Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TechMgr : Singleton<TechMgr>
{
    /// <summary>
    /// Plug-ins in the order AddPlugin created them; Init, the backdoor button pass and pause
    /// forwarding all walk this list in that order.
    /// </summary>
    private List<BasePlugin> Plugins;

    /// <summary>
    /// Private so no other class can construct it with new; OGRoot reaches the instance through
    /// Singleton&lt;TechMgr&gt;.Instance.
    /// </summary>
    private TechMgr()
    {

    }
    #region public
    public void Init()
    {
        CheckUnityVersion();

        // Runs before any plug-in is created and before any OGKey flag below is read.
        OGKey.SetPlatformValues();

        // Must exist before the first AddPlugin call, which appends to it.
        Plugins = new List<BasePlugin>();

        _Tuner = AddPlugin<OGTuner>();

        // Passing true marks a core plug-in; Datastore, Stats, Remote, Backdoor and NativeHelper
        // are the core ones and are initialized without checking any enable flag.
        _datastore = AddPlugin<OGDatastore>(true);

        _stats = AddPlugin<OGStats>(true);
        _remote = AddPlugin<OGRemote>(true);
        _analytics = AddPlugin<OGAnalytics>();
        _googleAnalytics = AddPlugin<OGGoogleAnalytics>();
        _backdoor = AddPlugin<OGBackdoor>(true);
        _nativeHelper = AddPlugin<OGNativeHelper>(true);
        _ad = AddPlugin<OGAd>();
        _crashlytics = AddPlugin<OGCrashlytics>();
        _cloudData = AddPlugin<NOGCloudData.OGCloudData>();
        _crossSell = AddPlugin<OGCrossSell>();
        _geoip = AddPlugin<OGGeoip>();
        _billing = AddPlugin<OGBilling>();
        _promotion = AddPlugin<OGPromotion>();
        _rateUs = AddPlugin<OGRateUs>();
        _facebook = AddPlugin<OGFacebook>();        
        _leaderboard = AddPlugin<OGLeaderboard>();

        // Every plug-in gets the log flag, but only core ones are initialized here, in list order:
        // Datastore, Stats, Remote, Backdoor, NativeHelper.
        foreach (BasePlugin p in Plugins)
        {
            p.LogEnabled = OGKey.EnableTechLogs;

            if (p.IsCorePlugin)
            {
                InitPlugin(p);
            }
        }

        // Optional plug-ins need both the master switch and their own flag; with EnableAllTech
        // false none of them is initialized and AppLovin is not started, though their components
        // still exist.
        if (OGKey.EnableAllTech)
        {
            if (OGKey.EnableOGAd)
            {
                InitPlugin(_ad);
            }

            if (OGKey.EnableOGCloudData)
            {
                InitPlugin(_cloudData);
            }

            if (OGKey.EnableOGCrossSell)
            {
                InitPlugin(_crossSell);
            }

            if (OGKey.EnableOGGeoip)
            {
                InitPlugin(_geoip);
            }

            if (OGKey.EnableOGBilling)
            {
                InitPlugin(_billing);
            }

            if (OGKey.EnableOGPromotion)
            {
                InitPlugin(_promotion);
            }

            if (OGKey.EnableOGAnalytics)
            {
                InitPlugin(_analytics);
            }

            if (OGKey.EnableOGTuner)
            {
                InitPlugin(_Tuner);
            }

            if (OGKey.EnableOGRateUs)
            {
                InitPlugin(_rateUs);
            }

            if (OGKey.EnableOGFacebook)
            {
                InitPlugin(_facebook);
            }

            if (OGKey.EnableOGGoogleAnalytics)
            {
                InitPlugin(_googleAnalytics);
            }

            if (OGKey.EnableOGCrashlytics)
            {
                InitPlugin(_crashlytics);
            }

            if (OGKey.EnableOGLeaderboard)
            {
                InitPlugin(_leaderboard);
            }

            // AppLovin is started only when an SDK key is set; a null or empty key skips it.
            if (!String.IsNullOrEmpty(OGKey.OGAdAppLovinSDKKey))
            {
                AppLovin.InitializeSdk();
            }
        }

        // Backdoor setup runs whatever the enable flags are.
        _backdoor.SetKnobPosition(BackdoorKnobPosition.TopRight);
        _backdoor.SetKnobTextColor(Color.black);
        // Multicast handlers run in subscription order, so GameMgr's handler fires before the
        // plug-ins register their backdoor buttons.
        _backdoor.onBackdoorAuthorizedDelegate += Singleton<GameMgr>.Instance.OnBackdoorAuthorizedDelegate;
        _backdoor.onBackdoorAuthorizedDelegate += OGBackdoor_PopulateBackdoorButtons;
    }
    #endregion

    #region private
    void CheckUnityVersion()
    {
    }

    /// <summary>
    /// Runs on backdoor authorization and asks every plug-in in the list, whether initialized or
    /// not, to register its buttons.
    /// </summary>
    private void OGBackdoor_PopulateBackdoorButtons()
    {
        foreach (BasePlugin iPlugin in Plugins)
        {
            iPlugin._RegisterBackdoor();
        }
    }

    /// <summary>
    /// Forwards the pause state to each plug-in exactly once: Stats, CloudData and NativeHelper
    /// first, every other plug-in in list order next, then Analytics and Datastore last.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        Stats._OnApplicationPause(pauseStatus);
        CloudData._OnApplicationPause(pauseStatus);
        NativeHelper._OnApplicationPause(pauseStatus);

        foreach (var mod in Plugins)
        {
            // Skips the five plug-ins handled by the explicit calls before and after this loop, so
            // none of them receives the event twice.
            if (mod != Stats && mod != Analytics && mod != Datastore && mod != CloudData && mod != NativeHelper)
            {
                mod._OnApplicationPause(pauseStatus);
            }
        }
        Analytics._OnApplicationPause(pauseStatus);
        Datastore._OnApplicationPause(pauseStatus);
    }

    /// <summary>
    /// Catches any exception from a plug-in's Init and logs it with the plug-in's type name, so one
    /// failing plug-in does not stop the remaining ones from being initialized.
    /// </summary>
    void InitPlugin(BasePlugin plugin)
    {
        try
        {
            plugin.Init();
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("Exception caught({0}): {1}", plugin.GetType().Name, e.ToString());
        }
    }

    /// <summary>
    /// Creates a child GameObject under this manager, adds the plug-in component to it and records
    /// it in Plugins; for example AddPlugin&lt;OGStats&gt;(true) yields a child named "~OGStats"
    /// with IsCorePlugin set.
    /// </summary>
    T AddPlugin<T>(bool isCorePlugin = false) where T : BasePlugin
    {
        GameObject obj = new GameObject();
        obj.name = string.Format("~{0}", typeof(T).Name);
        obj.transform.SetParent(gameObject.transform);
        T mod = (T)obj.AddComponent(typeof(T));

        mod.IsCorePlugin = isCorePlugin;

        Plugins.Add(mod);

        return mod;
    }
    #endregion

    #region properties
    /// <summary>
    /// These getters return the static fields that Init fills through AddPlugin, so each one
    /// returns null until Init has run.
    /// </summary>
    public static OGNativeHelper NativeHelper
    {
        get
        {
            return _nativeHelper;
        }
    }

    public static OGBackdoor Backdoor
    {
        get
        {
            return _backdoor;
        }
    }

    public static OGDatastore Datastore
    {
        get
        {
            return _datastore;
        }
    }

    public static OGRemote Remote
    {
        get
        {
            return _remote;
        }
    }

    public static OGAd Ad
    {
        get
        {
            return _ad;
        }
    }

    public static OGStats Stats
    {
        get
        {
            return _stats;
        }
    }

    public static NOGCloudData.OGCloudData CloudData
    {
        get
        {
            return _cloudData;
        }
    }

    public static OGCrossSell CrossSell
    {
        get
        {
            return _crossSell;
        }
    }

    public static OGFacebook Facebook
    {
        get
        {
            return _facebook;
        }
    }

    public static OGGeoip Geoip
    {
        get
        {
            return _geoip;
        }
    }

    public static OGGoogleAnalytics Googleanalytics
    {
        get
        {
            return _googleAnalytics;
        }
    }

    public static OGBilling Billing
    {
        get
        {
            return _billing;
        }
    }

    public static OGPromotion Promotion
    {
        get
        {
            return _promotion;
        }
    }

    public static OGAnalytics Analytics
    {
        get
        {
            return _analytics;
        }
    }

    public static OGTuner Tuner
    {
        get
        {
            return _Tuner;
        }
    }

    public static OGRateUs RateUs
    {
        get
        {
            return _rateUs;
        }
    }

    public static OGCrashlytics Crashlytics
    {
        get
        {
            return _crashlytics;
        }
    }

    public static OGLeaderboard Leaderboard
    {
        get
        {
            return _leaderboard;
        }
    }

    // Names of the same plug-ins in older OGEngine builds
    public static OGBilling Iap
    {
        get
        {
            return _billing;
        }
    }

    public static OGFacebook User
    {
        get
        {
            return _facebook;
        }
    }
    #endregion

    #region private data
    #region Constants
    public static readonly string EngineVersion = "10.7.2";
    public static readonly string[] EngineTestedOnUnityVersion = { "2017.3.0f3", "2017.3.1f1" };
    /// <summary>
    /// Joins the prefix and EngineVersion, giving "OGEngine-v10.7.2".
    /// </summary>
    public static readonly string EngineVersionString = "OGEngine-v" + EngineVersion;
    #endregion

    #region Static
    /// <summary>
    /// Static so the properties can be read without an instance; each starts null and is assigned
    /// only in Init.
    /// </summary>
    static OGNativeHelper _nativeHelper = null;
    static OGBackdoor _backdoor = null;
    static OGDatastore _datastore = null;
    static OGRemote _remote = null;
    static OGAd _ad = null;
    static OGStats _stats = null;
    static NOGCloudData.OGCloudData _cloudData = null;
    static OGCrossSell _crossSell = null;
    static OGFacebook _facebook = null;
    static OGGeoip _geoip = null;
    static OGGoogleAnalytics _googleAnalytics = null;
    static OGBilling _billing = null;
    static OGPromotion _promotion = null;
    static OGAnalytics _analytics = null;
    static OGTuner _Tuner = null;
    static OGRateUs _rateUs = null;
    static OGCrashlytics _crashlytics = null;
    static OGLeaderboard _leaderboard = null;
    #endregion
    #endregion
}
