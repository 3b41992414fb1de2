/*
 * Holds the app's build-wide settings as static members: identity strings, frame rate and
 * orientation, switches for each tech module, the local server and geo-lookup endpoints, SDK
 * identifiers and the rate-us texts. Plain fields can be read and changed at runtime. The members
 * backed by environment variables are properties that read the variable again on every access, so
 * a changed variable takes effect on the next read. BundleID holds the Android package name until
 * SetPlatformValues runs.
 */
using System;
using UnityEngine;

public static class OGKey
{
    #region App
    public static string Sku = "knifeshot";
    public static string AppVersion = "1.0.0";
    public static string AndroidBuildNumber = "1";
    public static string IOSBuildNumber = "1";

    public static string AndroidPackageName = "com.rentelor.knifeshot";
    public static string IOSBundleID = "com.rentelor.knifeshot";
    /// <summary>
    /// On iOS, SetPlatformValues replaces this with IOSBundleID.
    /// </summary>
    public static string BundleID = AndroidPackageName;
    public static string IOSAppID = "1400000000";
    public static string AppStoreTitle = "Knife Shot";
    public static string AppShortNameOnDevice = "Knife Shot";
    public static string DeepLinkScheme = "knifeshot";
    public static string DeepLinkSchemeIOS9Index = "knifeshot9";

    public static int GameFps = 60;
    public static bool IsPortrait = true;
    public static bool IsDevMode { get { return Environment.GetEnvironmentVariable("OG_DEV_MODE") == "1"; } } // a dev build (env OG_DEV_MODE=1)
    #endregion

    #region Tech switches
    public static bool EnableAllTech = true;
    public static bool EnableTechLogs = false;

    public static bool EnableOGAd = true;
    public static bool EnableOGCloudData = true;
    public static bool EnableOGCrossSell = true;
    public static bool EnableOGGeoip = true;
    public static bool EnableOGBilling = true;
    public static bool EnableOGPromotion = true;
    public static bool EnableOGAnalytics = true;
    public static bool EnableOGTuner = true;
    public static bool EnableOGRateUs = true;
    public static bool EnableOGFacebook = true;
    public static bool EnableOGGoogleAnalytics = true;
    public static bool EnableOGCrashlytics = true;
    public static bool EnableOGLeaderboard = true;
    public static bool EnableOGDatastoreCountLog = false;
    #endregion

    #region OGDatastore
    // Saves the models as XML instead of JSON (env OG_DATASTORE_XML=true|1).
    public static bool OGDatastoreSaveAsXml
    {
        get
        {
            string value = Environment.GetEnvironmentVariable("OG_DATASTORE_XML");
            // Only "1" or a case-insensitive "true" selects XML; an unset variable, "0" or "yes"
            // keeps JSON.
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
    #endregion

    #region OGServer
    public const int OGServerDefaultPort = 8642;

    // Port of the OGServer on this machine (env OG_SERVER_PORT).
    public static int OGServerPort
    {
        get
        {
            int port;
            // TryParse fails on a missing or non-numeric value, and the > 0 check drops zero and
            // negatives; e.g. "9000" gives 9000, while "0" or "abc" give OGServerDefaultPort.
            if (int.TryParse(Environment.GetEnvironmentVariable("OG_SERVER_PORT"), out port) && port > 0)
                return port;
            return OGServerDefaultPort;
        }
    }

    static string OGServerHost
    {
        // The port is read again on every call, so every address built from this host follows the
        // current OG_SERVER_PORT.
        get { return "http://127.0.0.1:" + OGServerPort; }
    }

    public static string OGServerApiPath
    {
        get { return OGServerHost + "/api"; }
    }

    public static string OGServerApiKey
    {
        get { return EnvOrDefault("OG_SERVER_API_KEY", "og-knife-api-key"); }
    }

    /// <summary>
    /// Builds the same address as OGServerApiPath.
    /// </summary>
    public static string OGRemoteServerPath
    {
        get { return OGServerHost + "/api"; }
    }

    /// <summary>
    /// Reads Sku on each access, so a change to Sku at runtime shows here too.
    /// </summary>
    public static string OGRemoteSku
    {
        get { return Sku; }
    }

    public static string OGCrossSellPriorityKey = "knife";

    public static string OGGeoipUrl
    {
        get { return OGServerHost + "/geoip/v2.1/country/me"; }
    }

    public static string OGGeoipUserID
    {
        get { return EnvOrDefault("OG_GEOIP_USER_ID", "100001"); }
    }

    public static string OGGeoipLicenseKey
    {
        get { return EnvOrDefault("OG_GEOIP_LICENSE_KEY", "og-knife-geoip-key"); }
    }
    #endregion

    #region SDK
    public static string OGAdAppLovinSDKKey = "knifeshot-applovin-sdk-key";
    public static string FacebookAppID = "180000000000001";
    #endregion

    #region OGRateUs ({0} = Remote.Config.OGRateUsIncentCoins)
    public static string OGRateUsAskTitleIncent = "Enjoying Knife Shot?";
    /// <summary>
    /// The {0} must be filled through string.Format with the coin count before the text is shown.
    /// </summary>
    public static string OGRateUsAskMessageIncent = "Rate us 5 stars and get {0} coins for free!";
    public static string OGRateUsThankTitleIncent = "Thank You!";
    public static string OGRateUsThankMessageIncent = "Thanks for rating us! Here are your {0} coins!";

    public static string OGRateUsAskTitleNonIncent = "Enjoying Knife Shot?";
    public static string OGRateUsAskMessageNonIncent = "Please rate us 5 stars! Your support keeps the knives flying.";
    public static string OGRateUsThankTitleNonIncent = "Thank You!";
    public static string OGRateUsThankMessageNonIncent = "Thanks for rating us!";

    public static string OGRateUsAskTitleNon5Star = "Like Knife Shot?";
    public static string OGRateUsAskMessageNon5Star = "Would you tell us what you think in a review?";
    public static string OGRateUsThankTitleNon5Star = "Thank You!";
    public static string OGRateUsThankMessageNon5Star = "Thanks for your review!";
    #endregion

    // Fills the values that differ between the Android and the iOS build.
    public static void SetPlatformValues()
    {
        // Only the iOS player gets the iOS ID; every other platform value, the editor included,
        // keeps the Android package name.
        BundleID = OGPlatform.IsIOS ? IOSBundleID : AndroidPackageName;
    }

    static string EnvOrDefault(string name, string defaultValue)
    {
        string value = Environment.GetEnvironmentVariable(name);
        // An empty value counts as unset, so a variable set to "" still yields the default.
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
}
