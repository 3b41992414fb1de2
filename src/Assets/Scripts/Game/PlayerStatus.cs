/*
 * Keeps boss-week and event counters as static fields, read from PlayerPrefs when the class is
 * first used. Save writes them all back and then flushes.
 */
using System;
using UnityEngine;

/// <summary>
/// Player counters kept in PlayerPrefs: loaded on first use, written by Save().
/// </summary>
public static class PlayerStatus
{
    public static int bossWeekCounter = PlayerPrefs.GetInt("PlayerStatus_bossWeekCounter", 0);
    public static int bossWeekCounterTimer = PlayerPrefs.GetInt("PlayerStatus_bossWeekCounterTimer", -1);
    public static int eventCoinPt = PlayerPrefs.GetInt("PlayerStatus_eventCoinPt", 0);
    /// <summary>
    /// A missing or unparsable entry gives null.
    /// </summary>
    public static DateTime? bossWeekCountDownTimer = LoadDateTime("PlayerStatus_bossWeekCountDownTimer");

    public static void Save()
    {
        PlayerPrefs.SetInt("PlayerStatus_bossWeekCounter", bossWeekCounter);
        PlayerPrefs.SetInt("PlayerStatus_bossWeekCounterTimer", bossWeekCounterTimer);
        PlayerPrefs.SetInt("PlayerStatus_eventCoinPt", eventCoinPt);
        // The date is stored as its tick count, or as an empty string when unset, which
        // LoadDateTime reads back as null. On load the kind is set to UTC whatever it was when
        // saved.
        PlayerPrefs.SetString("PlayerStatus_bossWeekCountDownTimer", bossWeekCountDownTimer.HasValue ? bossWeekCountDownTimer.Value.Ticks.ToString() : string.Empty);
        PlayerPrefs.Save();
    }

    private static DateTime? LoadDateTime(string key)
    {
        long ticks;
        if (long.TryParse(PlayerPrefs.GetString(key, string.Empty), out ticks))
        {
            return new DateTime(ticks, DateTimeKind.Utc);
        }
        return null;
    }
}
