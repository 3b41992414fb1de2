/*
 * Persisted analytics state: the user id, survey score, backdoor and stage markers, rate-us
 * records, and the event queue that OGAnalytics fills and drains.
 */
using System.Collections.Generic;

public class AnalyticsAutoDB
{
    public class RateUsData
    {
        public string RateUsMode;
        public bool IsPositiveButtonClicked;
        public bool IsGoToStore;
    }

    public class EventData
    {
        public string eventName;
        public string parameterName;
        public int value;
    }

    public string userGuid;
    /// <summary>
    /// -1 until set; OGAnalytics posts it as the viral_survey_score property either way.
    /// </summary>
    public int viralSurveyScore = -1;
    public bool hasOpenedBackdoor;
    public int highestStageOrderPassed;

    public List<RateUsData> RateUsDataList = new List<RateUsData>();

    // Events waiting to be posted to the analytics server
    public List<EventData> pendingEvents = new List<EventData>();
}
