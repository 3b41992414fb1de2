/*
 * Wraps Firebase Analytics as a plugin whose methods all depend on one stored dependency status.
 * Init, gated by two OGKey flags, starts an asynchronous Firebase dependency check and writes the
 * result into that field. Until the check reports Available, every public wrapper drops its call
 * and at most writes a log line. On success Init enables collection, sets the user id, optionally
 * sets a country property from geoip detection, and logs a first-open event on the first session.
 * _RegisterBackdoor adds debug buttons that call FirebaseAnalytics directly, without checking the
 * status.
 */
using Firebase;
using Firebase.Analytics;
using Firebase.Extensions;
using System.Threading.Tasks;
using UnityEngine;

public class OGGoogleAnalytics : BasePlugin, IOGGoogleAnalytics
{
    /// <summary>
    /// Starts at UnavailableOther so IsAvailable is false and the wrappers do nothing until the
    /// check in Init completes. It also keeps this value when Init returns early because of the
    /// flags.
    /// </summary>
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    public OGGoogleAnalytics() { }

    public bool IsAvailable
    {
        get { return dependencyStatus == DependencyStatus.Available; }
    }

    public override void Init()
    {
        // Both flags must be on; otherwise the dependency check never starts and the status stays
        // UnavailableOther for the life of the object.
        if (!OGKey.EnableAllTech || !OGKey.EnableOGGoogleAnalytics)
            return;

        // ContinueWithOnMainThread runs the callback on Unity's main thread, so the status write
        // and the Debug and Firebase calls below happen there rather than on a task thread.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(delegate (Task<DependencyStatus> task) {
            dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available)
            {
                if (LogEnabled)
                    Debug.Log("Enabling data collection.");
                // Collection is switched on here; SetAnalyticsEnable can turn it off again later.
                FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

                if (LogEnabled)
                    Debug.Log("Set User Property");
                FirebaseAnalytics.SetUserId(TechMgr.Analytics.m_autoDb.userGuid);

                // The country property is written later, when the geoip callback fires, and takes
                // iso_code as given; the backdoor status text is updated at the same moment.
                if (OGKey.EnableOGGeoip)
                {
                    // Detect Country.
                    TechMgr.Geoip.DetectCountry((bool isDetectSuccess, string iso_code, string geoname_id, GeoipData.Names names) =>
                    {
                        TechMgr.Backdoor.SetStatus("Detect Done");
                        FirebaseAnalytics.SetUserProperty("country", iso_code);
                    });
                }

                // log The first time open app.
                if (TechMgr.Stats.db.numOfSessions == 1)
                {
                    if (LogEnabled)
                        Debug.Log("First App Open");
                    // Fires only while the session counter is exactly 1. The DateTime parameter is
                    // the first-active date formatted with ToLongDateString, so it carries no time
                    // of day and follows the current culture's format.
                    FirebaseAnalytics.LogEvent(
                      "App_First_Open",
                      "DateTime",
                      TechMgr.Stats.db.dateTimeFirstActive.ToLongDateString());
                }
            }
            else
            {
                // On any status other than Available only an optional error log is written and
                // nothing retries, so the wrappers stay inactive.
                if (LogEnabled)
                    Debug.LogError(System.String.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            }
        });
    }

    public void SetAnalyticsEnable(bool isEnable)
    {
        // Calls made before the asynchronous check succeeds are dropped, not queued; the same
        // guard appears in each wrapper below.
        if (dependencyStatus != DependencyStatus.Available)
        {
            if (LogEnabled)
                Debug.Log("Dependency status is not available");
            return;
        }
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(isEnable);
    }

    /// <summary>
    /// This feature is currently supported in the following SDK platforms:
    /// - Apple: Available
    /// - Android: Available with Google Play services 9.8.0 or newer SDK.
    /// 
    /// Sets the current screen name, which specified in the set_current_screen 
    /// parameters, that are associated with all subsequent user engagement events 
    /// that occur while this activity is in the foreground.
    /// </summary>
    public void SetCurrentScreen(string currentScreenName, string currentClassName)
    {
        if (dependencyStatus != DependencyStatus.Available)
        {
            if (LogEnabled)
                Debug.Log("Dependency status is not available");
            return;
        }
        FirebaseAnalytics.SetCurrentScreen(currentScreenName, currentClassName);
    }

    public void SetUserId(string userId)
    {
        if (dependencyStatus != DependencyStatus.Available)
        {
            if (LogEnabled)
                Debug.Log("Dependency status is not available");
            return;
        }
        FirebaseAnalytics.SetUserId(userId);
    }

    public void SetUserProperty(string propertyName, string propertyValue)
    {
        if (dependencyStatus != DependencyStatus.Available)
        {
            if (LogEnabled)
                Debug.Log("Dependency status is not available");
            return;
        }
        FirebaseAnalytics.SetUserProperty(propertyName, propertyValue);
    }

    public void LogEmptyEvent(string eventName)
    {
        if (dependencyStatus != DependencyStatus.Available)
        {
            if (LogEnabled)
                Debug.Log("Dependency status is not available");
            return;
        }
        FirebaseAnalytics.LogEvent(eventName);
    }

    public void LogIntParameterEvent(string eventName, string parameterName, int parameterValue)
    {
        if (dependencyStatus != DependencyStatus.Available)
        {
            if (LogEnabled)
                Debug.Log("Dependency status is not available");
            return;
        }
        FirebaseAnalytics.LogEvent(eventName, parameterName, parameterValue);
    }

    public void LogFloatParameterEvent(string eventName, string parameterName, float parameterValue)
    {
        if (dependencyStatus != DependencyStatus.Available)
        {
            if (LogEnabled)
                Debug.Log("Dependency status is not available");
            return;
        }
        FirebaseAnalytics.LogEvent(eventName, parameterName, parameterValue);
    }

    public override void _RegisterBackdoor()
    {
        // Same gate as Init, so the debug buttons exist only when the plugin can start.
        if (!OGKey.EnableAllTech || !OGKey.EnableOGGoogleAnalytics)
            return;

        TechMgr.Backdoor.AddButton("Enable/Disable Logs", () =>
        {
            // Flips m_logEnabled for the whole plugin.
            m_logEnabled = !m_logEnabled;
        });
        TechMgr.Backdoor.AddSpacing();

        // --------------------------------------------------
        // Regist a button for send log onclick.
        // --------------------------------------------------
        TechMgr.Backdoor.AddTitle("[ OGGoogleAnalytics ]");
        TechMgr.Backdoor.AddButton("Log Empty Event", () =>
        {
            FirebaseAnalytics.LogEvent("Backdoor Test");
        });
        TechMgr.Backdoor.AddButton("Set user ID", () =>
        {
            // The entered text is applied only when it is non-empty, so a blank entry leaves the
            // user id unchanged.
            TechMgr.NativeHelper.OpenKeyboard(
                 "Enter user ID"
                , (string text) => { if (!string.IsNullOrEmpty(text)) FirebaseAnalytics.SetUserId(text); }
                , TouchScreenKeyboardType.Default, true
            );
        });
        TechMgr.Backdoor.AddButton("Set user Property", () =>
        {
            FirebaseAnalytics.SetUserProperty("favorite_food", "orangenose");
        });
    }
}
