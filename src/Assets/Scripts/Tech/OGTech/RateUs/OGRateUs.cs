/*
 * Shows a rate-us alert in one of three modes (incentivized, non-incentivized, or the review-style
 * Non5Star alert) and persists prompt and rating counts in an OGRateUsDb model. The parameterless
 * Init (or the full Init) must run first, because it loads db and creates the tutorial controller
 * that every later path uses. Alert callbacks drive the rest: "No" may lead to a delayed feedback
 * alert and on-screen keyboard, while a positive answer plays the tutorial and sets a pending flag
 * that is checked when the app resumes. The isIncent field carries the current prompt's mode from
 * the alert to its dismissal and thank-you handlers.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using LitJson;

public partial class OGRateUs : BasePlugin, IOGRateUs
{
    private const string OGRateUsShowTimingIdentifier = "OGRateUsShowTimingId";
    private const string OGRateUsInReviewShowTimingIdentifier = "OGRateUsInReviewShowTimingId";

    /// <summary>
    /// Used as the keyboard's prefilled text, and OnKeyboardDone treats text still equal to it as
    /// empty feedback.
    /// </summary>
    const string FeedbackPrefillMessage = "This game should've ...";

    /// <summary>
    /// Target schema version; LoadDb raises any stored OGRateUsDbDsVersion below this up to it.
    /// </summary>
    const int OGRateUsAppDsVersion = 1;

    public delegate void OnRateUsAlertShownDelegate();
    /// <summary>
    /// isYes and isIncent are only ever passed as (true, true), from the incentivized thank-you
    /// alert.
    /// </summary>
    public delegate void OnRateUsAlertClosedDelegate(bool isYes, bool isIncent);
    public delegate void OnRateUsTutorialClosedDelegate();

    /// <summary>
    /// Invoked by ShowRateUsByCondition just before any rate-us alert is shown.
    /// </summary>
    public OnRateUsAlertShownDelegate onRateUsAlertShownDelegate { get; set; }
    public OnRateUsAlertClosedDelegate onRateUsAlertClosedDelegate { get; set; }
    public OnRateUsTutorialClosedDelegate onRateUsTutorialClosedDelegate { get; set; }

    /// <summary>
    /// Instance of the tutorial prefab, created once in Init and parented under this object.
    /// </summary>
    GameObject tutorialPrefab;
    OGRateUsTutorialController tutorialController;
    
    string sku;
    string serverApiPath;
    string iOSAppId;
    string androidPackageName;
    string askTitleNon5Star;
    string askMessageNon5Star;
    string thankTitleNon5Star;
    string thankMessageNon5Star;
    string askTitleNonIncent;
    string askMessageNonIncent;
    string thankTitleNonIncent;
    string thankMessageNonIncent;
    string askTitleIncent;
    string askMessageIncent;
    string thankTitleIncent;
    string thankMessageIncent;
    /// <summary>
    /// Set each time a rate-us alert is shown and read later by the dismissal and thank-you
    /// handlers. It is not persisted, so after a restart it is false until another prompt is shown.
    /// </summary>
    bool isIncent;

    /// <summary>
    /// Assigned only in Init; the methods that read db dereference it directly, so they need Init
    /// to have run first.
    /// </summary>
    OGRateUsDb db;

    /// <summary>
    /// Holds 1 until Init replaces it with the remote config value.
    /// </summary>
    int maxNumOfFeedbackPrompt = 1;

    public override void Init()
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGRateUs)
        {
            if (m_logEnabled)
                Debug.Log("[OGRateUs] Init :: EnableAllTech or EnableOGRateUs == false");
            return;
        }

        // The incentivized strings pass through string.Format with the coin amount, so any {0}
        // placeholder in those texts becomes the configured coin count. The other texts are used
        // as they are.
        Init(OGKey.Sku, OGKey.IOSAppID, OGKey.AndroidPackageName, OGKey.OGServerApiPath,
             TechMgr.Remote.Config.OGRateUsMaxNumOfFeedbackPrompt,
             string.Format(OGKey.OGRateUsAskTitleIncent, TechMgr.Remote.Config.OGRateUsIncentCoins),
             string.Format(OGKey.OGRateUsAskMessageIncent, TechMgr.Remote.Config.OGRateUsIncentCoins),
             string.Format(OGKey.OGRateUsThankTitleIncent, TechMgr.Remote.Config.OGRateUsIncentCoins),
             string.Format(OGKey.OGRateUsThankMessageIncent, TechMgr.Remote.Config.OGRateUsIncentCoins),
             OGKey.OGRateUsAskTitleNonIncent,
             OGKey.OGRateUsAskMessageNonIncent,
             OGKey.OGRateUsThankTitleNonIncent,
             OGKey.OGRateUsThankMessageNonIncent,
             OGKey.OGRateUsAskTitleNon5Star,
             OGKey.OGRateUsAskMessageNon5Star,
             OGKey.OGRateUsThankTitleNon5Star,
             OGKey.OGRateUsThankMessageNon5Star);
    }

    public void Init(string sku,
                     string appleAppId,
                     string androidPackageName,
                     string serverApiPath,
                     int maxNumOfFeedbackPrompt,
                     string askTitleIncent,
                     string askMessageIncent,
                     string thankTitleIncent,
                     string thankMessageIncent,
                     string askTitleNonIncent,
                     string askMessageNonIncent,
                     string thankTitleNonIncent,
                     string thankMessageNonIncent,
                     string askTitleNon5Star,
                     string askMessageNon5Star,
                     string thankTitleNon5Star,
                     string thankMessageNon5Star)
    {
        this.sku = sku;
        this.iOSAppId = appleAppId;
        this.androidPackageName = androidPackageName;
        this.serverApiPath = serverApiPath;
        this.maxNumOfFeedbackPrompt = maxNumOfFeedbackPrompt;
        this.askTitleIncent = askTitleIncent;
        this.askMessageIncent = askMessageIncent;
        this.thankTitleIncent = thankTitleIncent;
        this.thankMessageIncent = thankMessageIncent;
        this.askTitleNonIncent = askTitleNonIncent;
        this.askMessageNonIncent = askMessageNonIncent;
        this.thankTitleNonIncent = thankTitleNonIncent;
        this.thankMessageNonIncent = thankMessageNonIncent;
        this.askTitleNon5Star = askTitleNon5Star;
        this.askMessageNon5Star = askMessageNon5Star;
        this.thankTitleNon5Star = thankTitleNon5Star;
        this.thankMessageNon5Star = thankMessageNon5Star;

        // The db is loaded before the send coroutine starts at the end of Init.
        db = LoadDb();

        // Guards against creating a second tutorial instance if Init is called again.
        if (this.tutorialController == null)
        {
            GameObject tempPrefab = Resources.Load<GameObject>("OGRateUsTutorialPrefab");
            this.tutorialPrefab = Instantiate(tempPrefab);
            // Passing false keeps the prefab's local position, rotation and scale relative to this
            // object.
            tutorialPrefab.transform.SetParent(transform, false);
            tutorialPrefab.SetActive(true);

            tutorialController = tutorialPrefab.GetComponentInChildren<OGRateUsTutorialController>();
        }

        if (this.tutorialController == null)
            Debug.LogError("[OGRateUs] Failed to initialize Tutorial Script. (this.tutorialScript==null)");
        else if (m_logEnabled)
            Debug.Log("[OGRateUs] Init successful!" +
                      "\n(TutorialScript initialized too)" +
                      "\n\n");

        // Starts the pending-feedback coroutine once at startup; _OnApplicationPause starts it
        // again on every resume.
        StartCoroutine(SendPendingFeedbackCoroutine());
    }

    public override void _OnApplicationPause(bool pauseStatus)
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGRateUs)
            return;

        // Nothing happens on pause; on resume the feedback send is retried and any pending
        // thank-you alert is shown.
        if (pauseStatus)
        {
        }
        else
        {
            StartCoroutine(SendPendingFeedbackCoroutine());
            StartCoroutine(SayThankYouOnAppResumeCoroutine());
        }
    }

    public void ShowRateUs()
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGRateUs)
        {
            if (m_logEnabled)
                Debug.Log("[OGRateUs] ShowRateUs :: EnableAllTech or EnableOGRateUs == false");
            return;
        }

        // A user whose incentivized rating has already been counted is shown the NonIncent prompt
        // instead. ShowRateUsIfConditionOk shows nothing at all in this case.
        if (TechMgr.Remote.Config.OGRateUsMode == "Incent" && db.incentRatedCount > 0)
        {
            if (m_logEnabled)
                Debug.Log("[OGRateUs] ShowRateUsSystemPrompt :: Not prompting. Reason: [ User has received incent reward before. ]");
            ShowRateUsByMode("NonIncent");
        }
        else
        {
            ShowRateUsByMode(TechMgr.Remote.Config.OGRateUsMode);
        }
    }

    /// <summary>
    /// Each entry is the number of minutes of app time that must pass since the previous show. The
    /// entry is picked by RateUsShowCount. Example with the default {8, 16, 24}: after one show at
    /// 600 s, idx is 1, and the next show needs AppTimeInSeconds of at least 16*60+600 = 1560.
    /// After three shows idx is 3 and the method always returns early.
    /// </summary>
    public void ShowRateUsIfConditionOk(List<int> showInAppTimeMinuteList)
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGRateUs)
        {
            if (m_logEnabled)
                Debug.Log("[OGRateUs] ShowRateUs :: EnableAllTech or EnableOGRateUs == false");
            return;
        }

        if (TechMgr.Remote.Config.OGRateUsMode == "Incent" && db.incentRatedCount > 0)
        {
            if (m_logEnabled)
                Debug.Log("[OGRateUs] ShowRateUsSystemPrompt :: Not prompting. Reason: [ User has received incent reward before. ]");
            return;
        }

        // A null or empty list falls back to the same default of 8, 16 and 24 minutes.
        if (showInAppTimeMinuteList == null)
            showInAppTimeMinuteList = new List<int>() { 8, 16, 24 };
        else if (showInAppTimeMinuteList.Count < 1)
            showInAppTimeMinuteList = new List<int>() { 8, 16, 24 };

        int idx = TechMgr.Stats.db.RateUsShowCount;
        if (idx >= showInAppTimeMinuteList.Count)
            return;

        if (showInAppTimeMinuteList[idx] * 60 + TechMgr.Stats.db.RateUsLastShowTimeInSecond > TechMgr.Stats.AppTimeInSeconds)
            return;

        // The time and count are recorded before the alert appears; the cast truncates fractional
        // seconds.
        TechMgr.Stats.db.RateUsLastShowTimeInSecond = (int)TechMgr.Stats.AppTimeInSeconds;
        TechMgr.Stats.db.RateUsShowCount++;

        // Only this path sets the flag; the rate-us dismissal callbacks clear it.
        GameStatus.isRateUsShowing = true;
        ShowRateUsByMode(TechMgr.Remote.Config.OGRateUsMode);
    }

    /// <summary>
    /// Incent and NonIncent follow the remote InReview flag, and Non5Star always forces the
    /// review-style alert. Any other mode string shows nothing.
    /// </summary>
    void ShowRateUsByMode(string mode)
    {
        switch(mode)
        {
            case "Incent":
                ShowRateUsByCondition(true, TechMgr.Remote.Config.InReview);
                break;
            case "NonIncent":
                ShowRateUsByCondition(false, TechMgr.Remote.Config.InReview);
                break;
            case "Non5Star":
                ShowRateUsByCondition(false, true);
                break;
        }
    }

    /// <summary>
    /// The short wait lets the feedback alert open after the rate-us alert's dismissal callback has
    /// returned.
    /// </summary>
    IEnumerator ShowAlertToFeedbackCoroutine()
    {
        yield return new WaitForSeconds(0.2f);
        ShowAlertToFeedback();
    }

    public void ShowAlertToFeedback()
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGRateUs)
            return;

        // Counted when the alert is shown; OnRateUsAlertDismissed compares this count against
        // maxNumOfFeedbackPrompt.
        db.numOfFeedbackPrompt += 1;
        // The second button ("Yes!") reports index 1, which OnFeedbackAlertDismissed checks for.
        Alert.instance.Show("Help us improve?",
                              "Is there anything we can do to make this game more fun?",
                              "No",
                              "Yes!",
                              OnFeedbackAlertDismissed);
    }

    public void ShowIOSReviewPageDirectly(string appID) {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGRateUs)
        {
            if (m_logEnabled)
                Debug.Log("[OGRateUs] ShowRateUs :: EnableAllTech or EnableOGRateUs == false");
            return;
        }

        // The itms-apps scheme with action=write-review opens the App Store's write-review page
        // for the given id.
        Application.OpenURL(string.Format("itms-apps://itunes.apple.com/app/id{0}?action=write-review", appID));
    }

    /// <summary>
    /// isInReview picks the review-style alert whatever isIncent is. Otherwise the incentivized or
    /// non-incentivized alert is shown and its prompt counters are updated. Each call appends one
    /// analytics entry and saves the model.
    /// </summary>
    void ShowRateUsByCondition(bool isIncent, bool isInReview)
    {
        this.isIncent = isIncent;
        if (onRateUsAlertShownDelegate != null)
        {
            if (LogEnabled)
                Debug.Log("<<<<< [CALLBACK OGRateUs] OnRateUsTutorialShown called - Shown");
            onRateUsAlertShownDelegate();
        }

        // Later handlers mark the entry at Count - 1, so they rely on this entry still being the
        // newest in the list.
        List<AnalyticsAutoDB.RateUsData> RateUsDataList = TechMgr.Analytics.m_autoDb.RateUsDataList;

        AnalyticsAutoDB.RateUsData rateUsData = new AnalyticsAutoDB.RateUsData();
        // With isInReview true the entry is tagged Non5Star even when isIncent is true.
        rateUsData.RateUsMode = isInReview ? "Non5Star" :
            (isIncent? "Incent" : "NonIncent");
        RateUsDataList.Add(rateUsData);

        if (isInReview)
        {
            // This alert handles its own result. "Rate Us!" marks the entry and opens the store
            // directly, without the tutorial, the pending thank-you flag or the rated counters.
            Alert.instance.Show(this.askTitleNon5Star,
                          this.askMessageNon5Star, "Later",
                          "Rate Us!", (int buttonidx) =>
                          {
                              if(buttonidx == 1)
                              {
                                TechMgr.Analytics.m_autoDb.RateUsDataList[TechMgr.Analytics.m_autoDb.RateUsDataList.Count - 1].IsPositiveButtonClicked = true;
                                __OpenAppStore();  
                              }
                              GameStatus.isRateUsShowing = false;
                          });
        }
        else
        {
            if (isIncent)
            {
                Alert.instance.Show(this.askTitleIncent,
                              this.askMessageIncent, "No",
                              "Rate Us 5★", OnRateUsAlertDismissed);
                // The prompted count and timestamp are updated when the alert is shown, not when
                // it is answered.
                db.incentPromptedCount += 1;
                db.incentLastPromptedAppTimeSeconds = TechMgr.Stats.AccumAppTimeInSeconds;
            }
            else
            {
                Alert.instance.Show(this.askTitleNonIncent,
                              this.askMessageNonIncent, "No",
                              "Rate Us 5★", OnRateUsAlertDismissed);
                db.nonincentPromptedCount += 1;
                db.nonincentLastPromptedAppTimeSeconds = TechMgr.Stats.AccumAppTimeInSeconds;
            }
        }
        TechMgr.Datastore.SaveModelToDisk<OGRateUsDb>();
    }

    void ShowTutorial()
    {
        tutorialController.ShowAnimation();
    }

    /// <summary>
    /// Fires the tutorial-closed delegate, marks the newest analytics entry as having gone to the
    /// store, then opens the platform store. An entry must already exist, because the list is
    /// indexed at Count - 1.
    /// </summary>
    public void __OpenAppStore()
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGRateUs)
            return;

        if (onRateUsTutorialClosedDelegate != null)
        {
            if (LogEnabled)
                Debug.Log("<<<<< [CALLBACK OGRateUs] OnRateUsTutorialClosed called - Closed");
            onRateUsTutorialClosedDelegate();
        }

        TechMgr.Analytics.m_autoDb.RateUsDataList[TechMgr.Analytics.m_autoDb.RateUsDataList.Count - 1].IsGoToStore = true;  
        
        TechMgr.NativeHelper.OpenDeviceAppStore(iOSAppId, androidPackageName);
        if (m_logEnabled)
            Debug.LogFormat("[OGRateUs] Opening App Store: appleAppId=[ {0} ], androidPackageName=[ {1} ]", iOSAppId, androidPackageName);        
    }

    /// <summary>
    /// Index 0 is "No". It offers the feedback alert only while fewer than maxNumOfFeedbackPrompt
    /// feedback alerts have been shown and no feedback has been sent. With the default of 1, the
    /// first "No" shows it and later ones do not.
    /// </summary>
    void OnRateUsAlertDismissed(int buttonIndex)
    {
        GameStatus.isRateUsShowing = false;
        if (buttonIndex == 0)
        {
            if (db.numOfFeedbackPrompt < maxNumOfFeedbackPrompt && db.numOfFeedback == 0)
            {
                StartCoroutine(ShowAlertToFeedbackCoroutine());
            }
        }
        else
        {
            // A positive answer plays the tutorial and sets isPendingThankYou, which the next app
            // resume consumes to show the thank-you alert.
            ShowTutorial();
            TechMgr.Analytics.m_autoDb.RateUsDataList[TechMgr.Analytics.m_autoDb.RateUsDataList.Count - 1].IsPositiveButtonClicked = true;  
            db.isPendingThankYou = true;
            // A rating made while InReview is on is counted as non-incentivized, even if the
            // prompt was incentivized.
            if (isIncent && !TechMgr.Remote.Config.InReview)
            {
                db.incentRatedCount += 1;
                db.incentLastRatedAppTimeSeconds = TechMgr.Stats.AccumAppTimeInSeconds;
            }
            else
            {
                db.nonincentRatedCount += 1;
                db.nonincentLastRatedAppTimeSeconds = TechMgr.Stats.AccumAppTimeInSeconds;
            }
            TechMgr.Datastore.SaveModelToDisk<OGRateUsDb>();
        }
    }

    void OnFeedbackAlertDismissed(int buttonIndex)
    {
        // Only the "Yes!" button opens the keyboard, prefilled with FeedbackPrefillMessage.
        if (buttonIndex == 1)
        {
            TechMgr.NativeHelper.OpenKeyboard(FeedbackPrefillMessage, OnKeyboardDone);
        }
    }

    void OnKeyboardDone(string text)
    {
        string message = text;
        // Whitespace-only text, or text left as the prefill (ignoring surrounding spaces), is not
        // posted.
        if (message.Trim().Length == 0 || message.Trim() == FeedbackPrefillMessage)
        {
            if (m_logEnabled)
                Debug.Log("Feedback is empty, feedback will NOT be sent to server.");
        }
        else
        {
            Alert.instance.Show("Feedback Sent!",
                          "Thank you for your kind feedbacks! We will work on these suggestions as soon as we can!", "OK");
            PostFeedbackToOGServer(message);
        }
    }

    /// <summary>
    /// Exits early when Init has not run, because serverApiPath and db are null then. Otherwise it
    /// waits half a second after resume. The flag is cleared before any alert, so each positive
    /// rating gets at most one thank-you. InReview picks the Non5Star text, and otherwise isIncent
    /// picks the text. Only the incentivized alert invokes onRateUsAlertClosedDelegate.
    /// </summary>
    IEnumerator SayThankYouOnAppResumeCoroutine()
    {
        if (this.serverApiPath == null || this.db == null)
            yield break;

        yield return new WaitForSeconds(0.5f);

        if (db.isPendingThankYou)
        {
            db.isPendingThankYou = false;
            if (!TechMgr.Remote.Config.InReview)
            {
                if (isIncent)
                {
                    Alert.instance.Show(thankTitleIncent,
                        thankMessageIncent, "Got it!",
                         (buttonIndex) =>
                         {
                             if (onRateUsAlertClosedDelegate != null)
                                 onRateUsAlertClosedDelegate(true, true);
                         });
                }
                else
                {
                    Alert.instance.Show(thankTitleNonIncent,
                        thankMessageNonIncent, "Got it!",
                         null);
                }
            }
            else
            {
                Alert.instance.Show(thankTitleNon5Star,
                        thankMessageNon5Star, "Got it!",
                         null);
            }
        }
    }

    /// <summary>
    /// Example: a new model at version 0 runs case 0, which changes no fields, and is then raised
    /// to 1, which ends the loop. The model is saved after the check whether or not a step ran.
    /// </summary>
    OGRateUsDb LoadDb()
    {
        OGRateUsDb tempDb = TechMgr.Datastore.GetModel<OGRateUsDb>();

        while (tempDb.OGRateUsDbDsVersion < OGRateUsAppDsVersion)
        {
            switch (tempDb.OGRateUsDbDsVersion)
            {
                case 0:
                    break;
                default:
                    tempDb.OGRateUsDbDsVersion = OGRateUsAppDsVersion;
                    break;
            }
            tempDb.OGRateUsDbDsVersion++;
        }
        TechMgr.Datastore.SaveModelToDisk<OGRateUsDb>();

        if (m_logEnabled)
            OGTechUtil.ConvertObjectToXmlString<OGRateUsDb>(tempDb, "OGRateUs Db");

        return tempDb;
    }

    /// <summary>
    /// Counts the feedback, keeps only the latest comment (overwriting any earlier one), and raises
    /// the pending count that the send coroutine is started for.
    /// </summary>
    void PostFeedbackToOGServer(string comment)
    {
        db.numOfFeedback++;
        db.comments = comment;
        db.numOfPendingFeedbacksToServer++;
        StartCoroutine(SendPendingFeedbackCoroutine());
    }

    bool isPerformingPost = false;

    //////------------------------BACKDOOR----------------------///

    void _ShowIncentRateUs()
    {
        ShowRateUsByCondition(true, false);
    }
    void _ShowNonincentRateUs()
    {
        ShowRateUsByCondition(false, false);
    }
    void _ShowFeedback()
    {
        ShowAlertToFeedback();
    }
    void _ShowTutorial()
    {
        ShowTutorial();
    }
    void _ShowIncentRateUsWithConditions()
    {
        if (db.incentRatedCount > 0)
        {
            if (m_logEnabled)
                Debug.Log("[OGRateUs] ShowRateUsSystemPrompt :: Not prompting. Reason: [ User has received incent reward before. ]");
            return;
        }

        // Passing isInReview as true means this shows the review-style Non5Star alert, not the
        // incentivized one.
        ShowRateUsByCondition(true, true);
    }
    void _ShowNonIncentRateUsWithConditions()
    {
        ShowRateUsByCondition(false, true);
    }
    void _ClearData()
    {
        // Only the stored model is deleted; the db field already in memory keeps its values.
        TechMgr.Datastore.__DeleteModelFromDisk<OGRateUsDb>();
        if (m_logEnabled)
            Debug.Log("[OGRateUs] ClearData() :: Completed!");
        TechMgr.Backdoor.SetStatus("[OGRateUs] Data Cleared!");
    }

    /// <summary>
    /// Registers buttons only when both feature flags are on. The tutorial buttons bind to
    /// tutorialController, so Init must have found it.
    /// </summary>
    public override void _RegisterBackdoor()
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGRateUs)
            return;

        TechMgr.Backdoor.AddTitle("[ OGRateUs ]");
        TechMgr.Backdoor.AddButton("Enable/Disable Logs", delegate
        {
            m_logEnabled = !m_logEnabled;
            TechMgr.Backdoor.SetStatus("RateUs Log Enabled = " + m_logEnabled);
        });
        // Mirrors ShowRateUsByMode, except that an already-rated Incent user gets nothing rather
        // than the NonIncent prompt. This path also leaves GameStatus.isRateUsShowing untouched.
        TechMgr.Backdoor.AddButton("Show Current RateUs", delegate
        {
            if (TechMgr.Remote.Config.OGRateUsMode == "Incent")
            {
                if (db.incentRatedCount > 0)
                {
                    if (m_logEnabled)
                        Debug.Log("[OGRateUs] ShowRateUsSystemPrompt :: Not prompting. Reason: [ User has received incent reward before. ]");
                    return;
                }

                ShowRateUsByCondition(true, TechMgr.Remote.Config.InReview);
            }
            else if (TechMgr.Remote.Config.OGRateUsMode == "NonIncent")
            {
                ShowRateUsByCondition(false, TechMgr.Remote.Config.InReview);
            }
            else if (TechMgr.Remote.Config.OGRateUsMode == "Non5Star")
            {
                ShowRateUsByCondition(false, true);
            }
        });
        TechMgr.Backdoor.AddButton("Show Incent", _ShowIncentRateUs);
        TechMgr.Backdoor.AddButton("Show Incent (with conditions)", _ShowIncentRateUsWithConditions);
        TechMgr.Backdoor.AddButton("Show Non-Incent", _ShowNonincentRateUs);
        TechMgr.Backdoor.AddButton("Show Non-Incent (with conditions)", _ShowNonIncentRateUsWithConditions);
        TechMgr.Backdoor.AddButton("Show App Review Page", delegate () { ShowIOSReviewPageDirectly("0000000000"); });
        TechMgr.Backdoor.AddButton("Feedback", _ShowFeedback);
        TechMgr.Backdoor.AddButton("Show Android Tutorial", tutorialController.ShowAndroidAnimation);
        TechMgr.Backdoor.AddButton("Show IOS Tutorial", tutorialController.ShowIOSAnimation);
        TechMgr.Backdoor.AddSpacing();
        TechMgr.Backdoor.AddButton("Reset Data", _ClearData);
    }
}

/// <summary>
/// Persisted rate-us state. Each timestamp is taken from TechMgr.Stats.AccumAppTimeInSeconds, and
/// the counters only ever increase in the code shown.
/// </summary>
public class OGRateUsDb
{
    /// <summary>
    /// Compared by LoadDb against OGRateUsAppDsVersion; 0 means a model created before any version
    /// was stored.
    /// </summary>
    public int OGRateUsDbDsVersion;
    public int incentPromptedCount;
    public int incentLastPromptedAppTimeSeconds;
    public int incentRatedCount;
    public int incentLastRatedAppTimeSeconds;
    public int nonincentPromptedCount;
    public int nonincentLastPromptedAppTimeSeconds;
    public int nonincentRatedCount;
    public int nonincentLastRatedAppTimeSeconds;
    public int numOfFeedback;
    public int numOfFeedbackPrompt;
    /// <summary>
    /// Set on a positive rate-us answer and cleared by SayThankYouOnAppResumeCoroutine.
    /// </summary>
    public bool isPendingThankYou;
    /// <summary>
    /// Holds only the most recent feedback text.
    /// </summary>
    public string comments;
    /// <summary>
    /// Incremented once per posted feedback by PostFeedbackToOGServer.
    /// </summary>
    public int numOfPendingFeedbacksToServer;

    /// <summary>
    /// All fields keep their defaults, so a fresh model starts at version 0 with every count at
    /// zero and no pending thank-you.
    /// </summary>
    public OGRateUsDb()
    {
    }
}
