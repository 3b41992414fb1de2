// Values the OGServer can change without a new build; new RemoteConfig() holds the local defaults.
public class RemoteConfig
{
    // Version
    public string ConfigSource = OGRemote.ConfigSourceLocal;
    /// <summary>
    /// The local source with version 0 marks the built-in defaults. A download compares its source
    /// and version against the held config to decide whether it is new.
    /// </summary>
    public int ConfigVersion = 0;
    public bool InReview = false;
    public bool InReviewNewAppIOS = false;

    // OG Tech
    public int OGRemoteConfigRefreshRateInHours = 4;
    public int OGCrossSellDownloadConfigOnlyAfterXHours = 4;
    public int OGCrossSellHomeShowInterval = 3;
    public float OGCrossSellInterstitialShowProbability = 30f;
    public float OGAnalyticsSamplingProbability = 100f;

    // Ads
    public int AdBannerShowFromStageNum = 3;
    public int AdInterstitialShowFromStageNum = 5;
    public string AdInterstitialShowLogic = "3,30,2,60,1,90";
    public int AdVideoWatchLimitPerDay = 10;
    public int AdFruitShowLimitPerDay = 3;

    // Rate Us
    public int OGRateUsIncentCoins = 50;
    public int OGRateUsMaxNumOfFeedbackPrompt = 1;
    public string OGRateUsMode = "Incent";
    public string OGRateUsShowInAppTimeMinuteList = "8,16,24";

    // Share
    public int ShareShowFromStageNum = 5;
    public string ShareLink_Android = "https://play.google.com/store/apps/details?id=com.rentelor.knifeshot";

    // Store
    public int StoreBasePrice = 100;
}
