/*
 * Drives the game through the Play helper and checks the OG plug-ins end to end. Each test boots
 * the app, acts through backdoor buttons, typed input or sent messages, and advances frames. It
 * then reads saved models, PlayerPrefs, log lines, and the files the server keeps under its store
 * directory. Relaunch and RelaunchWithoutServer pause and boot again on the same DataPath, so
 * saved data carries into the next start. xUnit builds a new instance per test and calls Dispose
 * after it, which clears the environment variables a test may have set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The OG plug-ins' jobs against the OGServer stand-in: datastore, remote config, country, cloud data, cross-sell, promotion, rate-us.</summary>
public class TechTests : IDisposable
{
    public void Dispose()
    {
        // Cleared after each test so that a bad key or the XML datastore choice does not carry
        // into the next test; OG_SERVER_PORT is not touched here because RelaunchWithoutServer
        // restores it itself.
        Environment.SetEnvironmentVariable("OG_SERVER_API_KEY", null);
        Environment.SetEnvironmentVariable("OG_DATASTORE_XML", null);
    }

    // the phone sent to the background, then the app started again on the same data
    static void Relaunch(bool toGame = true)
    {
        // The pause comes first, as a real backgrounding would. Booting with the existing DataPath
        // keeps the saved data, and toGame false lets the start stop at the home screen, which the
        // cross-sell test relies on.
        Play.Do("pause");
        Play.Boot(Play.DataPath, toGame);
    }

    // what the server stand-in keeps of what it was sent
    static string StoredText(string file)
    {
        var path = Path.Combine(Play.Server.StoreDir, file);
        // A file the server never wrote reads as empty text, so callers can check for absence
        // without catching an exception.
        return File.Exists(path) ? File.ReadAllText(path) : "";
    }

    /// <summary>
    /// Empty text becomes an empty JObject, so indexing a missing key yields null and Redemptions
    /// can fall back to 0.
    /// </summary>
    static JObject Stored(string file) => StoredText(file) == "" ? new JObject() : JObject.Parse(StoredText(file));

    // the client's api_key (the server stand-in took its own when it started)
    static string ClientApiKey
    {
        set
        {
            // Boots first if nothing has started yet, so the server has already taken its key
            // before the variable changes and only the client sees the new one; setting null
            // removes the variable again.
            if (Play.Server == null) Play.Boot();
            Environment.SetEnvironmentVariable("OG_SERVER_API_KEY", value);
        }
    }

    // --- 1. datastore ---

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ModelsAreSavedAndLoadedOnTheNextStart(bool asXml)
    {
        // Null removes the variable, so the false case runs with the default JSON format; the last
        // assertion checks which format actually reached PlayerPrefs.
        Environment.SetEnvironmentVariable("OG_DATASTORE_XML", asXml ? "1" : null);
        Play.Boot();
        string guid = TechMgr.Analytics.m_autoDb.userGuid;

        Relaunch();

        // The first boot makes each count 1 and one relaunch makes it 2; an unchanged userGuid
        // shows the analytics model was loaded, not created anew.
        Assert.Equal(2, Play.Db.appOpenCount);
        Assert.Equal(2, TechMgr.Stats.db.numOfSessions);
        Assert.Equal(guid, TechMgr.Analytics.m_autoDb.userGuid);
        Assert.StartsWith(asXml ? "<?xml" : "{", PlayerPrefs.GetString("GameDb"));
    }

    [Fact]
    public void AnUnreadableModelIsReplacedByANewOne()
    {
        Play.Boot();
        Play.Do("pause");
        var prefs = Play.PrefsFile;
        var json = JObject.Parse(File.ReadAllText(prefs));
        // The stored value is cut short and puts a word where a number belongs, so it cannot be
        // deserialized. The load must log the failure and start a fresh model whose appOpenCount
        // is 1, while the untouched stats model still reaches 2 sessions.
        json["GameDb"] = "{\"appOpenCount\":\"many\"";
        File.WriteAllText(prefs, json.ToString());

        Play.Boot(Play.DataPath);

        Assert.True(Play.Logged("Failed to deserialize DB"));
        Assert.Equal(1, Play.Db.appOpenCount);
        Assert.Equal(2, TechMgr.Stats.db.numOfSessions);
    }

    [Fact]
    public void DeleteAllDataResetsEveryModel()
    {
        Play.Boot();
        Relaunch();
        // Two boots have already raised the counts to 2, and opening the backdoor sets
        // hasOpenedBackdoor before the reset.
        Play.OpenBackdoor("[ OGDatastore ]");

        Play.Press("Reset all Data");
        Relaunch();

        // After the reset and one relaunch the counts read 1, as on a first start, instead of 3.
        Assert.Equal(1, Play.Db.appOpenCount);
        Assert.Equal(1, TechMgr.Stats.db.numOfSessions);
        Assert.False(TechMgr.Analytics.m_autoDb.hasOpenedBackdoor);   // saved by the knob in the frame of the reset
    }

    [Fact]
    public void AGameSaveIsOnDiskWhenTheSystemKillsTheApp()
    {
        Play.StartPlay();
        Play.ClearStage();

        // No pause happens between clearing the stage and booting, so a stage order of 1 can only
        // come from a save made during play.
        Play.Boot(Play.DataPath);   // no pause: the process is gone

        Assert.Equal(1, Play.Db.nowStageOrder);
    }

    [Fact]
    public void AStartOnANewDayCountsAnActiveDay()
    {
        Play.Boot();
        var stats = Play.Saved("OGStatsDb");
        // Moving the last-active time one day back makes the next boot see a new day. The edited
        // model must be written back into the prefs file as a string, the form each model takes
        // there.
        stats["dateTimeLastActive"] = DateTime.UtcNow.AddDays(-1);   // the phone was last used yesterday
        var prefs = JObject.Parse(File.ReadAllText(Play.PrefsFile));
        prefs["OGStatsDb"] = stats.ToString();
        File.WriteAllText(Play.PrefsFile, prefs.ToString());

        Play.Boot(Play.DataPath);

        Assert.Equal(1, TechMgr.Stats.db.numOfDaysActive);
    }

    // --- 2. remote config ---

    static string RemoteConfigFile => Path.Combine(Play.DataPath, "OGRemote", "RemoteConfig.xml");

    [Fact]
    public void RemoteConfigIsDownloadedOnceAndTheGameReadsIt()
    {
        Play.Boot();
        Assert.True(File.Exists(RemoteConfigFile));
        var written = File.GetLastWriteTimeUtc(RemoteConfigFile);

        Relaunch();

        // Equal write times across the relaunch show the second start used the file on disk
        // instead of downloading it again.
        Assert.Equal(written, File.GetLastWriteTimeUtc(RemoteConfigFile));
        Assert.Equal("live", TechMgr.Remote.Config.ConfigSource);
        Assert.Equal(12, TechMgr.Remote.Config.ConfigVersion);
        Assert.Equal("http://share.example/game", TechMgr.Remote.Config.ShareLink_Android); // what the share job posts
        Assert.True(TechMgr.Stats.db.isUserAlreadyBeSampled);                               // a listener of the refresh
    }

    [Fact]
    public void AUserLeftOutOfTheSampleStaysOutAndIsAnsweredWithoutALookup()
    {
        Play.Boot();
        TechMgr.Stats.db.isUserInSampleRange = false;   // the first refresh's roll was over the sampling probability
        // Backdating the file by five hours makes it old enough for the relaunch to download
        // again; Until waits for its write time to come back within the last hour.
        File.SetLastWriteTime(RemoteConfigFile, DateTime.Now.AddHours(-5));

        Relaunch();
        Play.Until(() => File.GetLastWriteTime(RemoteConfigFile) > DateTime.Now.AddHours(-1));

        // The refreshed config keeps the earlier out-of-sample result, and the country lookup then
        // answers failure at once, with no frame passing for a request.
        Assert.False(TechMgr.Stats.db.isUserInSampleRange);
        Play.OpenBackdoor("[ OGGeoip ]");
        Play.Press("Detect Country");
        Assert.True(Play.Logged("DetectCountry isDetectSuccess False"));
    }

    [Fact]
    public void AnOldConfigThatFailsToParseIsReplacedFromTheServer()
    {
        Play.Boot();
        // Unclosed XML with a word as the version number fails to read, the failure is logged, and
        // the relaunch writes the server's config over it.
        File.WriteAllText(RemoteConfigFile, "<RemoteConfig><ConfigVersion>twelve</ConfigVersion>");
        File.SetLastWriteTime(RemoteConfigFile, DateTime.Now.AddHours(-5));

        Relaunch();

        Assert.True(Play.Logged("Failed to serialize this xml"));
        Assert.Equal(12, TechMgr.Remote.Config.ConfigVersion);
        Assert.Contains("<ConfigVersion>12</ConfigVersion>", File.ReadAllText(RemoteConfigFile));
    }

    // --- 3. country detection ---

    // the app started again on the same data with the studio's server out of reach
    static void RelaunchWithoutServer()
    {
        // The previous port is kept so that finally can restore it even if booting throws; port 1
        // makes server requests fail.
        var port = Environment.GetEnvironmentVariable("OG_SERVER_PORT");
        Play.Do("pause");
        Environment.SetEnvironmentVariable("OG_SERVER_PORT", "1");   // nothing listens there
        // Ten frames give the failing requests time to finish before the port is restored.
        try { Play.Boot(Play.DataPath); Play.Do("frames 10"); }
        finally { Environment.SetEnvironmentVariable("OG_SERVER_PORT", port); }
    }

    [Fact]
    public void CountryIsDetectedOnceThenAnsweredFromTheSavedResult()
    {
        Play.Boot();                      // the first launch downloads the remote config; the next one looks the country up
        Relaunch();
        // Waits for a successful lookup so its result is saved before the offline relaunch.
        Play.Until(() => TechMgr.Geoip.m_db.isDetectSuccess);

        RelaunchWithoutServer();

        Play.OpenBackdoor("[ OGGeoip ]");
        Play.Do("send \"Detect Country\" Press");   // no frame passes: no request could have been answered
        Assert.True(Play.Logged("DetectCountry isDetectSuccess True"));
        // The saved GeoipDb keeps the nested country fields of the earlier answer, which is what
        // the offline press reported from.
        var saved = Play.Saved("GeoipDb");
        Assert.Equal("JP", (string)saved["country"]["iso_code"]);
        Assert.Equal("Japan", (string)saved["country"]["names"]["en"]);
    }

    [Fact]
    public void AFailedLookupIsNotSavedAndIsAskedAgain()
    {
        Play.Boot();
        RelaunchWithoutServer();
        // With the server unreachable the lookup fails, and the later press succeeding shows the
        // failure was not kept as a result.
        Assert.False(TechMgr.Geoip.m_db.isDetectSuccess);

        Play.OpenBackdoor("[ OGGeoip ]");
        Play.Press("Detect Country");

        Assert.True(TechMgr.Geoip.m_db.isDetectSuccess);
        Assert.True(Play.Logged("DetectCountry isDetectSuccess True"));
    }

    // --- 4. cloud data ---

    [Fact]
    public void CloudDataRoundTripsThroughTheServer()
    {
        Play.Boot();
        Play.OpenBackdoor("[ OGCloudData ]");

        Play.Press("Put Data to Server");
        // The key and the value are typed in two steps: best first, then 4200 after forty frames.
        Play.Do("type best", "frames 40", "type 4200", "frames 3");
        Play.Press("Get Data from Server");
        Play.Do("type best", "frames 3");
        Play.Press("Put Multiple Data from Server");
        Play.Press("Get Multiple Data from Server");
        Play.Press("Get Data from Server (not find)");

        // The server stores the key with the game's prefix and a colon in front of it.
        Assert.Equal("4200", (string)Stored("cloud-data.json")["knifeshot:best"]);
        Assert.True(Play.Logged("[OGCloudData] Get Data From Server : 4200"));
        Assert.True(Play.Logged("[OGCloudData] G.M.D. key: key2 data: 319"));
        Assert.True(Play.Logged("[OGCloudData] Get Data From Server error : DataNotFound"));
    }

    [Fact]
    public void TooLargeOrTooManyValuesAreRefusedBeforeSending()
    {
        Play.Boot();
        var errors = new List<string>();
        // 101 entries bring TooMuchData, while 1,000,001 characters bring DataTooLarge; the errors
        // are expected in call order.
        var many = Enumerable.Range(0, 101).ToDictionary(i => "k" + i, i => "v");

        TechMgr.CloudData.PutUserData("big", new string('x', 1000001), errors.Add);
        TechMgr.CloudData.PutMultipleUserData(new Dictionary<string, string> { ["big2"] = new string('x', 1000001) }, errors.Add);
        TechMgr.CloudData.PutMultipleUserData(many, errors.Add);
        // With the flag off the Get is refused with TechNotEnable; three frames let any late
        // callback run before the list is compared.
        OGKey.EnableOGCloudData = false;
        TechMgr.CloudData.GetMultipleUserData(new List<string> { "best" }, (error, data) => errors.Add(error));
        Play.Do("frames 3");

        Assert.Equal(new[] { "DataTooLarge", "DataTooLarge", "TooMuchData", "TechNotEnable" }, errors);
        // None of the refused values reached the server store.
        Assert.Null(Stored("cloud-data.json")["knifeshot:big"]);
        Assert.Null(Stored("cloud-data.json")["knifeshot:k0"]);
    }

    // --- 5. cross-sell ---

    static CsAppData CsApp(string sku) => TechMgr.Datastore.GetModel<OGCrossSellDb>().appData.First(a => a.sku == sku);

    // the second launch's home screen shows the first ready app of the "knife" priority list
    [Theory]
    [InlineData("OpenButtonClicked")]
    [InlineData("CloseButtonClicked")]
    public void CrossSellAdShowsOnTheHomeScreenAndItsButtonsWork(string button)
    {
        Play.Boot();
        // The first boot downloads the ad image, and Relaunch(false) stops at the home screen
        // where the ad appears.
        Assert.True(File.Exists(Path.Combine(Play.DataPath, "CrossSell", "dartmaster_portrait.png")));
        Relaunch(false);
        var ad = TechMgr.CrossSell.prefabController;
        Play.Until(() => ad.view.activeSelf);
        Assert.Equal(1, CsApp("dartmaster").impressionCount);
        Assert.Equal("dartmaster", Play.Db.crossSellSessionList.Last().appSku);

        Play.Do("send \"OGCrossSellAdPrefab(Clone)\" " + button, "frames 60");

        // Only the Open button counts a click and opens the store link; either button closes the
        // ad and ends the cross-sell step.
        bool tick = button == "OpenButtonClicked";
        Assert.False(ad.view.activeSelf);
        Assert.Equal(tick, Play.Db.crossSellSessionList.Last().isSelectYes);
        Assert.Equal(tick ? 1 : 0, CsApp("dartmaster").clickCount);
        Assert.Equal(tick ? "market://details?id=com.rentelor.dartmaster" : null, Application.lastOpenedURL);
        Assert.True(GameMgr.Instance.isCrossSellEnd);
    }

    [Fact]
    public void ABadApiKeyKeepsCrossSellWithoutConfigUntilAResumeFetchesIt()
    {
        // Set before the first boot, so the client starts with a key the server rejects and no
        // config file is written.
        ClientApiKey = "not-the-key";
        Play.Boot();
        var config = Path.Combine(Play.DataPath, "CrossSell", "OGCrossSellConfig.xml");
        Assert.False(File.Exists(config));
        Assert.False(TechMgr.CrossSell.ShowFullAd());    // which tries the download again, with the same key
        Play.Do("frames 3");
        Assert.False(File.Exists(config));

        ClientApiKey = null;
        // With the key restored, a pause and resume triggers the download that ShowFullAd could
        // not finish.
        Play.Do("pause", "resume", "frames 5");

        Assert.True(File.Exists(config));
        Assert.Equal(CsAppStatus.ReadyToServe, CsApp("dartmaster").status);
    }

    // --- 6. promotion code ---

    void Redeem(string code)
    {
        // Opens the code input, types the code and waits three frames for the reply.
        Play.Press("Promotion Code");
        Play.Do("type " + code, "frames 3");
    }

    /// <summary>
    /// A missing file or code counts as 0 redemptions.
    /// </summary>
    static int Redemptions(string code) => (int?)Stored("promotion-redemptions.json")[code] ?? 0;

    [Fact]
    public void PromotionCodeIsRedeemedOnceThenRefusedWithoutAskingTheServer()
    {
        Play.Boot();
        Play.OpenBackdoor("[ OGPromotion ]");
        // The server count may already include earlier runs, so the test compares against the
        // value read now.
        int before = Redemptions("KNIFE100");

        // Lower-case input is counted under the upper-case code, and PlayerPrefs marks that code
        // as redeemed. The second try is refused from that mark, as the unchanged server count
        // shows.
        Redeem("knife100");

        Assert.Equal(before + 1, Redemptions("KNIFE100"));
        Assert.True(Play.Logged("We have added 100 coins for you!"));
        Assert.Equal(1, PlayerPrefs.GetInt("KNIFE100"));

        Redeem("knife100");

        Assert.True(Play.Logged("Code already redeemed"));
        Assert.Equal(before + 1, Redemptions("KNIFE100"));
    }

    [Theory]
    [InlineData("NOSUCH99", "Code is Invalid")]
    [InlineData("SUMMER18", "Sorry, this code has expired.\nExpiry Date: 2018-08-31.")]
    public void AnUnusableCodeIsRefused(string code, string shown)
    {
        Play.Boot();
        Play.OpenBackdoor("[ OGPromotion ]");

        Redeem(code);

        Assert.True(Play.Logged(shown));
        // GetInt returns 0 for a missing key, so a refused code leaves no mark.
        Assert.Equal(0, PlayerPrefs.GetInt(code));
    }

    // --- 7. rate us ---

    // a player past stage 15 with <minutes> in the app clears stage 2 (the first configured minute is 8)
    static void ClearAStageAfter(float minutes = 8)
    {
        Play.Boot();
        // Highest stage 20 puts the player past stage 15.
        Play.Db.highestStageOrderStay = 20;
        Play.Db.nowStageOrder = 1;
        // With the default of 8, this gives 480 seconds.
        TechMgr.Stats.db.appTimeInSeconds = minutes * 60;
        Relaunch();
        Play.ThrowAllIntoFruit();
        // The wait ends on either an alert or stage 2 ready to shoot, with a limit of 1200.
        Play.Until(() => Play.AlertTitle != null || (Play.Db.nowStageOrder == 2 && GameStatus.canShot), 1200);
    }

    [Fact]
    public void RateUsWaitsForTheConfiguredAppTime()
    {
        // 7.5 minutes is 450 seconds, under the 480 of the first configured minute, so no prompt
        // and no show count.
        ClearAStageAfter(7.5f);

        Assert.Null(Play.AlertTitle);
        Assert.Equal(0, TechMgr.Stats.db.RateUsShowCount);
    }

    [Fact]
    public void RateUsYesShowsTheTutorialOpensTheStoreAndPaysTheIncentCoins()
    {
        ClearAStageAfter();
        Assert.Equal("Enjoying Knife Shot?", Play.AlertTitle);
        Assert.Equal("Rate us 5 stars and get 50 coins for free!", Alert.instance.messageText.text);
        int coins = Play.Db.coinHoldCount;

        // Button 1 is Yes; the tutorial must be shown, and the store button becomes active only
        // after a wait.
        Play.Do("send Alert OnBtnDown 1");
        var tutorial = UnityEngine.Object.FindObjectOfType<OGRateUsTutorialController>();
        Assert.True(tutorial.Canvas.activeSelf);
        Play.Until(() => tutorial.ActionGoAppStoreBtn.activeInHierarchy, 900);
        Play.Do("send \"OGRateUsTutorialPrefab(Clone)\" OnGoAppStoreBtnClicked");
        Play.Until(() => Application.lastOpenedURL != null);
        Assert.Equal("market://details?id=com.rentelor.knifeshot", Application.lastOpenedURL);

        Play.Do("pause", "resume");          // back from the store
        Play.Until(() => Play.AlertTitle == "Thank You!");
        Play.Do("send Alert OnBtnDown 1");

        // The 50 coins come only after the Thank You alert is confirmed, and the rate flag and
        // show count are set with them.
        Play.Until(() => Play.Db.coinHoldCount == coins + 50);
        Assert.True(Play.Db.isAlreadyRateUs);
        Assert.Equal(1, TechMgr.Stats.db.RateUsShowCount);
    }

    [Fact]
    public void RateUsResetDataForgetsThePrompts()
    {
        Play.Boot();
        Play.OpenBackdoor("[ OGRateUs ]");
        Play.Press("Show Incent");
        // Button 0 declines, yet the incent prompt is still counted once.
        Play.Do("send Alert OnBtnDown 0");
        Assert.Equal(1, Play.Saved("OGRateUsDb")["incentPromptedCount"].Value<int>());

        // The reset must clear the saved count so that it reads 0 after the relaunch.
        Play.Press("Reset Data");
        Relaunch();

        Assert.Equal(0, Play.Saved("OGRateUsDb")["incentPromptedCount"].Value<int>());
    }

    [Fact]
    public void RateUsNoAsksForFeedbackThatReachesTheServerEvenAfterABadApiKey()
    {
        ClearAStageAfter();
        Play.Do("send Alert OnBtnDown 0");
        Play.Until(() => Play.AlertTitle == "Help us improve?");
        // The bad key is set after the prompt, so only the feedback send fails. The app still
        // shows Feedback Sent! and keeps the comment pending until a resume with the key restored
        // sends it. The Guid makes the comment unique in the shared feedback file.
        ClientApiKey = "not-the-key";
        string comment = "More knives please " + Guid.NewGuid().ToString("N");

        Play.Do("send Alert OnBtnDown 1", "frames 2", "type " + comment, "frames 5");

        Assert.Equal("Feedback Sent!", Play.AlertTitle);
        Assert.DoesNotContain(comment, StoredText("feedback.json"));
        ClientApiKey = null;
        Play.Do("pause", "resume", "frames 5");
        Assert.Contains(comment, StoredText("feedback.json"));
        Assert.Equal(0, Play.Saved("OGRateUsDb")["numOfPendingFeedbacksToServer"].Value<int>());
    }
}
