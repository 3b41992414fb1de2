/// <summary>
/// Analytics events for the first plays and for the advanced logging lists.
/// </summary>
public static class TraceLogMgr
{
    public enum AdvanceLogList
    {
        FirstTenLevelWinEvent
    }

    /// <summary>
    /// Each first-play step is logged under one event, with the step as its int value.
    /// </summary>
    public static void LogNdEventForFirstTimePlaying(int step)
    {
        TechMgr.Analytics.NdEventLogForIntValue(true, "First_Time_Playing", "Step", step);
    }

    public static void LogNdEventForAdvanceLogging(string eventName, string parameterName, int value, AdvanceLogList logList)
    {
        switch (logList)
        {
            case AdvanceLogList.FirstTenLevelWinEvent:
                // Only orders 0 to 9 are logged, each under its own event name: value 3 gives
                // eventName_3. Order 10 and above sends nothing.
                if (value < 10)
                {
                    TechMgr.Analytics.NdEventLogForIntValue(false, eventName + "_" + value, parameterName, value);
                }
                break;
        }
    }
}
