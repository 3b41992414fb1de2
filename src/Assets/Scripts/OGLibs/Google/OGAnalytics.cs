/*
 * Keeps an analytics queue in the persisted AnalyticsAutoDB. NdEventLogForIntValue appends an
 * event and saves. PostDataToServerIfOk sends the queue plus two user properties to
 * TechMgr.Googleanalytics, then empties the queue and saves it. Posting runs when the app pauses
 * or from a backdoor button. Init must run first; until then m_autoDb is null, and queueing and
 * posting return at once.
 */
using UnityEngine;

public class OGAnalytics : BasePlugin, IOGAnalytics
{
    public AnalyticsAutoDB m_autoDb;

    public override void Init()
    {
        // Loads the saved model, fills a missing user id from the stats db, and saves so the id
        // sticks.
        m_autoDb = TechMgr.Datastore.GetModel<AnalyticsAutoDB>();

        if (string.IsNullOrEmpty(m_autoDb.userGuid))
            m_autoDb.userGuid = TechMgr.Stats.db.userGuid;

        TechMgr.Datastore.SaveModelToDisk<AnalyticsAutoDB>();
    }

    /// <summary>
    /// Queues an event with one int parameter for the analytics server.
    /// A sampled event is only kept for users in the sampling range (Remote.Config.OGAnalyticsSamplingProbability).
    /// </summary>
    public void NdEventLogForIntValue(bool isSampledEvent, string eventName, string parameterName, int value)
    {
        // Nothing is queued while either tech switch is off; events dropped here are not kept for
        // later.
        if (!OGKey.EnableAllTech || !OGKey.EnableOGAnalytics || m_autoDb == null)
            return;

        if (isSampledEvent && !TechMgr.Stats.db.isUserInSampleRange)
            return;

        m_autoDb.pendingEvents.Add(new AnalyticsAutoDB.EventData { eventName = eventName, parameterName = parameterName, value = value });

        if (m_logEnabled)
            Debug.LogFormat("[OGAnalytics] Event queued: {0} ({1}={2}), pending=[ {3} ]", eventName, parameterName, value, m_autoDb.pendingEvents.Count);

        // Saved on every add, so queued events stay on disk until a post clears them.
        TechMgr.Datastore.SaveModelToDisk<AnalyticsAutoDB>();
    }

    /// <summary>
    /// The Fruit Hunter event runs for sampled users while Firebase is available and fruit rewards are on.
    /// </summary>
    public bool IsFirebaseFruitHunterEvent()
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGAnalytics || !OGKey.EnableOGGoogleAnalytics)
            return false;

        // All three must hold: a daily fruit ad limit of 0 turns the event off, even for sampled
        // users.
        return TechMgr.Googleanalytics.IsAvailable
            && TechMgr.Stats.db.isUserInSampleRange
            && TechMgr.Remote.Config.AdFruitShowLimitPerDay > 0;
    }

    /// <summary>
    /// Posts the queued events and the user's properties to Firebase once it is available.
    /// </summary>
    public void PostDataToServerIfOk()
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGAnalytics || !OGKey.EnableOGGoogleAnalytics || m_autoDb == null)
            return;

        // Leaves the queue untouched while the service is unavailable, so events wait for a later
        // post.
        if (!TechMgr.Googleanalytics.IsAvailable)
            return;

        foreach (AnalyticsAutoDB.EventData e in m_autoDb.pendingEvents)
            TechMgr.Googleanalytics.LogIntParameterEvent(e.eventName, e.parameterName, e.value);

        // User properties are sent on every post, even when no events were queued.
        TechMgr.Googleanalytics.SetUserProperty("highest_stage_passed", m_autoDb.highestStageOrderPassed.ToString());
        TechMgr.Googleanalytics.SetUserProperty("viral_survey_score", m_autoDb.viralSurveyScore.ToString());

        if (m_logEnabled)
            Debug.LogFormat("[OGAnalytics] Posted [ {0} ] events.", m_autoDb.pendingEvents.Count);

        // Cleared only after every queued event has been handed over.
        m_autoDb.pendingEvents.Clear();
        TechMgr.Datastore.SaveModelToDisk<AnalyticsAutoDB>();
    }

    public override void _OnApplicationPause(bool pauseStatus)
    {
        // Posts when the app goes to the background, not when it returns.
        if (pauseStatus)
            PostDataToServerIfOk();
    }

    public override void _RegisterBackdoor()
    {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGAnalytics)
            return;

        TechMgr.Backdoor.AddTitle("[ OGAnalytics ]");
        TechMgr.Backdoor.AddButton("Enable/Disable Logs", delegate
        {
            // Flips logging for this plugin at run time; the status line shows the new value.
            m_logEnabled = !m_logEnabled;
            TechMgr.Backdoor.SetStatus("Analytics Log Enabled = " + m_logEnabled);
        });
        TechMgr.Backdoor.AddButton("Print AnalyticsAutoDB", delegate
        {
            OGTechUtil.ConvertObjectToXmlString<AnalyticsAutoDB>(m_autoDb, "AnalyticsAutoDB", true);
            TechMgr.Backdoor.SetStatus("AnalyticsAutoDB printed on log. See log.");
        });
        TechMgr.Backdoor.AddButton("Post Data To Server", PostDataToServerIfOk);
    }
}
