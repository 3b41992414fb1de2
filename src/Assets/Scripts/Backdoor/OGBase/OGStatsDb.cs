/*
 * A plain per-player record of activity: first and last active dates, day and session counts,
 * accumulated app time, rate-prompt timing and analytics sampling flags.
 */
using System;

public class OGStatsDb
{
    // Days
    public DateTime dateTimeFirstActive = DateTime.UtcNow;
    public DateTime dateTimeLastActive = DateTime.UtcNow;
    public int numOfDaysInstalled;
    public int numOfDaysActive;

    // Sessions
    public int numOfSessions;
    public string appVersionsOpened;
    public string userGuid;

    // App time
    public float appTimeInSeconds;
    public int lastCallbackSecond;
    public int lastCallbackMinute;

    public int accumAppTimeInMinutes
    {
        // Whole minutes, truncated, so 150.9 seconds gives 2.
        get { return (int)(appTimeInSeconds / 60f); }
    }

    // OGRateUs timing
    public int RateUsShowCount;
    public int RateUsLastShowTimeInSecond;

    // Analytics sampling
    public bool isUserInSampleRange;
    public bool isUserAlreadyBeSampled;
}
